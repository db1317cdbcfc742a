/*
 * Drives the difficulty panel of the extra quest screen. Each time the panel is enabled it reloads
 * the current group's background, title and character textures from its asset bundle and shows
 * today's remaining play count. It also sets up one difficulty button and one sweep button per
 * quest entry. Pressing a difficulty either opens the info panel or, for a darkened button, shows
 * an explanatory balloon. Pressing sweep calls the raid API for one run, then shows the sweep
 * result popup on success or an error dialog otherwise.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using static LanritecApi;
using static ApiDef;
using Ccs	 = ApiDef.CommonCsApi;
	
public class UIExQuest_Difficult : MonoBehaviour
{
	/// <summary>
	/// Found by the UIManager tag in Awake, which runs before the first OnEnable uses it.
	/// </summary>
	private	UIExQuestManager _qMgr;

	[SerializeField]
	UITexture _questBGTexture;
	[SerializeField]
	UITexture _questTitleTexture;
	[SerializeField]
	UITexture _questCharaTexture;
	[SerializeField]
	UILabel _leftTimes;
	[SerializeField]
	UILabel _deskLabel;
	[SerializeField]
	LanritecUIButton[]	_diffBtns;
	[SerializeField]
	LanritecUIButton[]	_sweepBtns;
	[SerializeField]
	UIQuestSweepPopup _questSweepWindow;


	readonly string _tagLog = "UIExQuest_Difficult";

	void Awake () {
		_qMgr = GameObject.FindGameObjectWithTag ( "UIManager" ).GetComponent<UIExQuestManager> ();
	}

	void Start () {
	}

	void OnEnable () {
		// Re-fetches the entry with the same group id from DataQuest.Data.ExtraQuest, so the
		// values shown come from the list as it is now. ApiSweepOne calls OnEnable again after a
		// sweep to get the same refresh.
		_qMgr.ChangeCurrent ( _qMgr.CurrentQuest.group_id );

		// The bundle for this group must already be loaded; the dictionary is keyed by file name,
		// such as "bg.png".
		Dictionary<string, UnityEngine.Object> dDicAsset = ABLoaderExtraQuest.GetAssetDic ( _qMgr.CurrentQuest.group_id );

		_questBGTexture.mainTexture = dDicAsset [ "bg.png" ] as Texture;

		_questTitleTexture.mainTexture = dDicAsset [ "txt.png" ] as Texture;
		_questTitleTexture.MakePixelPerfect ();

		_questCharaTexture.mainTexture = dDicAsset [ "chara.png" ] as Texture;
		_questCharaTexture.MakePixelPerfect ();

		_leftTimes.text = _qMgr.CurrentQuest.today_play_count.ToString ();

		_deskLabel.text = LocalizeText.GetLocalizeTextFormat ( eLocalizeText.LocExQuestDesc,
		                                                       _qMgr.CurrentQuest.group_id );

		// Button arrays are indexed by position in CurrentQuest.quest, so each array needs at
		// least as many elements as there are quest entries.
		for ( int i = 0; i < _qMgr.CurrentQuest.quest.Count; i++ ) {

			// A quest with no precondition counts as open, just like one whose precondition has
			// is_open 1.
			if ( _qMgr.CurrentQuest.quest [ i ].quest_list [ 0 ].precondition == null ) {

				// The sweep button is visible only for quests whose first entry has the full star
				// count.
				_sweepBtns[i].gameObject.SetActive ( _qMgr.CurrentQuest.quest [i].quest_list [ 0 ].max_star == Define.QST_MAX_STAR_NUM );

				// Difficulty buttons stay clickable in every branch. EnableDark only marks them,
				// and OnPushDiffBtn uses that flag to choose between entering the quest and
				// showing a balloon.
				if ( _qMgr.CurrentQuest.today_play_count > 0 ) {
					_diffBtns [ i ].isEnabled = true;
					_diffBtns [ i ].EnableDark = false;
					UIQuestItem_Quest.SetSweepButton ( _sweepBtns [ i ], true );

				} else {
					_diffBtns [ i ].isEnabled = true;
					_diffBtns [ i ].EnableDark = true;
					UIQuestItem_Quest.SetSweepButton ( _sweepBtns [ i ], false );
				}

			} else if ( _qMgr.CurrentQuest.quest [ i ].quest_list [ 0 ].precondition.is_open == 1 ) {

				_sweepBtns[i].gameObject.SetActive ( _qMgr.CurrentQuest.quest [i].quest_list [ 0 ].max_star == Define.QST_MAX_STAR_NUM );

				if ( _qMgr.CurrentQuest.today_play_count > 0 ) {
					_diffBtns [ i ].isEnabled = true;
					_diffBtns [ i ].EnableDark = false;
					UIQuestItem_Quest.SetSweepButton ( _sweepBtns [ i ], true );
				} else {
					_diffBtns [ i ].isEnabled = true;
					_diffBtns [ i ].EnableDark = true;
					UIQuestItem_Quest.SetSweepButton ( _sweepBtns [ i ], false );
				}
			} else {
				// A locked difficulty is dark and has no sweep button, whatever the play count.
				_diffBtns [ i ].isEnabled = true;
				_diffBtns [ i ].EnableDark = true;
				_sweepBtns [ i ].gameObject.SetActive ( false );
			}
		}
	}

	void Update () {
	}

	public void OnPushDiffBtn ( GameObject obj ) {
		if ( !MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable () ) {
			return;
		}

		Define.eQuestDifficult diff = Define.eQuestDifficult.Non;
		try {
			// The pressed button's GameObject name must equal an eQuestDifficult member name. A
			// name that does not parse is logged and the press is ignored.
			diff = ( Define.eQuestDifficult )Enum.Parse ( typeof ( Define.eQuestDifficult ), obj.name );
		} catch ( Exception e ) {
			LanritecDebug.LogError ( e.ToString (), _tagLog );
			return;
		}
	
		if ( !obj.GetComponent<global::LanritecUIButton> ().EnableDark ) {
			DataCommon.Data.Quest.DifficultyId = ( int )diff;

			_qMgr.ToQuestInfo ();
			LanritecSndChannel.Instance.PlaySE ( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non );
		} else {
			// The button is dark because no plays remain today, so it shows the same balloon text
			// the manager shows for a darkened button.
			if ( _qMgr.CurrentQuest.today_play_count <= 0 ) {
				CommonDialogManager.Instance.ShowBalloonPopup (
					obj.transform.parent.parent.parent.parent.gameObject,
					new Vector3 ( obj.transform.localPosition.x - 212f, 88f, 0f ),
					LocalizeText.GetLocalizeTextFormat ( eLocalizeText.LocBalloon, 10 ),
					1.5f,
					NGUIText.Alignment.Center
				);
			} else {
				// Otherwise the difficulty is locked. The balloon is formatted with the difficulty
				// number and the precondition's user_level, or 0 when there is no precondition.
				precondition_listData cond = _qMgr.CurrentQuest.quest.Find (
								( x ) => { return x.difficulty_id == ( int )diff; }
								).quest_list [ 0 ].precondition;


				// The balloon sits at the button's local x minus 212 and at y 88 in the fourth
				// ancestor's space; a button at x 300 gives (88, 88, 0).
				CommonDialogManager.Instance.ShowBalloonPopup (
					obj.transform.parent.parent.parent.parent.gameObject,
					new Vector3 ( obj.transform.localPosition.x - 212f, 88f, 0f ),
					LocalizeText.GetLocalizeTextFormat ( eLocalizeText.LocBalloon,
					                                     ( int )diff,
					                                     (cond == null) ? 0 : cond.user_level
					                                   ),
					1.5f,
					NGUIText.Alignment.Center
				);
			}

			LanritecSndChannel.Instance.PlaySE ( LanritecSndEnum.eName.se_ui_home_003, LanritecSndGroup.eSubGroup.Non );
		}
	}
	public void OnPushSweep ( GameObject obj ) {
		if ( !MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable () ) {
			return;
		}

		Define.eQuestDifficult diff = Define.eQuestDifficult.Non;
		try {
			diff = ( Define.eQuestDifficult )Enum.Parse ( typeof ( Define.eQuestDifficult ), obj.name );		
			// DifficultyId is set before the lookup below, which matches on it. Any exception in
			// this block, including a failed name parse, is only logged.
			DataCommon.Data.Quest.DifficultyId = ( int )diff;
			
			// Sweeps once (count 1), passing the stamina value read before the API call.
			StartCoroutine ( ApiSweepOne ( _qMgr.CurrentQuest.quest.Find (
					a => a.difficulty_id == DataCommon.Data.Quest.DifficultyId ).quest_list [ 0 ].quest_id
			              , 1
				          , DataUserInfo.Data.User.Stamina) );


		} catch ( Exception e ) {
			LanritecDebug.LogError ( e.ToString (), _tagLog );
		}
		
	}

	private IEnumerator ApiSweepOne ( int qid, int cnt, int stamina ) {
		// Shows the connecting indicator and blocks UI events for the whole request.
		Loading.StartConnecting ( false );
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;

		IEnumerator cr = Api_09004_BattleRaid.CrApiComm ( qid, cnt );
		yield return GameManager.Instance.StartCoroutine ( cr );
		LanritecApi.LanritecApiRes res = ( LanritecApi.LanritecApiRes )cr.Current;
		GameObject _rootObj = GameObject.FindGameObjectWithTag ( "UIRoot" );
		Loading.FinishConnecting ();

		// CharaErr5 is only the starting value; each listed error code overwrites it.
		eLocTextNum textNum = eLocTextNum.CharaErr5;
		switch ( res.HandlingCode ) {
			case 0:
				// On success the popup is attached under UIRoot, the panel is refreshed by calling
				// OnEnable directly, and UI events are allowed again.
				UIQuestSweepPopup qsp = NGUITools.AddChild ( _rootObj, _questSweepWindow.gameObject ).GetComponent<UIQuestSweepPopup> ();
				qsp.SetEnemySweep ( stamina );
				OnEnable ();
				MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
				yield break;
			case 80000001:
				textNum = eLocTextNum.QuestErrText3;
				break;
			case 9004001:
				textNum = eLocTextNum.MultiErrText2;
				break;
			case 9004002:
				textNum = eLocTextNum.QuestErrText2;
				break;
			case 9004003:
				textNum = eLocTextNum.MultiErrText4;
				break;
			case 9004004:
				textNum = eLocTextNum.QuestErrText2;
				break;
			case 9004005:
				textNum = eLocTextNum.QuestErrText1;
				break;
			case 9004006:
				textNum = eLocTextNum.QuestErrText3;
				break;
			default:
				LanritecDebug.LogError ( "APIのエラーハンドリングが無い", "UIExQuest_Difficult" );
				while ( true ) {
					yield return null;
				}
		}
		// UI events are accepted again before the error dialog opens, and the coroutine waits
		// until that dialog finishes.
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
		yield return GameManager.Instance.StartCoroutine ( CommonDialogManager.Instance.CrMessageDialog_OK (
				_rootObj,
				CommonDialogManager.eTitleKind.Error,
				LocalizeText.GetLocalizeTextFormat ( textNum ),
				true
			) );
	}
}
