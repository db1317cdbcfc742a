/*
 * Drives the battle result screen as a page sequence: after a short wait it shows experience,
 * stars and treasure, then optionally a friend page, each page sliding in horizontally before its
 * StartScene is called once. Start collects the other players' profiles, room members in multiplay
 * or the helper in single play, which the friend pages and the friend-request and block dialogs
 * index through friend_idx. NextSceneSlide advances the state on button presses, and EndResult
 * picks the next game state from the multiplay, stage and tutorial flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using static Parameter;
using static ApiDef;

public class UIResultManager : MonoBehaviour
{
	private BattleManager b_Mgr;
	private bool _isConnecting;

	public GameObject uiRoot;

	#region コンポーネント参照用
	[SerializeField] private GameObject uiCamera;
	#endregion

	#region 定数
	/// <summary>
	/// NextSceneSlide advances the early pages with _state + 1, so INIT, EXP, STAR and TRESURE must
	/// stay consecutive and in this order.
	/// </summary>
	private enum eState
	{
		INIT ,		//開始まで
		EXP ,		//経験値
		STAR ,		//星
		TRESURE ,	//レアリティ
		FRIEND_SINGLE ,//フレンド(シングル)
		FRIEND_MULTI ,//フレンド(マルチ)
		END ,
	}
	#endregion
	//--------------------|

	#region 変数
	private eState _state;
	private float _timer;

	private int friend_idx;

	public List<profileData> _otherProf;
	#endregion

	#region インスペクタ参照用
	//スライドさせるObj(BGは親)
	[SerializeField] private TweenPosition _slide;
	/// <summary>
	/// Count of slides done so far; each slide moves the panel one 1400-unit page further left.
	/// </summary>
	private int _slidePos;

	[SerializeField] private ResultExp _resultExp;
	[SerializeField] private ResultStar _resultStar;
	[SerializeField] private ResultTresure _resultTresure;
	[SerializeField] private ResultFriend _resultFriend;
	[SerializeField] private ResultFriendMulti _resultFriendMulti;

	[SerializeField] private List<LanritecUIButton> _nextButtons;

	[SerializeField] private TweenPosition _topFrame;
	[SerializeField] private TweenPosition _bottomFrame;

	// イベントボーナスキャラ
	[SerializeField] private GameObject _eventBonusObj;
	[SerializeField] private UIGrid _eventGrid;
	[SerializeField] private UITexture[] _eventChara;
	[SerializeField] private UILabel[] _eventCrossLbl;
	[SerializeField] private UILabel[] _eventMgnLbl;

	#endregion

	/// <summary>
	/// Set once a page's StartScene has been called, and cleared by GoNextPos so the next page
	/// starts once its slide ends.
	/// </summary>
	private bool _init_flg;

	#region Event Chara Color
	readonly Color COL_EVTLBL_ON_TOP	= new Color ( 1f   , 1f   , 1f );
	readonly Color COL_EVTLBL_ON_BTM	= new Color ( 0.84f, 0.69f, 0f );
	readonly Color COL_EVTLBL_OFF		= new Color ( 0.42f, 0.42f, 0.42f );
	#endregion

	// Use this for initialization
	void Awake()
	{
		LanritecTimeScale.Instance.SetTimeScale(1);
	}
	void Start()
	{
		//スライドインの設定
		_topFrame.to = _topFrame.transform.localPosition;
		// Each frame tweens from 100 units outside its placed position back to it, the top one
		// from above and the bottom one from below.
		_topFrame.from = new Vector3(_topFrame.to.x, _topFrame.to.y + 100, _topFrame.to.z);
		_bottomFrame.to = _bottomFrame.transform.localPosition;
		_bottomFrame.from = new Vector3(_bottomFrame.to.x, _bottomFrame.to.y - 100, _bottomFrame.to.z);
		_topFrame.enabled = true;
		_bottomFrame.enabled = true;

		_state = eState.INIT;
		//バトルマネージャ取得
		b_Mgr = GameObject.FindWithTag("BattleManager").GetComponent<BattleManager>();

		_otherProf = new List<profileData>();
		// In multiplay each PlayersList entry gets a profile from the room data at the same index,
		// so _otherProf indexes match player indexes.
		if (b_Mgr.isMultiPlay)
		{
			for( int i = 0 ; i < b_Mgr.PlayersList.Count ; ++i ) {
				profileData profDat = new profileData();
				profDat.Name = b_Mgr.GetInRoomProfile(i).PlayerName;
				profDat.Level = b_Mgr.GetInRoomData(i).PlayerRank;
				profDat.UserId = b_Mgr.GetInRoomData(i).PlayerID;
				_otherProf.Add( profDat );
			}
		}
		else
		{
			if (IsInGuestUnit()) {
				profileData profDat = b_Mgr.APIBattleData.HelpUser.profile_data;
				_otherProf.Add(profDat);
			}

			// イベントボーナス関連の表示
			// 念のためにDataUserInfoも有効か見ておく
			if (b_Mgr.GetExStageId() == 0 && !DataUserInfo.Data.IsTutorial)
			{
				SetEventChara();
			}
		}

		_resultExp.SetUp();
		_resultStar.SetUp();
		_resultTresure.SetUp();

		// フレンド or マルチ
		if (b_Mgr.isMultiPlay)
		{
			// Only one of the two friend pages stays active; the multi page is filled only when
			// the room has more than one player, and the single page only when a guest unit took
			// part.
			this._resultFriend.gameObject.SetActive(false);
			this._resultFriendMulti.gameObject.SetActive(true);

			// ソロマルチの場合はプレイヤー数が1固定になるため、フレンドを表示しない
			if (!b_Mgr.IsAloneMulti())
			{ 
			// フレンド(マルチ)
				_resultFriendMulti.SetUp(); 
			}
		}
		else
		{
			this._resultFriend.gameObject.SetActive(true);
			this._resultFriendMulti.gameObject.SetActive(false);

			// フレンド(シングル)
			if (IsInGuestUnit()) {
				_resultFriend.SetUp();
			}
		}
	}

	// Update is called once per frame
	void Update()
	{
		switch (_state)
		{
			case eState.INIT:       FrameWait();  break;
			// Each page waits until the slide tween is no longer enabled, then starts its scene a
			// single time thanks to _init_flg.
			case eState.EXP:        if (!_init_flg && !_slide.enabled) { _init_flg = true; _resultExp.StartScene(); }  break;
			case eState.STAR:       if (!_init_flg && !_slide.enabled) { _init_flg = true; _resultStar.StartScene(); }  break;
			case eState.TRESURE:    if (!_init_flg && !_slide.enabled) { _init_flg = true; _resultTresure.StartScene(); }  break;
			case eState.FRIEND_SINGLE: if (!_init_flg && !_slide.enabled) { _init_flg = true; _resultFriend.StartScene(); }  break;
			case eState.FRIEND_MULTI: if (!_init_flg && !_slide.enabled) { _init_flg = true; _resultFriendMulti.StartScene(); }  break;
		}
	}

	#region 用途別メソッド
	/// <summary>
	/// スライドでの移動
	/// </summary>
	private void GoNextPos(eState next)
	{
		// Example: with _slidePos 1 the panel tweens from x -1400 to -2800 over 0.5 seconds, and
		// _slidePos becomes 2.
		_slide.from = new Vector3(-1400 * _slidePos, 0, 0);
		_slide.to = new Vector3(-1400 * (_slidePos + 1), 0, 0);

		_slidePos++;
		TweenPosition.Begin(_slide.gameObject, 0.5f, _slide.to);
		_init_flg = false;
		_state = next;
	}

	/// <summary>
	/// 開始までのフレームを待つ
	/// </summary>
	private void FrameWait()
	{
		_timer += Time.deltaTime;

		// Time is summed from Time.deltaTime, so the first page begins after about half a second
		// of frames.
		if (_timer >= 0.5f)
		{
			_state = eState.EXP;
			_timer = 0;
		}
	}

	/// <summary>
	/// 次へボタン
	/// </summary>
	public void NextSceneSlide()
	{
		// After treasure, a multiplay room with other players goes to the multi friend page, a
		// single battle with a guest unit goes to the single friend page, and otherwise the result
		// ends; either friend page ends it on the next press.
		if (_state == eState.TRESURE )
		{
			// マルチプレイで複数プレイ人数の場合
			if (b_Mgr.isMultiPlay && !b_Mgr.IsAloneMulti() )
			{
				GoNextPos(eState.FRIEND_MULTI);
			}
			else if (IsInGuestUnit())
			{
				GoNextPos(eState.FRIEND_SINGLE);
			}
			else
			{ 
				EndResult();
			}
		}else if(_state == eState.FRIEND_SINGLE || _state == eState.FRIEND_MULTI) 
		{
			EndResult();
		}else{
			GoNextPos(_state + 1);
		}

		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
	}

	/// <summary>
	/// リザルト終了
	/// </summary>
	void EndResult()
	{
		//ボタンが押されないよう設定
		for (int i = 0; i < _nextButtons.Count;++i )
		{
			// Disabling every next button first keeps a second press from starting another state
			// change.
			_nextButtons[i].enabled = false;
		}

		if (b_Mgr.isMultiPlay)
		{
			GameManager.FinishGameState(GameManager.eDicideNextGameState.ToMulti);
		}
		else if (b_Mgr.GetExStageId() == 0)
		{
			//ここからチュートリアル処理用
			if (DataUserInfo.Data.IsTutorial)
			{
				GameManager.FinishGameState(GameManager.eDicideNextGameState.ToQuest);
			}
			else
			{
				// An EndingID of 0 pops the scene stack; any other value jumps straight to
				// StoryPart with the id plus ",API" as its parameter, so EndingID 7 gives "7,API".
				if (DataCommon.Data.Quest.EndingID == 0)
				{
					//GameOverシーンから復帰した場合には、シーンスタック(クエストターン選択画面まで戻る処理)を抜き取る
					GameManager.FinishGameState(GameManager.eDicideNextGameState.StackPop);
				}
				else
				{
					GameManager.FinishGameState(GameManager.eDicideNextGameState.Shortcut, new GameMgrSceneStack.SceneData(), false, new GameMgrSceneStack.SceneData("StoryPart", DataCommon.Data.Quest.EndingID + ",API"), true);
				}
			}
		}
		else
		{
			GameManager.FinishGameState(GameManager.eDicideNextGameState.StackPop);
		}
	}

	/// <summary>
	/// Goes to the multiplay state directly, without EndResult and its button locking.
	/// </summary>
	public void ReleaseReceiveMultiEnd()
	{
		GameManager.FinishGameState(GameManager.eDicideNextGameState.ToMulti);
	}

	private void SetEventChara()
	{
		DataEvent.Master master = DataEvent.Instance.GetMasterData();

		if (master.CharData != null)
		{
			bool hasChara = false;
			// The loop walks every event character, so _eventChara, _eventMgnLbl and
			// _eventCrossLbl need at least as many entries as CharData; with a null CharData
			// nothing is shown.
			for (int i = 0; i < master.CharData.Count; ++i)
			{
				_eventChara[i].gameObject.SetActive(true);
				hasChara = DataUserInfo.Data.HasChara(master.CharData[i].m_char_id);
				_eventChara[i].mainTexture = ABLoaderEvent.GetEffectCharaIcon(master.CharData[i].m_char_id, hasChara);
				_eventMgnLbl[i].text = master.CharData[i].magnification.ToString(string.Empty);

				// Owned characters get the ON colours on both labels and unowned ones the OFF
				// grey, and the icon itself is also chosen by ownership.
				if (hasChara)
				{
					_eventMgnLbl[i].gradientTop = _eventCrossLbl[i].gradientTop = COL_EVTLBL_ON_TOP;
					_eventMgnLbl[i].gradientBottom = _eventCrossLbl[i].gradientBottom = COL_EVTLBL_ON_BTM;
				}
				else
				{
					_eventMgnLbl[i].gradientTop = _eventCrossLbl[i].gradientTop = COL_EVTLBL_OFF;
					_eventMgnLbl[i].gradientBottom = _eventCrossLbl[i].gradientBottom = COL_EVTLBL_OFF;
				}
			}

			_eventBonusObj.SetActive( true );
			_eventGrid.Reposition();
		}
	}
	#endregion

	#region ゲストユニットが入っているか
	/// <summary>
	/// ゲストユニットが入っているか
	/// </summary>
	private bool IsInGuestUnit()
	{
		// チュートリアルの場合は使用しない
		if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1 ||
			BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2 ||
			BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial3)
		{
			return false;
		}
		// The first non-null player whose Unit is a friend unit decides the answer: true only when
		// the helper's helper_type is 2; with no friend unit the result is false.
		for (int i = 0; i < b_Mgr.PlayersList.Count; ++i )
		{
			if (b_Mgr.PlayersList[i] == null)
			{
				continue;
			}

			if (b_Mgr.PlayersList[i].GetComponent<Unit>().isFriendUnit)
			{
				return b_Mgr.APIBattleData.HelpUser.helper_type == 2 ? true : false;
			}
		}

		return false;
	}
	#endregion

	// 友達に申請
	public IEnumerator ApiSendRequest(int userId)
	{
		// The loading indicator covers only the request, and the response is read from cr.Current,
		// the last value the API coroutine yielded.
		Loading.StartConnecting(false);
		var cr = Api_11003_FriendRequest.CrApiComm(userId);
		yield return GameManager.Instance.StartCoroutine(cr);
		var res = (LanritecApi.LanritecApiRes)cr.Current;
		Loading.FinishConnecting();

		// Success and already-applied both show a confirmation naming the player at friend_idx,
		// which ShowFriend sets beforehand; other codes choose an error text, and unknown ones are
		// logged and keep FriendErr1.
		eLocTextNum textNum = eLocTextNum.FriendErr1;
		switch (res.HandlingCode)
		{
			case (int)Api_11003_FriendRequest.eHandling.Success:
			case (int)Api_11003_FriendRequest.eHandling.SuccessApplied:
				yield return StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(this.uiRoot, CommonDialogManager.eTitleKind.Confirm, LocalizeText.GetLocalizeTextFormat(eLocTextNum.BattleResultText7, _otherProf[friend_idx].Name, _otherProf[friend_idx].Level)));
			yield break;
			case (int)Api_11003_FriendRequest.eHandling.InvalidParam:
			textNum = eLocTextNum.FriendErr1;
			break;
			case (int)Api_11003_FriendRequest.eHandling.UnreachedRequireResource:
			textNum = eLocTextNum.FriendErr3;
			break;
			case (int)Api_11003_FriendRequest.eHandling.UnenoughRankPoint:
			textNum = eLocTextNum.FriendErr4;
			break;
			case (int)Api_11003_FriendRequest.eHandling.UnenoughRankPointInConnection:
			textNum = eLocTextNum.FriendErr5;
			break;
			case (int)Api_11003_FriendRequest.eHandling.UnexpectedRankUpCoefficient:
			textNum = eLocTextNum.FriendErr6;
			break;
			case (int)Api_11003_FriendRequest.eHandling.OverAddableFriendsNum:
			textNum = eLocTextNum.FriendErr8;
			break;
			case (int)Api_11003_FriendRequest.eHandling.AnotherProcessing:
			textNum = eLocTextNum.FriendErr14;
			break;
			case (int)Api_11003_FriendRequest.eHandling.UnenoughFriendPoint:
			textNum = eLocTextNum.FriendErr9;
			break;
			case (int)Api_11003_FriendRequest.eHandling.PairCreatedButUnconnected:
			textNum = eLocTextNum.FriendErr1;
			break;
			case (int)Api_11003_FriendRequest.eHandling.AddableFriendsNum:
			textNum = eLocTextNum.FriendErr7;
			yield break;
			default:
			LanritecDebug.LogError("", "SendRequest");
			break;
		}

		yield return GameManager.Instance.StartCoroutine(CommonDialogManager
				.Instance.CrMessageDialog_OK(null, CommonDialogManager.eTitleKind.Error,
						LocalizeText.GetLocalizeTextFormat(textNum)));
	}

	// UserId指定で処理
	private IEnumerator ApiBlockAdd(int userId)
	{
		// 2重送信を防ぐ
		if (_isConnecting)
		{
			yield break;
		}

		Loading.StartConnecting(false);

		_isConnecting = true;
		var cr = Api_12001_BlockAdd.CrApiComm(userId);
		yield return GameManager.Instance.StartCoroutine(cr);
		var res = (LanritecApi.LanritecApiRes)cr.Current;
		Loading.FinishConnecting();

		_isConnecting = false;

		// Success shows no dialog; each other code maps to its block error text, and an unknown
		// code is logged and falls back to BlockErr1.
		eLocTextNum textNum = eLocTextNum.BlockErr1;
		switch (res.HandlingCode)
		{
			// 成功の場合は処理なし
			case (int)Api_12001_BlockAdd.eHandling.Success:
				yield break;
			case (int)Api_12001_BlockAdd.eHandling.InvalidParam:
				textNum = eLocTextNum.BlockErr1;
				break;
			case (int)Api_12001_BlockAdd.eHandling.OverAddableBlocksNum:
				textNum = eLocTextNum.BlockErr2;
				break;
			case (int)Api_12001_BlockAdd.eHandling.FriendNotBlockable:
				textNum = eLocTextNum.BlockErr3;
				break;
			case (int)Api_12001_BlockAdd.eHandling.BlockableBlocksNum:
				textNum = eLocTextNum.BlockErr4;
				break;
			case (int)Api_12001_BlockAdd.eHandling.AnotherProcessing:
				textNum = eLocTextNum.BlockErr5;
				break;
			case (int)Api_12001_BlockAdd.eHandling.AlreadyBlockAdded:
				textNum = eLocTextNum.BlockErr6;
				break;
			default:
				LanritecDebug.LogError(string.Empty, this.GetType().Name);
				break;
		}

		yield return StartCoroutine(CommonDialogManager
				.Instance.CrMessageDialog_OK(this.uiRoot, CommonDialogManager.eTitleKind.Error,
						LocalizeText.GetLocalizeTextFormat(textNum)));
	}
	#region ブロックと申請ボタン
	/// <summary>
	/// ブロック確認画面
	/// </summary>
	/// <param name="idx">対象player_idx</param>
	public void ShowBlock(int idx)
	{
		// The Yes callback reads friend_idx when it is pushed, so it uses the index from the most
		// recent ShowBlock or ShowFriend call.
		friend_idx = idx;

		System.Action okAction = () =>
		{
			StartCoroutine(ApiBlockAdd(_otherProf[friend_idx].UserId));
		};

		StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_YesNo(this.uiRoot,
				CommonDialogManager.eTitleKind.Confirm,
				LocalizeText.GetLocalizeTextFormat(eLocTextNum.BattleResultText5, _otherProf[friend_idx].Name, _otherProf[friend_idx].Level),
				true, onPushYes: okAction));
	}

	/// <summary>
	/// フレンド申請確認画面
	/// </summary>
	/// <param name="idx">対象フレンド</param>
	public void ShowFriend(int idx)
	{
		friend_idx = idx;

		System.Action cancelAction = () => { _isConnecting = false; };

		StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_YesNo(this.uiRoot,
				CommonDialogManager.eTitleKind.Friend_Request,
				LocalizeText.GetLocalizeTextFormat(eLocTextNum.BattleResultText6, _otherProf[friend_idx].Name, _otherProf[friend_idx].Level),
				true, onPushYes: () =>
				{
					StartCoroutine(ApiSendRequest(_otherProf[friend_idx].UserId));
					_isConnecting = false;
				},
				onPushNo: cancelAction));
	}
	#endregion
}
