/*
 * Popup that compares a character before and after an upgrade. Each Cr method fills the popup in
 * one of two modes and then waits each frame until one of the three push handlers sets isClose and
 * closes the window. SetParam shows the evolution part with battle points before and after, and
 * SetParamEx shows the awake part with a given text instead.
 */
using UnityEngine;
using System.Collections;

public class UICharaCompareDialog : SnkpPopWindow {

    [SerializeField] private CommonCharaIcon _iconTo;
    [SerializeField] private CommonCharaIcon _iconFrom;
    [SerializeField] private UILabel _bpTo;
    [SerializeField] private UILabel _bpFrom;
    [SerializeField] private UILabel _awakeText;
    [SerializeField] private GameObject _evol;
    [SerializeField] private GameObject _awake;
    [SerializeField] private UILabel _button;

    bool isClose = false;

    protected override void InitWindow()
    {
        // ボタンのラベル表示
        _button.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonBtnOk);
    }
   
    protected override void SetDepth(int addDepth)
    {
        // Adds the offset to the depth already on the widget rather than setting it, so repeated
        // calls keep stacking.
        _transformPopwindow.GetComponent<UIWidget>().depth += addDepth;
    }

    public void SetParam(DataMaster.Char m_Chara, ApiDef.t_charData t_Chara,int prev_awake, int prev_evol, int prev_bp)
    {
        // The from icon is built from the previous awake and evolution values, and the to icon
        // from the current user data.
        _iconFrom.Init(m_Chara, prev_awake, prev_evol);
        _iconTo.Init(m_Chara, t_Chara);
        _evol.SetActive(true);
        _awake.SetActive(false);
        _bpFrom.enabled = true;
        _bpTo.enabled = true;
        _awakeText.enabled = false;

        // The previous value gets the localized label and a full-width space in front of it; the
        // new value is the bare combat point.
        _bpFrom.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText2) + "　" + prev_bp.ToString();
        _bpTo.text = t_Chara.Lerp.CombatPoint.ToString();
     
    }

    public void SetParamEx(DataMaster.Char m_Chara, ApiDef.t_charData t_Chara, int prev_awake, int prev_evol, string text)
    {
        _iconFrom.Init(m_Chara, prev_awake, prev_evol);
        _iconTo.Init(m_Chara, t_Chara);
        _evol.SetActive(false);
        _awake.SetActive(true);
        _bpFrom.enabled = false;
        _bpTo.enabled = false; ;
        _awakeText.enabled = true ;
        _awakeText.text = text;


    }

    public IEnumerator CrCompareDialog_OK(GameObject uiRootObj, DataMaster.Char m_Chara, ApiDef.t_charData t_Chara, int prev_awake, int prev_evol, int prev_bp)
    {
        SetParam(m_Chara, t_Chara, prev_awake, prev_evol, prev_bp);
        // isClose is never cleared, so once this instance has closed, any later wait on it returns
        // at once.
        while (!isClose)
        {
            yield return 0;
        }
    }

    public IEnumerator CrAwakeDialog_OK(GameObject uiRootObj, DataMaster.Char m_Chara, ApiDef.t_charData t_Chara, int prev_awake, int prev_evol, string text)
    {
        SetParamEx(m_Chara, t_Chara, prev_awake, prev_evol, text);
        while (!isClose)
        {
            yield return 0;
        }
    }

    public void PushRight()
    {
        isClose = true;
        CloseWindow();
    }

    public void PushLeft()
    {
        isClose = true;
        CloseWindow();
    }

    public void PushClose()
    {
        isClose = true;
        CloseWindow();
    }

    public void OnFinishedPopup()
    {
    }




    public void OnFinishedPopdown()
    {
    }
}
