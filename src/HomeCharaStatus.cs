/*
 * Drives the character panel on the home screen: names, status, speech bubble, the power-up jump
 * and a motion viewer. SetParam must run first. It stores the character id that the other handlers
 * use, fills the labels and the status widget, and resets the viewer to the wait motion. The left
 * and right handlers step through eight motions arranged in a ring. Each press updates the label,
 * stops voices and asks the home manager's spine unit to play the chosen motion.
 */
using UnityEngine;

public class HomeCharaStatus : MonoBehaviour
{
	private int _mCharaID;

	[SerializeField]
	private UIHomeManager _hMgr;

	[SerializeField]
	private UILabel _nameJp;

	[SerializeField]
	private UILabel _nameEn;

	[SerializeField]
	private TweenScale _serifTweens;

	[SerializeField]
	private UILabel _serifLabel;

	[SerializeField]
	private GameObject _motionViewUI;

	[SerializeField]
	private UILabel _motionLabel;

	[SerializeField]
	private UILabel _motionNameLabel;

	[SerializeField]
	private CharaStatusScript _charaStatus;

	/// <summary>
	/// Position in the motion ring. SetParam resets it to wait, together with the MotionViewText1
	/// label, so the label and the motion agree.
	/// </summary>
	private SpineManager.eUnitMotion _currentMotion = SpineManager.eUnitMotion.wait;

	private void Start()
	{
		_motionLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HomeText2);
	}

	public void SetParam(int mCharaID)
	{
		_mCharaID = mCharaID;
		_nameJp.text = LocalizeText.GetLocalizeText(eLocalizeText.LocCharName_jp, mCharaID);
		_nameEn.text = LocalizeText.GetLocalizeText(eLocalizeText.LocCharName_en, mCharaID);
		DataMaster.Char charaInfo = DataMaster.GetCharaInfo(mCharaID);
		ApiDef.t_charData tCharaData = DataUserInfo.Data.GetTCharaData(mCharaID);
		// The names are set before this check. For a character the player does not own, the labels
		// change but the status, motion and speech keep their old values.
		if (tCharaData == null)
		{
			LanritecDebug.LogError("所持していないキャラ");
			return;
		}
		_charaStatus.SetParam(charaInfo, tCharaData, MetaSceneManager.SyvoraUIEvtMgr);
		_currentMotion = SpineManager.eUnitMotion.wait;
		_motionNameLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MotionViewText1);
		// Sets the greeting and restarts the scale tween. The next line hides the label, and
		// OnFinishTween shows it again.
		ShowSerif(true);
		_serifLabel.gameObject.SetActive(false);
	}

	public void OnFinishTween()
	{
		_serifLabel.gameObject.SetActive(true);
	}

	public void OnPushChara()
	{
		// A tap swaps in speech text without restarting the tween or hiding the label.
		ShowSerif(false);
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
	}

	private void ShowSerif(bool isGreeting)
	{
		if (isGreeting)
		{
			_serifLabel.text = DataSpeech.Instance.GetGreeting(_mCharaID);
			_serifTweens.ResetToBeginning();
			_serifTweens.enabled = true;
		}
		else
		{
			_serifLabel.text = DataSpeech.Instance.GetSpeech(_mCharaID);
		}
	}

	public void OnPushPowup()
	{
		// The shared UI event manager gates this handler. UIEventReject is set on it before the
		// state change to the character screen is requested.
		if (MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable())
		{
			LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
			MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
			// The character id travels to the next scene inside the "Chara"/"Level" scene data.
			GameManager.FinishGameState(GameManager.eDicideNextGameState.ToChar, new GameMgrSceneStack.SceneData("Chara", "Level", _mCharaID));
		}
	}

	public void OnPushMotionPnl_Left()
	{
		// Left walks the ring backward: wait, down, damage, win, spattack, rush, stattack, run,
		// then wait again. Each motion always shows its own label, MotionViewText1 for wait
		// through MotionViewText8 for down. A value outside these eight matches no case, and the
		// sound and the request still run with the motion unchanged.
		switch (_currentMotion)
		{
		case SpineManager.eUnitMotion.wait:
			_currentMotion = SpineManager.eUnitMotion.down;
			_motionNameLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MotionViewText8);
			break;
		case SpineManager.eUnitMotion.run:
			_currentMotion = SpineManager.eUnitMotion.wait;
			_motionNameLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MotionViewText1);
			break;
		case SpineManager.eUnitMotion.stattack:
			_currentMotion = SpineManager.eUnitMotion.run;
			_motionNameLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MotionViewText2);
			break;
		case SpineManager.eUnitMotion.rush:
			_currentMotion = SpineManager.eUnitMotion.stattack;
			_motionNameLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MotionViewText3);
			break;
		case SpineManager.eUnitMotion.spattack:
			_currentMotion = SpineManager.eUnitMotion.rush;
			_motionNameLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MotionViewText4);
			break;
		case SpineManager.eUnitMotion.win:
			_currentMotion = SpineManager.eUnitMotion.spattack;
			_motionNameLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MotionViewText5);
			break;
		case SpineManager.eUnitMotion.damage:
			_currentMotion = SpineManager.eUnitMotion.win;
			_motionNameLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MotionViewText6);
			break;
		case SpineManager.eUnitMotion.down:
			_currentMotion = SpineManager.eUnitMotion.damage;
			_motionNameLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MotionViewText7);
			break;
		}
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
		// Any playing voice is stopped before the new motion is requested.
		LanritecSndChannel.Instance.StopMainGroup(LanritecSndGroup.eMainGroup.VOICE);
		// The home manager's MotionViewSpine must carry a UIHomeSpineUnit. GetComponent looks it
		// up on every press.
		_hMgr.MotionViewSpine.GetComponent<UIHomeSpineUnit>().OnRequestAnimation(_currentMotion, true);
	}

	public void OnPushMotionPnl_Right()
	{
		// Right walks the same ring forward, so one press each way returns to the starting motion.
		switch (_currentMotion)
		{
		case SpineManager.eUnitMotion.wait:
			_currentMotion = SpineManager.eUnitMotion.run;
			_motionNameLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MotionViewText2);
			break;
		case SpineManager.eUnitMotion.run:
			_currentMotion = SpineManager.eUnitMotion.stattack;
			_motionNameLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MotionViewText3);
			break;
		case SpineManager.eUnitMotion.stattack:
			_currentMotion = SpineManager.eUnitMotion.rush;
			_motionNameLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MotionViewText4);
			break;
		case SpineManager.eUnitMotion.rush:
			_currentMotion = SpineManager.eUnitMotion.spattack;
			_motionNameLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MotionViewText5);
			break;
		case SpineManager.eUnitMotion.spattack:
			_currentMotion = SpineManager.eUnitMotion.win;
			_motionNameLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MotionViewText6);
			break;
		case SpineManager.eUnitMotion.win:
			_currentMotion = SpineManager.eUnitMotion.damage;
			_motionNameLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MotionViewText7);
			break;
		case SpineManager.eUnitMotion.damage:
			_currentMotion = SpineManager.eUnitMotion.down;
			_motionNameLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MotionViewText8);
			break;
		case SpineManager.eUnitMotion.down:
			_currentMotion = SpineManager.eUnitMotion.wait;
			_motionNameLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MotionViewText1);
			break;
		}
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
		LanritecSndChannel.Instance.StopMainGroup(LanritecSndGroup.eMainGroup.VOICE);
		_hMgr.MotionViewSpine.GetComponent<UIHomeSpineUnit>().OnRequestAnimation(_currentMotion, true);
	}
}
