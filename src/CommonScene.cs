/*
 * Boots the app. Awake claims the single instance. Start then launches two coroutines: one plays
 * the boot logo scene and waits, stage by stage, for the other singletons and the app-specific
 * initializer before moving to the first game state; the other refreshes stamina without end. The
 * static _finishInit and _logoOff flags outlive scene reloads, so FinishInit reports completion to
 * other code and a restart skips the logo. Once init is done, Update polls the communication
 * status every frame.
 */
using System.Collections;
using UnityEngine;

public class CommonScene : LanritecSingletonMonoBehaviour
{
	public const string CommonSceneName = "CommonScene";
	public LanritecApiErrCode LanritecApiErrCodeList;
	public GameObject StoryUIRoot;
	/// <summary>
	/// Refreshed from LanritecCommStatus every frame once FinishInit is true; until then it keeps
	/// its default value.
	/// </summary>
	public LanritecCommStatus.Status CommunicationStatus = new LanritecCommStatus.Status();
	private BootLogo _bootLogo;
	private string _sceneLogo = "BootLogo";
	private string _tagLog;
	private Shader _unlitShader;
	[SerializeField]
	private UITexture _obi;

	public static CommonScene Instance;

	public static bool FinishInit								// 初期化終了
	{
		// Needs both a live instance and the completed boot sequence; either one missing gives
		// false.
		get{ return Instance == null || !_finishInit ? false : true; }
	}
	private static bool _finishInit;
	/// <summary>
	/// Static so it survives an app restart; it is set true after the first boot, and later boots
	/// then skip loading and waiting on the logo scene.
	/// </summary>
	private static bool _logoOff = false;

	private void Awake()
	{
		// A second copy destroys its own GameObject and returns before touching Instance or
		// calling FinishInitialize.
		if(Instance != null){
			LanritecDebug.LogError("シングルトン二重起動", "?");
			Destroy(this.gameObject);
			return;
		}
		Instance = this;
		_tagLog = this.GetType().Name;
		// Cached here and fetched again in Update if it is still null.
		_unlitShader = Shader.Find("Unlit/Transparent Colored");
		FinishInitialize();
	}
	void Start()
	{
// Partytrackアプリ起動計測
		Partytrack.start(0, "PARTYTRACK_APP_KEY");
		
		StartCoroutine(CrLogoCtrl());

		StartCoroutine(CrUpdateStamina());
	}
	private IEnumerator CrLogoCtrl()
	{
		if(!_logoOff){	// ロゴSceneの状態は再生で保持されない(LanritecSceneManager.ResetData)為、フラグを記憶

// ロゴシーンの読み込み
			LanritecSceneManager.Instance.LoadMainScene(_sceneLogo, true, true);
			// One frame passes after the load request before the active scene name is first
			// checked.
			yield return null;
// ロゴシーンの読み込み完了待ち
			while(LanritecSceneManager.Instance.GetActiveScene().name != _sceneLogo){
				yield return null;
			}
			// The BootLogo component is found through the root object named exactly "@BootLogo".
			foreach(var goTemp in LanritecSceneManager.Instance.GetActiveScene().GetRootGameObjects()){
				if(goTemp.name == "@BootLogo"){
					_bootLogo = goTemp.GetComponent<BootLogo>();
					break;
				}
			}
		}

		// The stages run strictly in order: framework singletons, then the downloaded-resource
		// save, then app singletons, then the app's own initializer.
		while(!CheckFinishInitSingleton_LanritecSingletonMonoBehaviour()){
			yield return null;
		}
		LanritecDebug.Log("LanritecSingletonMonoBehaviour初期化完了", _tagLog);
		while(!CheckFinishInitSingleton_MonoBehaviour()){
			yield return null;
		}
		LanritecDebug.Log("MonoBehaviourのBaseSingleton初期化完了", _tagLog);
		var baseCommScene = this.GetComponent<InterfaceCommonScene>();
		// InterfaceCommonScene sits on this same GameObject; StartInitialize is called only after
		// its singleton check passes.
		while(!baseCommScene.CheckFinishAppSingletonInitialize()){
			yield return null;
		}
		LanritecDebug.Log("MonoBehaviourのAppSingleton初期化完了", _tagLog);
		
		baseCommScene.StartInitialize();
		while(!baseCommScene.CheckFinishInitialize()){
			yield return null;
		}
		// Removed once its initializer reports done, so it takes part only in boot.
		Destroy(baseCommScene);
		LanritecDebug.Log("アプリ固有初期化完了", _tagLog);
		
		InitUnityBase();
		LanritecDebug.Log("起動時初期化完了", _tagLog);

		// Set before waiting on the logo, so FinishInit turns true and Update starts polling while
		// the logo is still playing.
		_finishInit = true;
		if(!_logoOff){
			// The logo may end only after this permission; the loop then waits for it to report
			// finished.
			_bootLogo.PermitFinish = true;
			while(!_bootLogo.IsFinish){
				yield return null;
			}
		}
		_logoOff = true;
		LanritecDebug.Log("初期シーンへ移行", _tagLog);
		GameManager.FinishGameState();
	}

	private void Update()
	{
// 標準カメラに被ってた白一色オビシリーズをなくすために常に置き換える
		if(_obi != null){
			if(_unlitShader == null){
				_unlitShader = Shader.Find("Unlit/Transparent Colored");
			}
			_obi.LanritecShader = _unlitShader;
		}

		// Until boot completes, only the shader replacement above runs.
		if(FinishInit == false)
			return;

		CommunicationStatus = LanritecCommStatus.GetCommStatus();
	}

	private bool CheckFinishInitSingleton_LanritecSingletonMonoBehaviour()
	{
		// Scans every loaded GameObject and skips any inactive in the hierarchy; the first
		// LanritecSingletonMonoBehaviour not yet finished makes this frame's check false.
		var manager = UnityEngine.Object.FindObjectsOfType(typeof(GameObject));
		foreach(GameObject objTemp in manager){
			if(objTemp.activeInHierarchy){
				var ssmBase = objTemp.GetComponents<LanritecSingletonMonoBehaviour>();
				foreach(var temp in ssmBase){
					if(!temp.IsFinishInitialize){
						return false;
					}
				}
			}
		}
		return true;
	}
	private bool CheckFinishInitSingleton_MonoBehaviour()
	{
// データダウンロード済みリソースの保存が完了しているか確認する
		if(!LanritecDlResSave.IsFinishAutoLoad()){
			return false;
		}
		
		return true;
	}

	private void InitUnityBase()
	{
		MakeScreenshotFolder();
		CheckCheat();
		
		// IAP初期化
		LanritecIAP.InitializeBoot();
		// Asset Bundle 初期化
		LanritecAssetBundleManager.BootResetInitialize();
	}

	private void MakeScreenshotFolder()
	{
// スクリーンショットフォルダ作成
		if(Application.platform != RuntimePlatform.WindowsEditor){
			return;
		}
		LanritecStorage.MakeFolderPath(InterfaceFileIO.eUse.BaseScreenshot, string.Empty);
		LanritecDebug.Log("Shift+Ctrl+F12 でスクリーンショットが取れます(EditorのGameViewのみ)", false, true, _tagLog);
	}

	private void CheckCheat()
	{
// Root化
		if(LanritecCheatChecker.IsRoot()){
			LanritecApi.SetCheatFlag(LanritecApi.eCheatFlag.Root);
		}
// チートツール
		if(LanritecCheatChecker.IsCheatPackageInstalled()){
			LanritecApi.SetCheatFlag(LanritecApi.eCheatFlag.CheatTool);
		}
// パッケージ情報
		if(!LanritecCheatChecker.CheckPackageSignature(LanritecAppCfg.Instance.AppCfg.AndroidBundleId, LanritecAppCfg.Instance.AppCfg.AndroidSignature)){
			LanritecApi.SetCheatFlag(LanritecApi.eCheatFlag.Signature);
		}
// 不正アプリチェック
		StartCoroutine(LanritecCheatChecker.CheckAppGenuine(
			delegate(LanritecCheatChecker.eGenuine genuine){
				if(genuine == LanritecCheatChecker.eGenuine.Pirated){
					LanritecApi.SetCheatFlag(LanritecApi.eCheatFlag.Pirated);
				}
			}
		));
	}

	private IEnumerator CrUpdateStamina()
	{
		while(true){
			// The value from UpdateStamina is used as seconds to wait, plus 0.02; for example 5
			// gives a 5.02 s wait. The loop never exits.
			var wait = ApiDef.UpdateStamina(false);
            yield return new WaitForSeconds(wait + 0.02f);
		}
	}
}
