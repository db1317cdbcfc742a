/*
 * Drives one row of the character list, showing either an owned character (level, level cap,
 * combat power, power-up and awaken buttons) or an unowned one (parts collected against parts
 * required). Init stores the manager, master record and list panel and then calls SetParam;
 * UpdateParam later refreshes the row by re-reading the user data and parts count for the same
 * master id. SetParam also records which action the top button performs, and OnPushPowup branches
 * on that recorded state.
 */
using UnityEngine;

public class UIChara_ListItem : MonoBehaviour
{
	/// <summary>
	/// Action bound to the top button, chosen in SetParam: open the item guide, acquire the
	/// character, or go to power-up.
	/// </summary>
	private enum eTopBtnState
	{
		NoParts,
		Get,
		Powup
	}

	private DataMaster.Char _mChar;

	/// <summary>
	/// User-side record; stays null for an unowned character and is passed as-is to the status
	/// window on hold.
	/// </summary>
	private ApiDef.t_charData _tChar;

	private UICharaManager _cMgr;

	private UIChara_CharaListPanel _lPnl;

	[SerializeField]
	private CommonCharaIcon _charaIcon;

	[SerializeField]
	private UILabel iconPartsLbl;

	[SerializeField]
	private UILabel _charaNameLbl;

	[SerializeField]
	private UILabel _levelLbl;

	[SerializeField]
	private UILabel _levelVal;

	[SerializeField]
	private UILabel _levelLimit;

	[SerializeField]
	private UILabel _combatLbl;

	[SerializeField]
	private UILabel _combatVal;

	[SerializeField]
	private UILabel _powupBtnLbl;

	[SerializeField]
	private GameObject _awakeBtn;

	[SerializeField]
	private GameObject _akapoti_pow;

	[SerializeField]
	private GameObject _akapoti_awk;

	private eTopBtnState _topBtnState;

	public DataMaster.Char MChar
	{
		get
		{
			return _mChar;
		}
	}

	/// <summary>
	/// The level and combat captions are set once here; SetParam rewrites only the values, the name
	/// and the button text.
	/// </summary>
	public void Init(DataMaster.Char mChar, ApiDef.t_charData tChar, UICharaManager cMgr, int partsNum, UIChara_CharaListPanel lPnl)
	{
		_cMgr = cMgr;
		_mChar = mChar;
		_lPnl = lPnl;
		_levelLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText1);
		_combatLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText2);
		SetParam(tChar, partsNum);
	}

	public void UpdateParam()
	{
		ApiDef.t_charData tCharaData = DataUserInfo.Data.GetTCharaData(_mChar.id);
		int charaPartsNum = UICharaManager.GetCharaPartsNum(_mChar.id);
		SetParam(tCharaData, charaPartsNum);
	}

	/// <summary>
	/// A non-null tChar means the character is owned. The else branch leaves _tChar as it was,
	/// shows level "1" with no cap, and takes combat power from the master data.
	/// </summary>
	private void SetParam(ApiDef.t_charData tChar, int partsNum)
	{
		if (tChar != null)
		{
			_tChar = tChar;
			_charaIcon.Init(_mChar.id, _tChar.Id);
			_charaIcon.SetEnableColor(true);
			iconPartsLbl.gameObject.SetActive(false);
			_levelLbl.gameObject.SetActive(true);
			_combatLbl.gameObject.SetActive(true);
			_levelVal.text = _tChar.Level.ToString();
			// The cap comes from the awake stage's max_level, padded to two digits, so a max of 8
			// shows "/08".
			_levelLimit.text = "/" + DataMaster.GetAwakeInfo(_tChar.AwakeId).max_level.ToString("00");
			_combatVal.text = _tChar.Lerp.CombatPoint.ToString();
			_charaNameLbl.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocCharName_jp, _mChar.id);
			_powupBtnLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText7);
			_awakeBtn.SetActive(true);
			_topBtnState = eTopBtnState.Powup;
		}
		else
		{
			_charaIcon.Init(_mChar.id, 0);
			_charaIcon.SetEnableColor(false);
			iconPartsLbl.gameObject.SetActive(true);
			iconPartsLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText101, partsNum.ToString(), _mChar.required_value);
			_levelLbl.gameObject.SetActive(true);
			_combatLbl.gameObject.SetActive(true);
			_levelVal.text = "1";
			_levelLimit.text = string.Empty;
			_combatVal.text = _mChar.CombatPoint.ToString();
			_charaNameLbl.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocCharName_jp, _mChar.id);
			_awakeBtn.SetActive(false);
			// Collecting enough parts enables acquisition; for example, 30 parts against a
			// required_value of 50 gives NoParts and the fixed label below.
			if (partsNum >= _mChar.required_value)
			{
				_powupBtnLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText3);
				_topBtnState = eTopBtnState.Get;
			}
			else
			{
				_powupBtnLbl.text = "出処";
				_topBtnState = eTopBtnState.NoParts;
			}
		}
		// Requires an entry for this character id. Any of flags 0 to 2 lights the power-up marker,
		// and flag 3 lights the awake marker.
		UICharaManager.AkapotiInfo akapotiInfo = _cMgr.CharaAkapotiDic[_mChar.id];
		_akapoti_pow.SetActive(akapotiInfo.AkapotiFlg[0] || akapotiInfo.AkapotiFlg[1] || akapotiInfo.AkapotiFlg[2]);
		_akapoti_awk.SetActive(akapotiInfo.AkapotiFlg[3]);
	}

	public void OnPushPowup()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable())
		{
			return;
		}
		// While the story is not waiting for a trigger, the tap only releases the current message
		// and does nothing else.
		if (!StoryBase.IsWaitTrigger)
		{
			StoryBase.MessageRelease();
			return;
		}
		switch (_topBtnState)
		{
		case eTopBtnState.NoParts:
		{
			// Item type 100 with the character's required item id; the guide popup also gets the
			// required count.
			DataMaster.Item itemData = DataMaster.GetItemData(100, _mChar.required_m_item_id);
			ApiDef.t_itemData tItem = DataUserInfo.Data.GetItemData(100, _mChar.required_m_item_id);
			_cMgr.ShowGuidePopup_Item(itemData, tItem, _mChar.required_value);
			break;
		}
		case eTopBtnState.Get:
			_lPnl.GetChara(_mChar.id);
			break;
		default:
			// The story is skipped before moving to the power-up content.
			StoryBase.Skip();
			_cMgr.ToPowupContent(_mChar.id);
			break;
		}
	}

	public void OnPushAwake()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable())
		{
			return;
		}
		_cMgr.ToAwakeContent(_mChar.id);
	}

	private void OnHoldIcon()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable())
		{
			return;
		}
		// Blocks other UI events while the status window is open; the close callback clears the
		// block.
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
		CommonDialogManager.Instance.ShowCharaStatusWindow(_mChar, _tChar, _cMgr.RootObj, delegate
		{
			MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
		});
	}
}
