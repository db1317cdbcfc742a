/*
 * Controls the extra quest screen's three panels, a quest list, a difficulty selector and a quest
 * info panel, switched with SetActive. Start picks the current extra quest, either the group id
 * passed in the scene parameters or the first entry of DataQuest.Data.ExtraQuest. The difficulty
 * and info components read CurrentQuest from here when they are enabled. The info panel opens over
 * the difficulty panel rather than replacing it, and the back handling relies on that.
 */
using UnityEngine;
using Ccs = ApiDef.CommonCsApi;

public class UIExQuestManager : MonoBehaviour
{
	[SerializeField]
	GameObject	_listContent;
	[SerializeField]
	GameObject	_difficultContent;
	[SerializeField]
	GameObject 	_infoContent;


	const string _tagLog = "UIExQuestManager";

	/// <summary>
	/// The selected extra quest group, shared with UIExQuest_Difficult and UIExQuest_Info; set by
	/// Start and ChangeCurrent.
	/// </summary>
	public		 ApiDef.extra_listData CurrentQuest;

	void Start () {
		if ( DataQuest.Data.ExtraQuest == null ) {
			LanritecDebug.LogError ( "エクストラクエストリストがnull", _tagLog );
			return;
		}
		if ( DataQuest.Data.ExtraQuest.Count == 0 ) {
			LanritecDebug.LogError ( "エクストラクエストが無い", _tagLog );
			return;
		}

		if ( GameManager.SceneData != null ) {
			if ( GameManager.SceneData.Param != null ) {
				// 個別クエストから来た場合は、groupIDから現在のエクストラクエストを取得
				int gid = 0;
				if ( !LanritecUtilSmallThings.Str2int ( GameManager.SceneData.Param [ 1 ], out gid ) ) {
					LanritecDebug.LogError ( "groupID変換失敗:" + GameManager.SceneData.Param [ 1 ], "?" );
					return;
				}
				ChangeCurrent ( gid );

				// さらに個別クエストメニューから挑戦し、情報ウィンドウまでスタックを積む場合は難易度遷移して
				// 個別クエストから難易度まで飛んできた時は、そもままQuestInfoへ
				if ( GameManager.SceneData.Param.Length > 3 ) {
					ToDifficultSelect ();
					int diffId = 0;
					if ( !LanritecUtilSmallThings.Str2int ( GameManager.SceneData.Param [ 3 ], out diffId ) ) {
						LanritecDebug.LogError ( "難易度ID変換失敗:" + GameManager.SceneData.Param [ 3 ], "?" );
						return;
					}
					DataCommon.Data.Quest.DifficultyId = diffId;
					ToQuestInfo ();
					return;
				}

			} else {
				// イベントから来た時など、トップメニューから準備してきた場合は特に無し

				CurrentQuest = DataQuest.Data.ExtraQuest [ 0 ];
			}
		} else {
			CurrentQuest = DataQuest.Data.ExtraQuest [ 0 ];
		}
		ToQuestSelect ();
	}

	void Update () {
		if ( MetaSceneManager.SyvoraUIEvtMgr.CheckPressBackkey ( true, false, false ) ) {
			Back ();
		}
	}

	/// <summary>
	/// 戻るボタン
	/// </summary>
	public void OnPushBack () {
		if ( !MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable () ) {
			return;
		}
		Back ();
	}

	/// <summary>
	/// Back steps one panel. From the list it pops the scene stack and blocks further UI events.
	/// From the difficulty panel it returns to the list. With the info panel open it calls
	/// ToDifficultSelect, which hides info and leaves difficulty showing.
	/// </summary>
	private void Back () {
		if ( _listContent.activeSelf ) {
			LanritecSndChannel.Instance.PlaySE ( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non );
			MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
			GameManager.FinishGameState ( GameManager.eDicideNextGameState.StackPop, new GameMgrSceneStack.SceneData () );
			
		} else if ( !_infoContent.activeSelf ) {
			LanritecSndChannel.Instance.PlaySE ( LanritecSndEnum.eName.se_ui_home_003, LanritecSndGroup.eSubGroup.Non );
			ToQuestSelect ();
		} else {
			LanritecSndChannel.Instance.PlaySE ( LanritecSndEnum.eName.se_ui_home_003, LanritecSndGroup.eSubGroup.Non );
			ToDifficultSelect ();
		}
	}

	public void ChangeCurrent ( int gid ) {
		// Finds the entry whose group_id equals gid; when none matches, CurrentQuest becomes null
		// and an error is logged.
		CurrentQuest = DataQuest.Data.ExtraQuest.Find (
					( ApiDef.extra_listData x ) => {
						return x.group_id == gid;
					} );
		if ( CurrentQuest == null ) {
			LanritecDebug.LogError ( "グループID不正:" + gid, _tagLog );
			return;
		}
	}

	public void ToQuestSelect () {
		_listContent.SetActive ( true );
		_difficultContent.SetActive ( false );
		_infoContent.SetActive ( false );
	}
	private void ToDifficultSelect () {
		_listContent.SetActive ( false );
		_difficultContent.SetActive ( true );
		_infoContent.SetActive ( false );
	}
	public void ToDifficultSelectEx ( GameObject obj ) {
		// A darkened button only shows a balloon near its grandparent with the se_ui_home_003
		// sound, instead of opening the difficulty panel.
		if ( !obj.GetComponent<LanritecUIButton> ().EnableDark ) {
			CommonDialogManager.Instance.DestroyBalloonPopup ();	//開いてたら閉じる
			ToDifficultSelect ();
			LanritecSndChannel.Instance.PlaySE ( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non );
		} else {
			CommonDialogManager.Instance.ShowBalloonPopup (
					obj.transform.parent.parent.gameObject,
					new Vector3 ( -80f, 54f, 0f ),
					LocalizeText.GetLocalizeTextFormat ( eLocalizeText.LocBalloon, 10 ),
					1.5f,
					NGUIText.Alignment.Center
				);

			LanritecSndChannel.Instance.PlaySE ( LanritecSndEnum.eName.se_ui_home_003, LanritecSndGroup.eSubGroup.Non );
		}
	}
	/// <summary>
	/// Only activates the info panel; the difficulty panel stays active beneath it.
	/// </summary>
	public void ToQuestInfo () {
		_infoContent.SetActive ( true );
	}
}
