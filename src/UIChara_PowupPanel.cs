/*
 * Switches the character enhancement window between the enhancement pages and the awakening page,
 * with a common part shared by both. SetParam records whether Awake was requested, activates
 * exactly one of _powup or _awake, initializes it and selects the current character. Later
 * UpdateParam and CharaChange calls refresh whichever page that choice left active, then the
 * common part.
 */
using UnityEngine;

// キャラ強化メイン画面Windowの汎用項目+ページ切替機能
public class UIChara_PowupPanel : MonoBehaviour
{
    #region 定数
    public enum eContentType
    {
        None = 0,   // パラメータ初期化のみを行う
        Level = 1,  // レベル上限突破ページを開く
        Powup = 2,  // 強化トップページを開く
        Skill = 3,  // スキルページを開く
        Ougi = 4,   // 奥義ページを開く
        Awake = 5,  // 覚醒ページを開く
    }
    #endregion

	#region 変数
	#region SerializeField
    [SerializeField]
    UICharaManager _cMgr;
    [SerializeField]
    public UIChara_CommonUIs _common;
    [SerializeField]
    public UIChara_AwakeUIs _awake;
    [SerializeField]
    public UIChara_PowupUIs _powup;
    #endregion
    
    #region 非SerializeField
    #endregion

    #region プロパティ
    public UICharaManager CharaManager { get { return _cMgr; } }
    #endregion
	#endregion
	//=========================================================
	// 通常メソッド
	//=========================================================
    bool _isAwake = false;
    /// <summary>
    /// Reflects the last SetParam call and is false before any call.
    /// </summary>
    public bool IsAwake { get { return _isAwake; } }
	void Start ()
	{
	}
	// ページ設定
	public void SetParam (eContentType type)
	{
		// Any type other than Awake, None included, goes to the enhancement pages and is passed on
		// to _powup.
		_isAwake = (type == eContentType.Awake) ? true : false;
		// 共通部の初期化
		_common.Init ();
		// ページ部の初期化
        if (!_isAwake)
        {
            _powup.gameObject.SetActive(true);
			_powup.SetParam (type);
			_awake.gameObject.SetActive (false);
		}
		else
		{
            _powup.gameObject.SetActive(false);
			_awake.gameObject.SetActive (true);
			_awake.SetParam ();
		}
		// 初回選択キャラを表示（ページ切り替え時は毎回最初のキャラを表示する）
		_common.SelectChara (_cMgr.CurrentMChar.id);
	}
	// 内部パラメータを更新
	public void UpdateParam ()
	{
		// キャラ情報変更時に処理が必要
		_cMgr.UpdateTCharaData ();
		// UpdateParam also runs AkapotiCheckAll and UpdateCharaView, which CharaChange leaves out.
		_cMgr.AkapotiCheckAll ();
		if (!_isAwake)
        {
            // Passes None, which the enum marks as a parameter refresh that opens no page.
            _powup.UpdateParam(eContentType.None);
		}
		else
		{
			_awake.UpdateParam ();
		}
		_common.UpdateParam ();
		_common.UpdateCharaView ();
	}
	// キャラ変更
	public void CharaChange ()
	{
		// 覚醒で強化素材アイテムの数が変わることを考慮
		_cMgr.UpdateTCharaData ();
		if (!_isAwake)
        {
            _powup.UpdateParam(eContentType.None);
		}
		else
		{
			_awake.UpdateParam ();
		}
		// 所持コイン数、選択キャラ合成上限を更新
		_common.UpdateParam ();
	}

	// キャラパラメータの有効化をコントロール
	public void SetCharaParamEnable (bool isEnabled)
	{
        _common.SetCharaParamEnable(isEnabled);
	}

	//=========================================================
	// Api通信系メソッド
	//=========================================================
	//=========================================================
	// 汎用メソッド
	//=========================================================
}
