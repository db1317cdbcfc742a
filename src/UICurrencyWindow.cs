/*
 * Shows a popup that breaks down a player's balance in two tabs, diamonds and coins, each with two
 * component values, a total and a description. InitWindow sets the two fixed captions and opens on
 * the diamond tab. The tab buttons call UpdateLabels, which rewrites the value, total and
 * description labels and swaps which tab highlight object is active. OK and Cancel both just close
 * the window.
 */
using UnityEngine;

public class UICurrencyWindow : SnkpPopWindow
{
    [SerializeField]
    private UILabel _chargeLbl;
    [SerializeField]
    private UILabel _chargeValueLbl;
    [SerializeField]
    private UILabel _freeLbl;
    [SerializeField]
    private UILabel _freeValueLbl;
    [SerializeField]
    private UILabel _sumLbl;
    [SerializeField]
    private UILabel _sumValueLbl;
    [SerializeField]
    private UILabel _descLbl;
    [SerializeField]
    private GameObject _tabsel_D;
    [SerializeField]
    private GameObject _tabsel_C;

    /// <summary>
    /// True while the diamond tab's figures are shown; it starts false, so the first
    /// UpdateLabels(true) always fills the labels.
    /// </summary>
    private bool _isDiaInfo;

    protected override void InitWindow()
    {
        _chargeLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MenuText22);
        _freeLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MenuText23);
        UpdateLabels(true);
    }

    //-----------------------------------
    private void UpdateLabels(bool isDia)
    {
        // Rebuilds only when the tab changes, so tapping the tab already shown does nothing;
        // values are read fresh from DataUserInfo on each switch.
        if (_isDiaInfo != isDia)
        {
            _isDiaInfo = isDia;
            if (isDia)
            {
                // Diamond figures come from CurrencyArray slots 1 and 2, with GetDiaNum for the
                // total; the coin branch uses slots 3 and 4 with GetCoinNum.
                _chargeValueLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopDiamondText11, DataUserInfo.Data.CurrencyArray[1].Value);
                _freeValueLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopDiamondText11, DataUserInfo.Data.CurrencyArray[2].Value);
                _sumValueLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopDiamondText11, DataUserInfo.Data.GetDiaNum());
                _sumLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MenuText24);
                _descLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MenuText25);

                _tabsel_D.SetActive(true);
                _tabsel_C.SetActive(false);
            }
            else
            {
                _chargeValueLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopCoinText1, DataUserInfo.Data.CurrencyArray[3].Value);
                _freeValueLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopCoinText1, DataUserInfo.Data.CurrencyArray[4].Value);
                _sumValueLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopCoinText1, DataUserInfo.Data.GetCoinNum());
                _sumLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MenuText26);
                _descLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MenuText27);

                _tabsel_D.SetActive(false);
                _tabsel_C.SetActive(true);
            }
        }
    }

    public void OnPushTab_Dia()
    {
        UpdateLabels(true);
    }

    public void OnPushTab_Coin()
    {
        UpdateLabels(false);
    }

    //-----------------------------------

    protected override void SetDepth(int addDepth)
    {
        // Adds addDepth to the widget depth on the inherited popup transform, e.g. depth 10 with
        // addDepth 5 becomes 15.
        _transformPopwindow.GetComponent<UIWidget>().depth += addDepth;
    }

    public void PushOK()
    {
        CloseWindow();
    }

    public void PushCancel()
    {
        CloseWindow();
    }

    public void OnFinishedPopup()
    {

    }

    public void OnFinishedPopdown()
    {
        
    }
}
