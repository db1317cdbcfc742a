/*
 * Switches the right-hand content of the power-up panel between the Level, Powup, Skill and Ougi
 * tabs. SetContent is the one place that picks the content, and both entry points (SetParam from a
 * tab change and UpdateParam after a data change) go through it. It locks Skill below level 20 and
 * Ougi below level 70, falling back to Level when a locked tab is asked for. It also hides the
 * previous content and shows and fills the new one. UpdateParam can also start a tutorial story
 * while the tutorial is at its evolution step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIChara_PowupUIs : MonoBehaviour
{
	#region Declaration of variable

	public enum ePanelType
	{
		SMALL = 0,	// スキル、奥義、カード
		LARGE,		// 育成、究極
	}
	/// <summary>
	/// Last content shown; a request of None falls back to this value.
	/// </summary>
	[CheckOnly, SerializeField] public UIChara_PowupPanel.eContentType CurrentContent = UIChara_PowupPanel.eContentType.Level;

	[SerializeField] UIChara_PowupPanel _pwPnl;
	[Header("=========== タブの参照 ===========")]
	[SerializeField] GameObject _tabObj_Level;
	[SerializeField] GameObject _tabObj_PowUp;
	[SerializeField] GameObject _tabObj_Skill;
	[SerializeField] GameObject _tabObj_Ougi;

	[Header("=========== 右側UIの参照 ===========")]
	[SerializeField] public UICharaContants_Level _level;
	[SerializeField] public UICharaContants_PowUp _powup;
	[SerializeField] UICharaContants_Skill _skill;
	[SerializeField] UICharaContants_Ougi _ougi;
	GameObject _currentTabObj;
	UICharaContants _currentContent;

	[Header("=========== その他 ===========")]
	[SerializeField] GameObject _lockObj_Skill;
	[SerializeField] GameObject _lockObj_Ougi;

	/// <summary>
	/// Offset for the ougi lock balloon; the skill balloon uses no offset.
	/// </summary>
	readonly Vector3 POS_OUGIBLN = new Vector3(-71f, 0f, 0f);


	[Header("=========== チュートリアル ===========")]
	[SerializeField] GameObject _objUIRoot;
	[SerializeField] GameObject _pref9842;
	[SerializeField] GameObject _obj9842;

	/// <summary>
	/// Set while the tutorial coroutine waits for a running story, so repeated UpdateParam calls
	/// during that wait do not start a second copy.
	/// </summary>
	bool _bootStory9842;

	readonly string _tagLog = "UIChara_PowupUIs";
	#endregion

	#region Unity標準メソッド

	void Awake()
	{
	}

	void Start()
	{

	}
	#endregion

	#region メソッド
	// ステータス更新(各コンテンツの専用ロジック込み)
	public void SetParam(UIChara_PowupPanel.eContentType type)
	{
		SetContent(type);
	}

	// ステータス更新(各コンテンツの専用ロジック込み)
	public void UpdateParam(UIChara_PowupPanel.eContentType type)
	{
		SetContent(type);
		_currentContent.UpdateParam();

		if ( DataUserInfo.Data.Tutorial.progress == Define.eTutorial.Evolution )
		{
			StartCoroutine(CrTutorial9842());
		}
	}

	/// <summary>
	/// チュートリアル
	/// </summary>
	/// <returns></returns>
	IEnumerator CrTutorial9842()
	{
		if ( _bootStory9842 )
		{
			yield break;
		}

		// Skips starting the story when StoryBase's current story id is already 9842.
		if ( StoryBase.StoryId == 9842 )
		{
			yield break;
		}

		_bootStory9842 = true;

		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
		// Waits until any running story ends; UI events are rejected meanwhile.
		while ( StoryBase.IsRunStory ){ yield return null; }
		StoryBase.SetUIObjectParent(_objUIRoot);
		List<GameObject> enable = new List<GameObject>();
		enable.Add(_obj9842);
		// Started on GameManager rather than on this component, so the story coroutine does not
		// depend on this object staying active. The guard flag is cleared right after the start,
		// so it covers only the wait above.
		GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(
			9842, enable, _obj9842, _pref9842, null, false));
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
		_bootStory9842 = false;
	}

	// コンテンツ切り替え
	void SetContent(UIChara_PowupPanel.eContentType type)
	{
		UICharaContants oldContent = _currentContent;
		// Set only when the chosen tab was really opened; a fallback to Level after a lock stays
		// silent.
		bool          isPlayIcts = false;

		if (type == UIChara_PowupPanel.eContentType.None)
		{
			type = CurrentContent;
		}
		if (_pwPnl.CharaManager.CurrentTChar == null)
		{
			LanritecDebug.LogError("キャラ不正", _tagLog);
			return;
		}
		bool isSkillLock = false;
		bool isOugiLock = false;
		// The thresholds 20 and 70 match the levels shown in the lock balloons.
		if (_pwPnl.CharaManager.CurrentTChar.Level < 20)
		{
			isSkillLock = true;
		}
		_lockObj_Skill.SetActive(isSkillLock);
		if (_pwPnl.CharaManager.CurrentTChar.Level < 70)
		{
			isOugiLock = true;
		}
		_lockObj_Ougi.SetActive(isOugiLock);
		switch (type)
			{
			case UIChara_PowupPanel.eContentType.Level: {
				this.CurrentContent = UIChara_PowupPanel.eContentType.Level;
				_currentTabObj = _tabObj_Level;
				_currentContent = _level;
				_pwPnl.SetCharaParamEnable(true);
				isPlayIcts = true;
			} break;
		case UIChara_PowupPanel.eContentType.Powup: {
			this.CurrentContent = UIChara_PowupPanel.eContentType.Powup;
			_currentTabObj = _tabObj_PowUp;
			_currentContent = _powup;
			_pwPnl.SetCharaParamEnable(true);
			isPlayIcts = true;
		} break;
		case UIChara_PowupPanel.eContentType.Skill: {
			if (!isSkillLock)
			{
				this.CurrentContent = UIChara_PowupPanel.eContentType.Skill;
				_currentTabObj = _tabObj_Skill;
				_currentContent = _skill;
				_pwPnl.SetCharaParamEnable(false);
				isPlayIcts = true;
			}
			else
			{
				CurrentContent = UIChara_PowupPanel.eContentType.Level;
				_currentTabObj = _tabObj_Level;
				_currentContent = _level;
				_pwPnl.SetCharaParamEnable(true);
				isPlayIcts = false;
			}
		} break;
		case UIChara_PowupPanel.eContentType.Ougi: {
			if (!isOugiLock)
			{
				this.CurrentContent = UIChara_PowupPanel.eContentType.Ougi;
				_currentTabObj = _tabObj_Ougi;
				_currentContent = _ougi;
				_pwPnl.SetCharaParamEnable(false);
				isPlayIcts = true;
			}
			else
			{
				CurrentContent = UIChara_PowupPanel.eContentType.Level;
				_currentTabObj = _tabObj_Level;
				_currentContent = _level;
				_pwPnl.SetCharaParamEnable(true);
				isPlayIcts = false;
			}
		} break;
		default: {
			LanritecDebug.LogError("不正な表示", _tagLog);
		} break;
		}
		_currentTabObj.GetComponent<UIToggle>().value = true;
		// The old content is hidden and the sound played only when the content actually changes.
		if (oldContent != null && oldContent != _currentContent)
		{
			oldContent.gameObject.SetActive(false);
			if(isPlayIcts)
			{
				// 効果音
				LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
			}
		}
		_currentContent.gameObject.SetActive(true);
		_currentContent.SetParam();
	}


	public void OnChangeTab(GameObject Tab)
	{
		if (!Tab.GetComponent<UIToggle>().value)
		{
			// value falseならコールバックスキップ
			return;
		}
		UIChara_PowupPanel.eContentType ct = UIChara_PowupPanel.eContentType.None;
		// Tabs are told apart by instance id; an unknown tab leaves None, which SetContent
		// replaces with the current content.
		if (Tab.GetInstanceID() == _tabObj_PowUp.GetInstanceID())
		{
			ct = UIChara_PowupPanel.eContentType.Powup;

			//強化タブに入ったら、ストーリーを止める
			StoryBase.Skip ();
		}
		else if (Tab.GetInstanceID() == _tabObj_Level.GetInstanceID())
		{
			ct = UIChara_PowupPanel.eContentType.Level;
		}
		else if (Tab.GetInstanceID() == _tabObj_Skill.GetInstanceID())
		{
			ct = UIChara_PowupPanel.eContentType.Skill;
		}
		else if (Tab.GetInstanceID() == _tabObj_Ougi.GetInstanceID())
		{
			ct = UIChara_PowupPanel.eContentType.Ougi;
		}
		SetParam(ct);
	}

	public void OnPushLock_Skill()
	{
		// The balloon text is formatted with the unlock level, 20 here and 70 for ougi, matching
		// the checks in SetContent.
		CommonDialogManager.Instance.ShowBalloonPopup(_tabObj_Skill, Vector3.zero, LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText129, 20));
		// 効果音
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_003, LanritecSndGroup.eSubGroup.Non);
	}

	public void OnPushLock_Ougi()
	{
		CommonDialogManager.Instance.ShowBalloonPopup(_tabObj_Ougi, POS_OUGIBLN, LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText129, 70));
		// 効果音
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_003, LanritecSndGroup.eSubGroup.Non);
	}
	#endregion
}
