/*
 * Moves the game between states through an internal state machine that Update advances once per
 * frame. States whose NoScene flag is false load a Unity scene named after their eGameState value.
 * FinishGameState picks the target state from the default next state, a popped stack entry, a
 * shortcut or a mapped menu target, and records a return point on the scene stack. Update then
 * plays the exit effect, unloads the current scene and runs PostProcessingLoading, which calls
 * hooks, frees assets and swaps the current state info. It then loads the new scene and plays the
 * entry effect. Effect callbacks advance the internal state, and SetOperationProhibition
 * recomputes the static input lock each frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Linq;
using System;
using System.Collections.Generic;

/// <summary>
/// ゲーム動作管理
/// </summary>
public partial class GameManager : LanritecSingletonMonoBehaviour
{
	#region エディタ設定
	
	/// <summary>
	/// 通常のフェード
	/// </summary>
	[Header("通常のフェード設定")]
	[SerializeField]
	private float _defaultFadeTime = 0;
	
	/// <summary>
	/// ロード用コンポーネント
	/// </summary>
	[Header("Loading設定")]
	[SerializeField]
	private GameObject _loading = default(GameObject);
	/// <summary>
	/// Fade duration passed to Loading.FadeIn and FadeOut by StateEffect for all three loading
	/// effects.
	/// </summary>
	[SerializeField]
	private float _loadingFadeTime = 0;
	
	/// <summary>
	/// シーン切り替え用エフェクト
	/// </summary>
	[SerializeField][Header("Transition設定")]
	private GameObject _transition = default(GameObject);
	/// <summary>
	/// Fade duration passed to the transition Fade component for both the exit and the entry
	/// effect.
	/// </summary>
	[SerializeField]
	private float _transitionFadeTime = 0;

	/// <summary>
	/// 上下の帯
	/// </summary>
	[Header("上下の帯")]
	[SerializeField]
	private UIRootScale _uiRootScale = null;

	#endregion

	#region 静的メンバ
	
	/// <summary>
	/// [static] staticのインスタンス
	/// </summary>
	[Header("その他")]
	public static GameManager Instance;
	
	/// <summary>
	/// 操作制限
	/// </summary>
	private static bool _operationProhibition = true;
	
	/// <summary>
	/// プロパティ:操作制限
	/// </summary>
	public static bool OperationProhibition
	{
		// Starts true and is recomputed by SetOperationProhibition on every Update and on every
		// NextGameState call, so it holds the last computed value.
		get { return _operationProhibition; }
	}
	
	/// <summary>
	/// バトルマネージャの初期化終わったか
	/// </summary>
	private static bool _battleInitEndFlg = false;
	
	/// <summary>
	/// バトルマネージャの初期化終わったか()
	/// </summary>
	public static bool BattleInitEndFlg
	{
		// Awake resets it to false, and OnApplicationPause reads it to choose between leaving the
		// network room and pausing the battle.
		get { return _battleInitEndFlg; }
		set { _battleInitEndFlg = value; }
	}

	/// <summary>
	/// デバッグボタン
	/// </summary>
	public GameObject _debugButton = null;
	
	#endregion

	#region 非静的メンバ
	
	/// <summary>
	/// ログのタグ
	/// </summary>
	private string _tagLog = null;

	/// <summary>
	/// フェードコンポーネント
	/// </summary>
	Fade _transitionFade = null;
	
	/// <summary>
	/// ローディング用コンポーネント
	/// </summary>
	private Loading _compoLoading = null;
	
	/// <summary>
	/// State情報(ゲームステート)
	/// </summary>
	[System.Serializable]
	public class StateInfo
	{
		/// <summary>
		/// Key that SetStateInfo matches in _stateInfo. Its ToString text is also the scene name
		/// that is loaded and unloaded, and the prefix of the optional PrePost hook type.
		/// </summary>
		public eGameState NowState;
		/// <summary>
		/// When true, no scene is loaded or unloaded for this state and PushSceneStack records
		/// nothing. NextGameState then expects changes only during WaitLoading or from Boot.
		/// </summary>
		public bool NoScene;
		/// <summary>
		/// Effect of the incoming state. Update copies it to _effectOut at StartEffectOut, so it
		/// drives both the exit of the old scene and the entry of the new one.
		/// </summary>
		public eSwitchEffect SwitchEffect;
		/// <summary>
		/// Target used when FinishGameState is called with eDicideNextGameState.Default.
		/// </summary>
		public eGameState NextState;
		/// <summary>
		/// SetStateInfo overwrites this each time the state is entered, so the shared array entry
		/// carries the arguments of the most recent transition into it.
		/// </summary>
		[HideInInspector]
		public GameMgrSceneStack.SceneData SceneData;
	}
	
	/// <summary>
	/// 現在のゲームステート情報
	/// </summary>
	[Header("ゲームステート設定")]
	[SerializeField]
	private StateInfo[] _stateInfo = null;
	
	/// <summary>
	/// 現在のゲームステート情報 (この変数は、StateInfoを指す)
	/// </summary>
	private StateInfo _stateInfoNow = null;
	
	/// <summary>
	/// 次のゲームステート情報 (この変数は、StateInfoを指す)
	/// </summary>
	private StateInfo _stateInfoNxt = null;

	
	
	/// <summary>
	/// None skips any animation, FadeInOut uses the global fade, the three Loading values show the
	/// loading screen with different loading types, and Transition uses the _transition Fade.
	/// </summary>
	public enum eSwitchEffect
	{
		None,
		FadeInOut,
		LoadingDisp,
		Transition,
		LoadingDlProgress,
		LoadingDownload,
	}
	
	/// <summary>
	/// ゲーム内部ステート
	/// </summary>
	private enum eInternalState
	{
		/// <summary>
		/// The steps of one transition in the order Update walks them. Each Start step does its
		/// work once and moves to its Wait step, which is left through a callback or a polled
		/// condition.
		/// </summary>
		StartEffectOut = 0,
		WaitEffectOut = 1,
		StartLoading = 2,
		WaitLoading = 3,
		StartLoadScene = 4,
		WaitLoadScene = 5,
		StartEffectIn = 6,
		WaitEffectIn = 7,
		PlayingScene = 8,
	}
	
	/// <summary>
	/// スタック式のオブジェクトを宣言
	/// </summary>
	private GameMgrSceneStack _sceneStack = new GameMgrSceneStack();

	/// <summary>
	/// シーン終了後に遷移する場合に指定
	/// </summary>
	public enum eDicideNextGameState
	{
		/// <summary>
		/// Negative values name no scene: Shortcut uses shortcutData, StackPop pops the scene stack
		/// and Default uses NextState. Values of 0 or more go through GameMgrDicideNextScene.
		/// </summary>
		Shortcut    = -3,
		StackPop	= -2,
		Default		= -1,
		ToTitle		= 100,
		ToEntryName	= 105,
		ToHome		= 110,
		ToMenu		= 111,
		ToMission	= 112,
		ToCampaign	= 113,
		ToGuild		= 200,
		ToShop		= 210,
		ToChar		= 220,
		ToGacha		= 230,
		ToFriend	= 240,
		ToQuest		= 300,
		ToExtraQuest= 301,
		ToStoryPart	= 310,
		ToBattle	= 320,
		ToBattleOrTutorial	= 321,
		ToTutorial	= 390,
		ToMulti		= 400,
		ToTut04_Opening = 421,
		ToSelectScene = 500,
	}

	/// <summary>
	/// Each name is used as text: as the scene name, as the prefix of an optional
	/// "&lt;Name&gt;PrePost" hook type, and when matching SceneData.Scene back to a state.
	/// </summary>
	public enum eGameState
	{
		//------
		Boot = 0,
		//------
		Title = 100,
		Login = 200,
		//------
		Home = 300,
		Menu = 301,
		Chara = 302,
		Gacha = 303,
		Friend = 304,
		Shop = 305,
		Mission = 306,
		Campaign = 307,
		Quest = 400,
		MultiMain = 401,
		ExtraQuest = 402,
		StoryPart=410,
		Battle = 600,
		//-----
		Tut01_PreOp = 811,
		Tut03_PostOp = 813,
		Tut04_Opening = 814,
		Tut05_Story = 815,
		EntryName = 850,
		SampleSceneSelect = 900,
	}
	
	/// <summary>
	/// ゲーム内部ステート
	/// </summary>
	private eInternalState _internalState = eInternalState.PlayingScene;
	
	/// <summary>
	/// エフェクト切り替え
	/// </summary>
	private eSwitchEffect _effectOut = eSwitchEffect.FadeInOut;
	
	/// <summary>
	/// フェードアウトフラグ
	/// </summary>
	private bool _isFadeOff = false;

	/// <summary>
	/// ダブルクリック防止
	/// </summary>
	private int _disableFrame = 0;

	/// <summary>
	/// 前のステート
	/// </summary>
	private eGameState _befState = eGameState.Boot;

	/// <summary>
	/// 後処理の待ち受け
	/// </summary>
	private bool _finishPostProcessingLoading = false;
	#endregion

	#region メソッド (static)プロパティ代わり
	
	/// <summary>
	/// 戻り値:スタックデータ
	/// </summary>
	/// <returns>スタックデータ</returns>
	public static GameMgrSceneStack.SceneData SceneData { get { return GameManager.Instance._stateInfoNow.SceneData; } }

	#endregion

	#region メソッド

	/// <summary>
	/// 現在のゲームステートを返す
	/// </summary>
	/// <returns>現在のゲームステート</returns>
	public eGameState GetNowState(){
		// _stateInfoNow is swapped only inside PostProcessingLoading, so during the exit effect
		// this still returns the outgoing state.
		return _stateInfoNow.NowState;
	}

	/// <summary>
	/// start前に一度だけ実行されます。
	/// </summary>
	void Awake()
	{
		// 親クラスから
		if (GameManager.Instance != null) {
			// A second instance destroys its own GameObject and keeps the first instance.
			LanritecDebug.LogError("シングルトン二重起動", "?");
			UnityEngine.Object.Destroy(this.gameObject);
			return;
		}
		
		GameManager.Instance = this;
		
		this._tagLog = this.GetType().Name;
		
		// The Boot entry is promoted straight to current without running the state machine. The
		// first FinishGameState therefore sees Boot, and NextGameState skips the exit effect.
		SetStateInfo(eGameState.Boot, null);
		_stateInfoNow = _stateInfoNxt;
		_stateInfoNxt = null;
		
		_battleInitEndFlg = false;
		
		FinishInitialize();
	}
	
	/// <summary>
	/// 最初のUpdate前に一度だけ実行されます。
	/// </summary>
	void Start()
	{
		// _loading and _transition must be assigned in the inspector, because StateEffect uses
		// these components without checking them.
		_compoLoading = _loading.GetComponent<Loading>();
		_transitionFade = _transition.GetComponent<Fade>();

		//スマホなんぼでもマルチタッチできるやんけ!!!!
		Input.multiTouchEnabled = false;
		_debugButton.SetActive(false);
	}
	
	/// <summary>
	/// ゲーム切り替えメインメソッド
	/// </summary>
	private void Update()
	{
		// FinishGameState sets this to 12, so a repeat request from the same state within the next
		// 12 frames is dropped.
		if (_disableFrame > 0) { _disableFrame--; }
		switch (_internalState) {
		case eInternalState.StartEffectOut:
			// _isFadeOff is set when an exit effect starts and cleared only in PlayingScene. A new
			// request that arrives mid-transition therefore goes straight to loading without a
			// second exit effect.
			if (_isFadeOff) {
				//フェード処理を飛ばしてNextへジャンプ
				_internalState = eInternalState.StartLoading;
				break;
			}
			
			_internalState = eInternalState.WaitEffectOut;
			_isFadeOff = true;
			
			// Stored so that StartEffectIn replays the same effect in the entry direction.
			_effectOut = _stateInfoNxt.SwitchEffect;
			StateEffect(_effectOut, true);

			break;
		case eInternalState.WaitEffectOut:
			StateEffectWaiting(_effectOut, true);
			break;
		case eInternalState.StartLoading:
			// The state changes first so that the unload and the coroutine start happen only once.
			_internalState = eInternalState.WaitLoading;

			// The SetFramerate call here and the ResetFramerate call at StartEffectIn bracket the
			// unload, hook and load phase.
			LanritecAppCfg.Instance.SetFramerate();
			// 現在のシーンの破棄
			if (_stateInfoNow != null)
			{
				// A NoScene state never loaded a scene, so there is nothing to unload.
				if (!_stateInfoNow.NoScene)
				{
					LanritecSceneManager.Instance.UnLoadMainScene(_stateInfoNow.NowState.ToString());
				}
			}
			// 後処理
			StartCoroutine(PostProcessingLoading());
			break;
		case eInternalState.WaitLoading:
			if (_finishPostProcessingLoading)
			{
				_internalState = eInternalState.StartLoadScene;
			}
			break;
		case eInternalState.StartLoadScene:
			_internalState = eInternalState.WaitLoadScene;
			
			// By this point the coroutine has swapped _stateInfoNow, so this loads the incoming
			// state's scene.
			if (!_stateInfoNow.NoScene)
			{
				LanritecSceneManager.Instance.LoadMainScene(_stateInfoNow.NowState.ToString(), true);
			}
			break;
		case eInternalState.WaitLoadScene:
			// For a NoScene state nothing is polled, so the machine stays here until another
			// NextGameState call resets the internal state.
			if (!_stateInfoNow.NoScene)
			{
				Scene scene = SceneManager.GetSceneByName(_stateInfoNow.NowState.ToString());
				// Polled every frame until Unity reports the scene as loaded.
				if (scene.isLoaded)
				{
					_internalState = eInternalState.StartEffectIn;
				}
			}
			break;
			
		case eInternalState.StartEffectIn:
			_internalState = eInternalState.WaitEffectIn;
			LanritecAppCfg.Instance.ResetFramerate();
			StateEffect(_effectOut, false);
			break;
		case eInternalState.WaitEffectIn:
			StateEffectWaiting(_effectOut, false);
			break;
		case eInternalState.PlayingScene:
			// Clears the flag so that the next transition plays its exit effect.
			_isFadeOff = false;
			break;
		default:
			break;
		}
		
		// Recomputed every frame, so the lock follows the internal state and the fade.
		SetOperationProhibition();

        //==================
        // ダウンロード中
        //==================
        LanritecCommStatus.Status st = CommonScene.Instance.CommunicationStatus;
        switch (st.ResDlType) {
        case LanritecCommStatus.eResDlType.BulkDownload:
        	// Skipped while the total size is 0, because both the percent and the ratio below
        	// divide by it.
        	if (st.SizeTotal == 0) { break; }
            if (_compoLoading != null) {
                string meta;
                // With no file count the caption is empty, but the progress ratio is still set.
                if (st.totalCount == 0) {
                    meta = string.Empty;
                } else {
                    // The caption shows the resource name in brackets, the file count, the byte
                    // counts and a percent. For example, with SizeTotal 5000 and SizeDownloaded
                    // 1250 the percent is 1250 / (5000 / 100) = 25.
                    meta = string.Format("[{2}] {0} / {1}\n{3} / {4} [{5}%]",
                        st.currectCount, st.totalCount,	st.ResourceName,
                        st.SizeDownloaded, st.SizeTotal, st.SizeDownloaded / (st.SizeTotal / 100));
                }
				// The ratio is computed in floats, so the same numbers give 0.25.
				_compoLoading.SetProgressData((float)st.SizeDownloaded / (float)st.SizeTotal, meta);
            }
            break;
        default:
            break;
        }
	}
	
	/// <summary>
	/// 演出効果を生成する
	/// </summary>
	/// <param name="type">演出効果</param>
	/// <param name="sceneEnd">シーン終了演出か</param>
	private void StateEffect(eSwitchEffect type, bool sceneEnd)
	{
		// With sceneEnd true every branch ends by setting StartLoading, and with false by setting
		// PlayingScene, either at once or in a fade callback. None does this in the same frame.
		switch (type) {
		case eSwitchEffect.None:
			_internalState = (sceneEnd ? eInternalState.StartLoading : eInternalState.PlayingScene);
			break;
		case eSwitchEffect.FadeInOut:
			if (sceneEnd) {
					LanritecFadeAnimationScript.Instance.StartFadeAnimation(true, _defaultFadeTime, 0, () => {
						_internalState = eInternalState.StartLoading;
					});
			} else {
					LanritecFadeAnimationScript.Instance.StartFadeAnimation(false, _defaultFadeTime, 0f, () => {
						_internalState = eInternalState.PlayingScene;
					});

			}
			break;
		case eSwitchEffect.LoadingDisp:
		case eSwitchEffect.LoadingDlProgress:
		case eSwitchEffect.LoadingDownload:
			// Only the exit direction activates the loading object and picks the loading type, and
			// the fade-out callback deactivates it again.
			if (sceneEnd) {
				//Loading画面を呼び出す
				_loading.SetActive(true);
				Loading.eLoadingType loadingType;
				switch (type) {
				case GameManager.eSwitchEffect.LoadingDlProgress:
					loadingType = Loading.eLoadingType.DownloadProg;
					break;
				case GameManager.eSwitchEffect.LoadingDownload:
					loadingType = Loading.eLoadingType.Download;
					break;
				default:
					loadingType = Loading.eLoadingType.Loading;
					break;
				}
				_compoLoading.FadeIn(_loadingFadeTime, () => {
					_internalState = eInternalState.StartLoading;
				}, loadingType);
			} else {
				//Loading
				_compoLoading.FadeOut(_loadingFadeTime, () => {
					_internalState = eInternalState.PlayingScene;
					_loading.SetActive(false);
				});
			}
			// Called right after either fade starts, and again each frame by StateEffectWaiting
			// while the effect runs.
			_compoLoading.SetLoadingAlpha();
			break;
		case eSwitchEffect.Transition:
			if (sceneEnd) {
				// Activated before the fade-in so that it is visible while it fades.
				_transition.SetActive(true);
				_transitionFade.FadeIn(_transitionFadeTime, () => {
						_internalState = eInternalState.StartLoading;
					}
				);
			} else {
				_transitionFade.FadeOut(_transitionFadeTime, () => {
						_internalState = eInternalState.PlayingScene;
						// Hidden only after the fade-out callback, once the new scene is playing.
						_transition.SetActive(false);
					}
				);
			}
			break;
		}
	}
	
	/// <summary>
	/// 演出効果を待機(ローディング処理があるので)
	/// </summary>
	/// <param name="type">演出効果</param>
	/// <param name="sceneEnd">シーン終了演出か</param>
	private void StateEffectWaiting(eSwitchEffect type, bool sceneEnd)
	{
		// Only the loading effects need work each frame; the other effects finish through
		// callbacks.
		switch (type) {
		case eSwitchEffect.LoadingDisp:
		case eSwitchEffect.LoadingDlProgress:
        case eSwitchEffect.LoadingDownload:
			//Loading
			_compoLoading.SetLoadingAlpha();
			break;
		}
	}
	
	/// <summary>
	/// ゲームステーション切り替えを開始する
	/// </summary>
	/// <param name="nextType">次のゲームステート</param>
	/// <param name="pushData">SSBに乗せたいデータ</param>
	/// <param name="clearStack">スタック切り替え(大きいメニュー)</param>
	/// <param name="shortcutData">次のシーンを強制的に変更</param>
	/// <param name="noPush">強制防止</param>
	public static void FinishGameState(eDicideNextGameState nextType=eDicideNextGameState.Default, GameMgrSceneStack.SceneData pushData=null, bool clearStack=false, GameMgrSceneStack.SceneData shortcutData=null, bool noPush=false)
	{
		// Drops a request only when it comes from the same state as the last request and fewer
		// than 12 frames have passed.
		if(GameManager.Instance._stateInfoNow.NowState == GameManager.Instance._befState && GameManager.Instance._disableFrame > 0){
			LanritecDebug.LogWarning("連続シーン切り替え",GameManager.Instance._tagLog);
			return;	// シーンの連続切り替え防止
		}
		GameManager.Instance._befState = GameManager.Instance._stateInfoNow.NowState;
		GameManager.Instance._disableFrame = 12;

		// A mapped target without pushData only logs an error; the transition still goes ahead.
		if((int)nextType >=0 && !clearStack && pushData == null){
			LanritecDebug.LogError(string.Format("pushDataがnullです。ダメです。現ステート:{0} 次ステート:{1}",
				GameManager.Instance._stateInfoNow.NowState.ToString(),
				nextType.ToString())
				,GameManager.Instance._tagLog);
		}

		GameMgrSceneStack.SceneData stackScene = null;
		eGameState nextScene;
		switch (nextType) {
		// Shortcut and StackPop take the target from a SceneData, which also becomes the new
		// state's SceneData. The other cases pass null.
		case eDicideNextGameState.Shortcut:
			stackScene = shortcutData;
			if (!stackScene.Scene.Str2enum(out nextScene, false)){
				LanritecDebug.LogError("Shortcut先のシーンが存在しない。",GameManager.Instance._tagLog);
			}
			break;
		case eDicideNextGameState.StackPop:
			// An empty stack yields a new Home entry instead of failing.
			stackScene = GameManager.Instance._sceneStack.Pop();
		if (!stackScene.Scene.Str2enum(out nextScene, false)){
				LanritecDebug.LogError("POPしたシーンが存在しない。",GameManager.Instance._tagLog);
		}
			break;
		case eDicideNextGameState.Default:
			nextScene = GameManager.Instance._stateInfoNow.NextState;
			break;
		default:
			nextScene = GameMgrDicideNextScene.NextGameState(nextType);

			break;
		}

		// NextGameState fills _stateInfoNxt, which the push below reads for NoScene.
		NextGameState(nextScene, stackScene);

		// Popping must not push again, or the stack would regain the entry just removed. noPush
		// leaves the stack as it is.
		if (nextType != eDicideNextGameState.StackPop && !noPush)
		{
			// _stateInfoNow is still the outgoing state here, so the recorded return point is the
			// scene being left.
			PushSceneStack(nextScene, pushData, clearStack, GameManager.Instance._stateInfoNxt.NoScene);
		}

	}
	
	/// <summary>
	/// ゲームステーション切り替えを開始する(メニューバー等の大きいメニュー用: 戻り先は作らない)
	/// </summary>
	public static void FinishGameState(eDicideNextGameState nextType)
	{
		// With clearStack true, pushData is not required and the return stack is emptied.
		FinishGameState(nextType, null, true);
	}

	/// <summary>
	/// ゲームステーション切り替えを開始する(ショートカットのみ用)
	/// </summary>
	/// <param name="pushData">SSBに乗せたいデータ</param>
	/// <param name="clearStack">スタック切り替え(大きいメニュー)</param>
	/// <param name="shortcutScene">次のシーンを強制的に変更(SceneDataのシーン名とパラメータが入ってるやつ)</param>
	public static void FinishGameStateShortcut(GameMgrSceneStack.SceneData pushData, bool clearStack, ApiDef.m_sceneData shortcutScene)
	{
		// The target is wrapped in a fresh SceneData with no inside info, while pushData still
		// describes the return point.
		FinishGameState(eDicideNextGameState.Shortcut, pushData, clearStack, new GameMgrSceneStack.SceneData(shortcutScene.scene, shortcutScene.param, null));
	}
	/// <summary>
	/// スタックPUSH
	/// </summary>
	/// <param name="nextState">次のゲームステート</param>
	/// <param name="data">SSBに乗せたいデータ</param>
	/// <param name="menuBar">スタック切り替え(大きいメニュー)</param>
	private static void PushSceneStack(eGameState nextState, GameMgrSceneStack.SceneData data, bool menuBar, bool noScene){
		// A NoScene target neither clears nor adds entries.
		if (noScene) { return; }
		// ホーム or メニューバーなら、戻る場所は作成しない
		if (GameManager.Instance._stateInfoNow.NowState == eGameState.Home || menuBar) {
			GameManager.Instance._sceneStack.Clear();
		} else {
			// 戻り用データ追加
			if (data == null) {
				data = new GameMgrSceneStack.SceneData();
			}
			// The outgoing state's name is used unless the caller set FixSceneName together with a
			// non-empty Scene.
			if (string.IsNullOrEmpty(data.Scene) || !data.FixSceneName) {
				data.Scene = GameManager.Instance._stateInfoNow.NowState.ToString();
			}
			GameManager.Instance._sceneStack.Push(data);
		}
	}
	
	/// <summary>
	/// 次のゲーム状態に切り替える
	/// </summary>
	/// <param name="stateNext">次のゲーム状態</param>
	/// <param name="nextSceneData">次のゲーム状態の引数</param>
	private static void NextGameState(eGameState stateNext, GameMgrSceneStack.SceneData nextSceneData=null)
	{
		LanritecDebug.Log("NextState:"+stateNext.ToString(), GameManager.Instance._tagLog);


		// These checks only log. The transition below always proceeds.
		if(GameManager.Instance._stateInfoNow.NoScene){
			// シーンがない時は、なんでも変えちゃう！(onlyLoadingでしか使われない為、他の使いかたしたらエラー)
			if(GameManager.Instance._stateInfoNow.NowState != eGameState.Boot &&
			   GameManager.Instance._internalState != eInternalState.WaitLoading){
				LanritecDebug.LogErrorContinue("ローディングステート以外でゲームステートを変更した:"+GameManager.Instance._internalState, GameManager.Instance._tagLog);
			}
		}else{
			switch(GameManager.Instance._internalState){
			case eInternalState.StartLoadScene:
			case eInternalState.WaitLoadScene:
			case eInternalState.StartEffectIn:
			case eInternalState.WaitEffectIn:
			case eInternalState.PlayingScene:
				break;
			default:
				LanritecDebug.LogErrorContinue("ありえないタイミング(内部ステート)でゲームステートを変更した:"+GameManager.Instance._internalState, GameManager.Instance._tagLog);
				break;
			}
		}


		// シーン移動
		if (GameManager.Instance._stateInfoNow.NowState == eGameState.Boot) {
			GameManager.Instance._internalState = eInternalState.StartLoading;
		} else {
			GameManager.Instance._internalState = eInternalState.StartEffectOut;
		}
		
		// Only _stateInfoNxt is set here; PostProcessingLoading makes it current later.
		SetStateInfo(stateNext, nextSceneData);
		// Locks input at once, before the next Update runs.
		SetOperationProhibition();
	}
	
	/// <summary>
	/// 情報を設定
	/// </summary>
	/// <param name="state">ゲームステート</param>
	/// <param name="nextSceneData">ゲームステートの引数</param>
	private static void SetStateInfo(eGameState state, GameMgrSceneStack.SceneData nextSceneData)
	{
		// Takes the first entry with a matching NowState, so later duplicates are ignored.
		GameManager.Instance._stateInfoNxt = GameManager.Instance._stateInfo.FirstOrDefault (info=> info.NowState == state);
		
		if (GameManager.Instance._stateInfoNxt == null) {
		    LanritecDebug.LogError("ゲームステート情報が登録されていないシーン",GameManager.Instance._tagLog);
		}
		// The arguments are written onto the shared inspector entry, replacing the previous ones.
		GameManager.Instance._stateInfoNxt.SceneData = nextSceneData;
	}
	
	/// <summary>
	/// 読み込み後処理
	/// </summary>
	/// <returns>IEnumerator</returns>
	IEnumerator PostProcessingLoading()
	{
		_finishPostProcessingLoading = false;
		// The hook type is found by the name "<NowState>PrePost" and used only if its direct base
		// type is GameMgrPrePostMonoBehaviour.
		System.Type tBefore = System.Type.GetType (_stateInfoNow.NowState.ToString () + "PrePost");
		if (tBefore != null && tBefore.BaseType == System.Type.GetType ("GameMgrPrePostMonoBehaviour")){
			// The hook is added to this GameObject, awaited and destroyed, so it exists only for
			// one call.
			GameMgrPrePostMonoBehaviour gmmb = (GameMgrPrePostMonoBehaviour)this.gameObject.AddComponent(tBefore);
			LanritecDebug.Log(tBefore.Name + " [■ 後処理]↓",_tagLog);
			// 後処理メインコール
			yield return StartCoroutine (gmmb.PostProcess ());
			LanritecDebug.Log(tBefore.Name + " [■ 後処理]↑",_tagLog);
			Destroy(gmmb);
		}
		
		yield return null;
		
		// 各バックグラウンド終るまで待つ
		AsyncOperation ao = Resources.UnloadUnusedAssets();
		while (!ao.isDone) {
			yield return null;
		}
		
		// め爺で解放
		yield return null;
		// Collection runs after the unload, one frame later.
		System.GC.Collect();
		
		// ステートの切替
		_stateInfoNow = _stateInfoNxt;
		
		System.Type tAfter = System.Type.GetType (_stateInfoNow.NowState.ToString () + "PrePost");
		if (tAfter != null && tAfter.BaseType == System.Type.GetType ("GameMgrPrePostMonoBehaviour")) {
			GameMgrPrePostMonoBehaviour gmmb = (GameMgrPrePostMonoBehaviour)this.gameObject.AddComponent(tAfter);
			LanritecDebug.Log(tAfter.Name + " [□ 前処理]↓",_tagLog);
			// 前処理メインコール
			yield return StartCoroutine (gmmb.PreProcess ());
			LanritecDebug.Log(tAfter.Name + " [□ 前処理]↑",_tagLog);
			Destroy(gmmb);
		}
		
		// Lets WaitLoading move on to StartLoadScene.
		_finishPostProcessingLoading = true;
	}
	
	#endregion
	
	
	/// <summary>
	/// 操作制限
	/// </summary>
	public static void SetOperationProhibition()
	{
		// Locked while a transition runs or the global fade is active or not fully clear. A
		// waiting error dialog unlocks it last, so it overrides all three conditions.
		GameManager._operationProhibition = false;
		if (GameManager.Instance._internalState != eInternalState.PlayingScene) {
			GameManager._operationProhibition = true;
		}
		if (LanritecFadeAnimationScript.Instance.isFade) {
			GameManager._operationProhibition = true;
		}
		if (LanritecFadeAnimationScript.Instance.FadeAlpha != 0) {
			GameManager._operationProhibition = true;
		}
		if (LanritecErrorEvent.Instance.WaitSelectErrorDialog) {
			// エラー画面が表示されてたら操作再開
			GameManager._operationProhibition = false;
		}
	}

    //中断していた時に中断
	void OnApplicationPause(bool isPause)
	{
        if (!BattleInitEndFlg)
        {
            // Runs on both pause and resume, and leaves the room whenever battle initialization
            // has not finished.
            GameObject photonObj = GameObject.FindWithTag("PhotonManager");
            PhotonManager photonMgr = photonObj != null ? photonObj.GetComponent<PhotonManager>() : null;
            if (photonMgr != null)
            {
                photonMgr.LeaveRoom();
            }
        }

        //復帰時にポーズ
        if (!isPause)
        {
            GameObject battleMgr = GameObject.FindWithTag("BattleManager");
            if (battleMgr != null)
            {
                // Pauses only on resume, and only once the battle has been initialized, outside
                // multiplayer and outside the two tutorial modes.
                if (BattleInitEndFlg == true && !battleMgr.GetComponent<BattleManager>().isMultiPlay && BattlePrePost.ModeDetail != BattlePrePost.eMode.Tutorial1 && BattlePrePost.ModeDetail != BattlePrePost.eMode.Tutorial2)
                {
                    //マルチプレイ中は一時停止しない
                    battleMgr.GetComponent<BattleManager>().PauseGame();
                }
            }
        }
	}

    //============================
    // 終了
    //============================
    void OnApplicationQuit()
    {
        // Disconnects if connected, then writes PlayerPrefs to disk on quit.
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }

        PlayerPrefs.Save();
    }
	
}
