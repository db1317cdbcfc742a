/*
 * Shows the player's coin, dia and stamina counts and animates each label toward the stored value
 * with a DOTween tween. Each On-Change method starts a linear tween over `time`, and its setter
 * property formats the label. A flag tracks each running tween, and a call during a run completes
 * that tween and then starts a new one toward the latest value. RenewUICurrencies and RenewStamina
 * find the instance by the "UIUserInfo" tag, and the plus buttons open shop windows under the
 * parent while MetaSceneManager's UI event manager accepts input.
 */
using UnityEngine;
using DG.Tweening;

public class UIUserInfo : MonoBehaviour {
    [SerializeField] UILabel _coinLbl;
    [SerializeField] UILabel _diaLbl;
    [SerializeField] UILabel _staminaLbl;
    [SerializeField] UILabel _staminaMaxLbl;
	[SerializeField] GameObject _coinWdwPrefab;
	[SerializeField] GameObject _sutaminaWdwPrefab;

	//コイン関連
    private bool _isCoinUp = false;
    /// <summary>
    /// Each tween field pairs with a flag that is true from tween start until its OnComplete runs.
    /// </summary>
    Tweener twCoin;
    private int _tmpCoin=0;

	//ダイヤ関連
    private bool _isDiaUp = false;
    Tweener twDia;
    private int _tmpDia =0;

    //スタミナ関連
    private bool _isStaminaUp = false;
    Tweener twStamina;
    private int _tmpStamina=0;

    //ゲージ上昇速度
    [SerializeField] float time = 0.5f;
    //----------
    // Awake
    //----------
    void Awake () {
	}
    //----------
    // Start
    //----------
    void Start () {
        InitUserInfo();
	}
    //----------
    // Update
    //----------
    void Update () {
	}
    //----------
    //  ユーザー情報を画面に表示する
    //----------
    public void InitUserInfo()
    {
        // Setting the properties directly formats the labels with no tween; later changes go
        // through the On-Change methods.
        ValueUpdate_Coin = DataUserInfo.Data.GetCoinNum();
        ValueUpdate_Dia = DataUserInfo.Data.GetDiaNum();
        ValueUpdate_Stamina = DataUserInfo.Data.User.Stamina;
        _staminaMaxLbl.text = DataUserInfo.Data.User.StaminaMax.ToString();
    }
    /// <summary>
    /// ダイアの「＋」ボタンを押した時の処理
    /// </summary>
    public void OnPurchaseJem () {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable())
        {
            return;
        }

		CommonDialogManager.Instance.DiaShopFlow (transform.parent.gameObject, null);
    }
    /// <summary>
    /// コインの「＋」ボタンを押した時の処理
    /// </summary>
    public void OnPurchaseCoin () {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable())
        {
            return;
        }
		NGUITools.AddChild (transform.parent.gameObject, _coinWdwPrefab);
    }
    /// <summary>
    /// スタミナの「＋」ボタンを押した時の処理
    /// </summary>
    public void OnPurchaseStamina()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable())
        {
            return;
        }
		NGUITools.AddChild(transform.parent.gameObject, _sutaminaWdwPrefab);

    }
    public static void RenewUICurrencies()
    {
        GameObject obj = GameObject.FindGameObjectWithTag("UIUserInfo");
        if (obj != null)
        {
            UIUserInfo userinfo = obj.GetComponent<UIUserInfo>();
            if (userinfo != null)
            {
                userinfo.OnChangeCoin();
                userinfo.OnChangeDia();
            }
        }
    }
    /// <summary>
    /// 体力の表示更新
    /// </summary>
    public static void RenewStamina(bool isChangeStamina)
    {
        // Does nothing when isChangeStamina is false.
        if (isChangeStamina)
        {
            GameObject obj = GameObject.FindGameObjectWithTag("UIUserInfo");
            if (obj != null)
            {
                UIUserInfo userinfo = obj.GetComponent<UIUserInfo>();
                if (userinfo != null)
                {
                    userinfo.OnChangeStamina();
                    // Also notifies a UIQuestManager on the object tagged "UIManager", when one is
                    // present.
                    GameObject uiobj = GameObject.FindGameObjectWithTag("UIManager");
                    if (uiobj != null && uiobj.GetComponent<UIQuestManager>() != null)
                        uiobj.GetComponent<UIQuestManager>().OnChangeStamina();
                }
            }
        }
    }
    /// <summary>
    /// コイン
    /// </summary>
    public int ValueUpdate_Coin
    {
        get { return _tmpCoin; }
        set { _tmpCoin = value;
            // From 1,000,000 up, the label shows 万 units with one decimal. For example, 1,234,567
            // / 1000 = 1234 by integer division, and /10 gives 123.4, shown as "123.4万".
            if (_tmpCoin >= 1000000)
            {
                if (_tmpCoin >= 99999999)//上限をこえて来るなら強制的に終了させてオーバーフロー阻止
                {
                    twCoin.Complete();
                    _tmpCoin = 99999999;
                }
                _coinLbl.text = (Mathf.Floor((float)(_tmpCoin / 1000)) / 10f).ToString("#,0.0") + "万";
            }
            else
                _coinLbl.text = _tmpCoin.ToString("#,0");
        }
    }
    public void OnChangeCoin()
    {
        if (!_isCoinUp)
        {
            _isCoinUp = true;
            // The target is read from DataUserInfo when the tween starts, and the tween takes
            // `time` seconds.
            twCoin = DOTween.To(()=> ValueUpdate_Coin, n=> ValueUpdate_Coin = n, DataUserInfo.Data.GetCoinNum(), time).OnComplete(()=> _isCoinUp = false).SetEase(Ease.Linear);
        }
        else//更新アニメーション中に書き換えが走ったら完了状態にもっていく
        {
            // Complete applies the old target and runs OnComplete, which clears _isCoinUp, so the
            // recursive call takes the first branch.
            twCoin.Complete();
            OnChangeCoin();         //もう一度現在の値から呼び出すことで最新値に更新
        }
    }
    /// <summary>
    /// ダイヤ
    /// </summary>
    public int ValueUpdate_Dia
    {
        get { return _tmpDia; }
        set {
            _tmpDia = value;
            if (_tmpDia >= 1000000)//999999をこえて来るなら強制的に終了させてオーバーフロー阻止
            {
                twDia.Complete();
                _tmpDia = 999999;
            }
            _diaLbl.text = _tmpDia.ToString("#,0");
        }
    }
    public void OnChangeDia()
    {
        if (!_isDiaUp)
        {
            _isDiaUp = true;
            int tmp = DataUserInfo.Data.GetDiaNum();
            twDia = DOTween.To(()=> ValueUpdate_Dia, n=> ValueUpdate_Dia = n, tmp, time).OnComplete(()=> _isDiaUp = false).SetEase(Ease.Linear);
        }
        else//更新アニメーション中に書き換えが走ったら完了状態にもっていく
        {
            twDia.Complete();
            OnChangeDia();           //もう一度現在の値から呼び出すことで最新値に更新
        }
    }
    /// <summary>
    /// スタミナ
    /// </summary>
    public int ValueUpdate_Stamina
    {
        get { return _tmpStamina; }
        set {
            _tmpStamina = value;
            Color labelColor = Color.white;
            // Cyan marks stamina above the maximum; this colour is used only below 1000.
            if (DataUserInfo.Data.User.StaminaMax < _tmpStamina)
                labelColor = Color.cyan;
            // The capped value is shown as "999+" in red.
            if (_tmpStamina >=1000)//999をこえて来るなら強制的に終了させてオーバーフロー阻止
            {
                twStamina.Complete();
                _tmpStamina = 999;
                _staminaLbl.text = _tmpStamina.ToString() +"+";
                _staminaLbl.color = Color.red;

			} else {
                _staminaLbl.text = _tmpStamina.ToString();
                _staminaLbl.color = labelColor;
            }
        }
    }
    public void OnChangeStamina()
    {
        // The maximum is written straight to its label, with no tween.
        _staminaMaxLbl.text = DataUserInfo.Data.User.StaminaMax.ToString();
        if (!_isStaminaUp)
        {
            _isStaminaUp = true;
            int tmp = DataUserInfo.Data.User.Stamina;
            twStamina = DOTween.To(()=> ValueUpdate_Stamina, n=> ValueUpdate_Stamina = n, tmp, time).OnComplete(() => _isStaminaUp = false).SetEase(Ease.Linear);
        }
        else//更新アニメーション中に書き換えが走ったら完了状態にもっていく
        {
            twStamina.Complete();
            OnChangeStamina();           //もう一度現在の値から呼び出すことで最新値に更新
        }
    }
}
