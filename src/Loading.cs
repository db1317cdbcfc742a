/*
 * Runs a single loading screen that shows a character background, an animated loading label with a
 * random mini character and, for downloads, a progress bar. FadeIn and FadeOut drive the Loading
 * mode through the shared fade animation script, while StartConnecting and FinishConnecting drive
 * a Connecting mode whose panel and mask fade in here; Update dispatches on the mode and marks the
 * panel dirty each frame. CharList begins with the inspector entries and CrAppendLoadingImage
 * appends asset-bundle entries after them, with _resourcesDataCount marking the boundary. The
 * transform button runs a coroutine that flashes mask sprites and swaps before and after textures;
 * while it runs, left and right presses are ignored and FadeOut waits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// NowLoading用クラス
/// </summary>
public class Loading : MonoBehaviour {

	//--------------------//
	// const関連
	//--------------------//
	// テクスチャパス
	private const string _texturePath = "Textures/Commmon/Loading/png/";

	// スプライトマスクのアルファ初期値
	private const float _sprtMaskDefAlpha = 0.00390625f;

	// 1周期
	private const float LOADING_TIME = 1f;

	// 変動最大数
	private const int MAX_LOADING_IDX = 4;

	//--------------------//
	// インスペクタから変更するもの
	//--------------------//
	[SerializeField]
	private string _btnSprtNameTransform;	// スプライト切り替わりボタンの名前 切り替え先

	[SerializeField]
	private string _btnSprtNameNormal;		// スプライト切り替わりボタンの名前 通常

	/// <summary>
	/// キャラクター一覧
	/// </summary>
	[System.Serializable]
	private class CharacterList {
		public string Before;				// 表示するテクスチャ名 変形前
		public string After;				// 変形後
		/// <summary>
		/// When true, textures come from an asset bundle named by Before instead of Resources under
		/// _texturePath.
		/// </summary>
		public bool AssetBundle;			// AssetBundleを使用する場合はtrue
	}
	/// <summary>
	/// Entries below _resourcesDataCount are the inspector ones; CrAppendLoadingImage truncates
	/// back to that count and appends asset-bundle entries after them.
	/// </summary>
	[SerializeField]	
	private List<CharacterList> CharList;	// キャラクター一覧

	//--------------------//
	// ローディング画面モード
	//--------------------//
	public enum eMode {
		Off,		// 起動していない
		Loading,	// 通常ローディング画面
		Connecting,	// 通信接続中
	}

	/// <summary>
	/// ローディング画像ロード区分
	/// </summary>
	public enum eLoadingType {
		DownloadProg,	// ダウンロード中 操作不可
		Download,		// ダウンロード完了
		Loading,		// ローディング
	}

	/// <summary>
	/// ローディング中のモードを返します
	/// </summary>
	public static eMode GetLoadingMode {
		get{
			// Returns Off before any instance has awoken, so callers can query it safely at any
			// time.
			return Instance == null ? eMode.Off : Instance._mode;
		}
	}
	
	//--------------------//
	// インスタンス関連
	//--------------------//
	private int			_charIdx;				// 現在のキャラクターINDEX
	/// <summary>
	/// Fixed to the inspector count in Awake; it is the wrap limit for download screens and the
	/// left/right buttons, and the truncation point when appending.
	/// </summary>
	private int			_resourcesDataCount;	// ローカルファイルデータ数

	// 変形中ならtrue
	private bool		_transform;				// スプライト切り替えボタンを押して変形中ならtrue

	/// <summary>
	/// Loading lasts from FadeIn until the FadeOut callback; Connecting lasts from StartConnecting
	/// to FinishConnecting, and StartConnecting only proceeds from Off.
	/// </summary>
	private eMode		_mode;					// 画面モード

	// 接続しているオブジェクト
	private GameObject	_objLoading;			// 全体

	private GameObject	_objBg;					// 背景

	private GameObject	_objBBg;				// 背景

	private UITexture	_texBg;					// 背景

	private UISprite	_sprtBgMask;			// 背景マスク

	private UIPanel		_panelLoading;			// Widget

	private GameObject	_objTransform;			// 変形ボタン

	private UISprite	_sprtTransformMask;		// 変形ボタンマスク

	private UISlider	_sldrProgress;			// プログレスバー

	private UILabel		_lblDbgMsg;				// デバック用テキスト

	private UILabel _lblLoading;				// ローディング

	private UISprite	_sprtMiniChar;			// ローディング時に表示するミニキャラ

	private GameObject	_objBtnLeft;			// 左ボタン

	private GameObject	_objBtnRight;			// 右ボタン

	private UISprite	_sprtMask;				// タイトル画面押下マスク

	/// <summary>
	/// Seconds left until the next dot step.
	/// </summary>
	private float		_loadingTime;			// カウントタイム
	/// <summary>
	/// Ranges 0 to MAX_LOADING_IDX - 1 and picks how many dots follow the label.
	/// </summary>
	private int			_loadingIdx;			// 文字のINDEX

	private string		_tagLog;

	/// <summary>
	/// Set in Awake; StartConnecting and FinishConnecting do nothing while it is null.
	/// </summary>
	private static Loading Instance;			// このクラスのインスタンス

	/// <summary>
	/// Kept so the next initialization never shows the same mini character twice in a row.
	/// </summary>
	private int			_lastMiniChar;			// 最後に表示したミニキャラID

	/// <summary>
	/// Drives the connecting fade and is reset to 0 at each StartConnecting.
	/// </summary>
	private float _elapsedConnecting;			// 接続中経過時間

	/// <summary>
	/// AssetBundleから読み込んだ変形前/変形後のテクスチャ
	/// </summary>
	private Texture2D sprtBef;
	/// <summary>
	/// Set only when the entry names an After texture; both fields are cleared when fade-out
	/// completes.
	/// </summary>
	private Texture2D sprtAft;

	#region 初期化時
	/// <summary>
	/// Awake
	/// </summary>
	void Awake () {
		// インスタンス
		Instance = this;

		// ログ用
		_tagLog = GetType().Name;

		// インスタンス格納
		_objLoading = gameObject;
		// The screen starts inactive; StartConnectingInstance activates it and
		// FinishConnectingInstance deactivates it.
		_objLoading.SetActive(false);
		_objBg = _objLoading.transform.FindChild("Bg").gameObject;
		// BBg is optional, so children are scanned by name and _objBBg stays null when it is
		// absent; later uses check for null.
		foreach( Transform t in _objLoading.transform)
		{
			if (t.gameObject.name.Equals("BBg"))
			{
				_objBBg = _objLoading.transform.FindChild("BBg").gameObject;
				break;
			}
		}
		_texBg = _objBg.transform.GetComponent<UITexture>();
		_sprtBgMask = _texBg.transform.FindChild("BgMask").GetComponent<UISprite>();
		_panelLoading = _objLoading.GetComponent<UIPanel>();

		_objTransform = _texBg.gameObject.transform.FindChild("Transform").gameObject;
		_sprtTransformMask = _objTransform.transform.FindChild("TransformMask").GetComponent<UISprite>();
		// The progress bar, debug label, loading label and mini character all live under the
		// Download child.
		_sldrProgress = _objLoading.transform.FindChild("Download").FindChild("Progress").GetComponent<UISlider>();
		_lblDbgMsg = _objLoading.transform.FindChild("Download").FindChild("DebugMsg").GetComponent<UILabel>();
		_lblLoading = _objLoading.transform.FindChild("Download").GetComponent<UILabel>();
		_sprtMiniChar = _objLoading.transform.FindChild("Download").FindChild("MiniChar").GetComponent<UISprite>();

		_objBtnLeft = _texBg.transform.FindChild("Left").gameObject;
		_objBtnRight = _texBg.transform.FindChild("Right").gameObject;

		_sprtMask = _objLoading.transform.FindChild("Mask").GetComponent<UISprite>();

		// キャラ情報を格納
		_charIdx = -1;

		// ローカルにあるデータ数を取得
		_resourcesDataCount = CharList.Count;
	}

	/// <summary>
	/// Start
	/// </summary>
	void Start() {
		// DEBUGログは非表示にしておく
		_lblDbgMsg.gameObject.SetActive(false);
	}
	#endregion

	/// <summary>
	/// Update
	/// </summary>
	void Update () {
		switch (_mode) {
		case eMode.Loading:
			UpdateLoading();
			break;

		case eMode.Connecting:
			UpdateConnecting();
			break;
		}

		// Runs in every mode, including Off, so alpha and label changes made this frame are
		// rebuilt by the panel.
		_panelLoading.SetDirty();
	}

	#region フェードイン/フェードアウト
	/// <summary>
	/// Loading更新
	/// </summary>
	void UpdateLoading() {
		SetLoadingString();
	}

	/// <summary>
	/// Loading更新
	/// </summary>
	void SetLoadingString(bool initialize = false) {
		// Set when the label must be rewritten: on initialization, or when the countdown crosses
		// zero.
		bool _isFlag = false;
		if (initialize) {
			_loadingTime = LOADING_TIME;
			_loadingIdx = 0;
			_isFlag = true;

			// ミニキャラの設定
			int selected = UnityEngine.Random.Range(1, 6);
			if (selected == _lastMiniChar) {
				// A repeat of the last pick advances by one and wraps 5 to 1; last 3 and a roll of
				// 3 shows 4.
				selected = selected == 5 ? 1 : selected + 1;
			}
			_lastMiniChar = selected;
			_sprtMiniChar.spriteName = string.Format("ch_loading_0{0}", selected);
		} else {
			// Unscaled time keeps the dots moving while timeScale is 0.
			_loadingTime -= Time.unscaledDeltaTime;
			if (_loadingTime <= 0) {
				// Adds the period instead of resetting, so overshoot carries over: from 1.0, a 1.2
				// s frame gives -0.2, then 0.8.
				_loadingTime += LOADING_TIME;
				_loadingIdx++;
				// Cycles 0, 1, 2, 3, 0 so the dots go from none to three.
				if (_loadingIdx >= MAX_LOADING_IDX) {
					_loadingIdx = 0;
				}
				_isFlag = true;
			}
		}
		if (_isFlag) {
			switch (_loadingIdx) {
			case 0: _lblLoading.text = "ローディング";			break;
			case 1: _lblLoading.text = "ローディング ･";		break;
			case 2: _lblLoading.text = "ローディング ･･";		break;
			default: _lblLoading.text = "ローディング ･･･";		break;
			}
		}

	}

	/// <summary>
	/// Connecting中 更新
	/// </summary>
	void UpdateConnecting() {
		// 経過時間
		float time1 = _elapsedConnecting / 1.0f;

		// Clamped so the fade ends after one second with the panel at 1 and the mask at 0.6.
		if (time1 > 1f) {
			time1 = 1f;
		}

		// アルファ値を変える
		_panelLoading.alpha = Mathf.Lerp(0f, 1f, time1);
		_sprtMask.alpha = Mathf.Lerp(0.2f, 0.6f, time1);

		// Scaled time, unlike the label countdown, so this fade stalls while timeScale is 0.
		_elapsedConnecting += Time.deltaTime;

		// 通信中は、ローディングを回し続ける
		UpdateLoading();
	}

	/// <summary>
	/// フェードイン
	/// </summary>
	/// <param name="fadeTime">フェードにかける時間</param>
	/// <param name="act">フェードイン完了後に実行</param>
	/// <param name="type">ロード区分</param>
	public void FadeIn(float fadeTime, System.Action act, eLoadingType type) {
		// A second FadeIn while loading only logs; the index still advances and a new fade starts.
		if (_mode == eMode.Loading) {
			LanritecDebug.LogErrorContinue("ローディング中", _tagLog);
		}
		
		_mode = eMode.Loading;

		StartCoroutine(CrFadeIn(fadeTime, act, type));
	}

	/// <summary>
	/// フェードイン
	/// </summary>
	private IEnumerator CrFadeIn(float fadeTime, System.Action act, eLoadingType type) {

		// 変形前のテクスチャをDLしておく
		switch (type) {
		// Loading cycles over every entry including appended ones, other types only over local
		// ones; with 3 local and 2 appended, Loading visits 0 to 4 and downloads 0 to 2. The first
		// call moves _charIdx from -1 to 0.
		case eLoadingType.Loading:		// ローディング 順番に切り替え
			_charIdx++;
			if (_charIdx >= CharList.Count) {
				_charIdx = 0;
			}
			break;

		default:						// DL中 ローカルのデータのみで切り替え
			_charIdx++;
			if (_charIdx >= _resourcesDataCount) {
				_charIdx = 0;
			}
			break;
		}

		// Asset-bundle textures are loaded before anything is shown, so the fade starts only after
		// that download.
		if (CharList[_charIdx].AssetBundle) {
			yield return StartCoroutine(CrLoadImage());
		}

		// テクスチャの表示
		_objBg.SetActive(true);

		// ロードの表示
		_panelLoading.alpha = 0f;
		_sprtMask.alpha = _sprtMaskDefAlpha;

		// デバック用のものは初期化しておく
		_lblDbgMsg.text = string.Empty;

		// 種別に応じてプログレスバーの表示非表示を行う
		switch (type) {
		// DownloadProg shows the buttons and a bar reset to 0, Download shows only the buttons,
		// Loading hides all three.
		case eLoadingType.DownloadProg:	// DL準備中
			_objBtnLeft.SetActive(true);
			_objBtnRight.SetActive(true);
			_sldrProgress.gameObject.SetActive(true);
			_sldrProgress.value = 0f;
			break;

		case eLoadingType.Download:		// DL中
			_objBtnLeft.SetActive(true);
			_objBtnRight.SetActive(true);
			_sldrProgress.gameObject.SetActive(false);
			break;

		case eLoadingType.Loading:		// ローディング
			_objBtnLeft.SetActive(false);
			_objBtnRight.SetActive(false);
			_sldrProgress.gameObject.SetActive(false);
			break;
		}

		// 前回変形中だった場合は停止しておく
		if (_crTransform != null) {
			// A transform left running from the previous screen is stopped; its own final reset
			// will not run, so the alpha is zeroed next.
			StopCoroutine(_crTransform);
			_crTransform = null;
		}

		// 代わりにアルファを0に設定しておく
		SetAlphaTransform(0f);

		// ローディング文字の初期化
		SetLoadingString(true);

		// キャラ情報の更新
		UpdateChar();

		// フェードインアニメーションスクリプトを実行
		LanritecFadeAnimationScript.Instance.StartFadeAnimation(true, fadeTime, 0f, 
		() => {
			// フェードイン完了
			act();
		});

		// アルファ値を切り替え
		SetLoadingAlpha();
	}

	/// <summary>
	/// プログレスバーを非表示にする
	/// </summary>
	public static void DisableProgress() {
		// Needs an awoken instance, since Instance is used directly.
		Instance._sldrProgress.gameObject.SetActive(false);
	}

	/// <summary>
	/// キャラテクスチャをロードする
	/// </summary>
	private IEnumerator CrLoadImage() {
		// アセットバンドルをダウンロードしてくる
		yield return StartCoroutine(LanritecAssetBundleLoader.CrLoadAssetBundle(CharList[_charIdx].Before, InterfaceABCache.eGroup.Temp));
		// Both textures are looked up by name plus ".png" in the bundle loaded under the Before
		// name, so both images must be in that bundle.
		Dictionary<string, Object> dic = LanritecAssetBundleLoader.GetAssetDic(CharList[_charIdx].Before);
		sprtBef = dic[CharList[_charIdx].Before + ".png"] as Texture2D;
		if (!string.IsNullOrEmpty(CharList[_charIdx].After)) {
			sprtAft = dic[CharList[_charIdx].After + ".png"] as Texture2D;
		}
		// The Temp group is released after the texture references are kept in sprtBef and sprtAft.
		LanritecAssetBundleLoader.ReleaseAssetBundle(InterfaceABCache.eGroup.Temp);
	}

	/// <summary>
	/// フェードアウト
	/// </summary>
	/// <param name="fadeTime">フェードにかける時間</param>
	/// <param name="act">フェードアウト完了後に実行</param>
	public void FadeOut(float fadeTime, System.Action act) {
		// A mode mismatch only logs; the fade-out still runs and ends in Off.
		if (_mode != eMode.Loading) {
			LanritecDebug.LogErrorContinue("他モードで動作中", _tagLog);
		}

		StartCoroutine(CrFadeOut(fadeTime, act));
	}

	/// <summary>
	/// フェードアウト
	/// </summary>
	private IEnumerator CrFadeOut(float fadeTime, System.Action act) {

		// 変形中なら終わるまで待つ
		if (_crTransform != null) {
			// Waits for the transform to end, then 0.3 s more, before the fade-out begins.
			while (_crTransform != null) {
				yield return null;
			}

			// その後ワンクッション
			yield return new WaitForSeconds(0.3f);
		}

		// フェードアウト
		// フェードアニメーションスクリプトを実行
		LanritecFadeAnimationScript.Instance.StartFadeAnimation(false, fadeTime, 0f, 
		() => {
			// テクスチャの初期化
			_texBg.mainTexture = null;
			// Cleared only in the completion callback; _mode becomes Off after act runs, so act
			// still sees Loading.
			sprtBef = null;
			sprtAft = null;

			// フェードアウト完了
			act();
			
			// ローディングモードを終了
			_mode = eMode.Off;
		});
	}
	#endregion

	#region Connecting
	public static void StartConnecting(bool isBattleLoad = false) {
		if (Instance != null) {
			Instance.StartConnectingInstance(isBattleLoad);
		}
	}
	void StartConnectingInstance(bool isBattleLoad = false) {
		// Only starts from Off, so calls during a Loading screen or an ongoing connection are
		// ignored.
		if(_mode != eMode.Off)
		{
			return;
		}

		_mode = eMode.Connecting;
		
		_elapsedConnecting = 0f;
		
		gameObject.SetActive(true);

		// Backgroundは邪魔なので消しておく
		_objBg.SetActive(false);
		
		// プログレスバーは消す
		_sldrProgress.gameObject.SetActive(false);

		// 通信ローディングはそのまま表示する
		if(isBattleLoad && _objBBg != null)
		{
			// Battle loads show BBg; otherwise it is hidden, when present.
			_objBBg.SetActive(true);
		}
		else if(_objBBg != null)
		{
			_objBBg.SetActive(false);
		}

		// 0にしておく
		_panelLoading.alpha = 0f;
		// Starts transparent; UpdateConnecting fades it in over the next second.
		_sprtMask.alpha = _sprtMaskDefAlpha;

		SetLoadingString(true);
	}

	public static void FinishConnecting() {
		if (Instance != null) {
			Instance.FinishConnectingInstance();
		}
	}
	void FinishConnectingInstance() {

		// Returns unless connecting, so it never hides a Loading screen.
		if (_mode != eMode.Connecting) {
			return;
		}

		_panelLoading.alpha = 0f;
		_sprtMask.alpha = _sprtMaskDefAlpha;

		// 消しておく
		gameObject.SetActive(false);
		if (_objBBg != null && _objBBg.activeSelf)
		{
			_objBBg.SetActive(false);
		}
		
		_mode = eMode.Off;
	}
	#endregion

	#region 変形ボタン処理
	/// <summary>
	/// 変形処理
	/// </summary>
	public void OnTransform() {

		// 変形中だったら動作しない
		if (_crTransform != null) {
			// Presses during a running transform are ignored.
			return;
		}

		// 変形開始
		_crTransform = CrTransform();
		// The stored enumerator is what other methods test and what CrFadeIn stops; CrTransform
		// sets it back to null at its end.
		StartCoroutine(_crTransform);
	}


	/// <summary>
	/// コルーチン変数
	/// </summary>
	IEnumerator _crTransform;

	/// <summary>
	/// 変形コルーチン
	/// </summary>
	IEnumerator CrTransform() {

		// 変形中は押下禁止とする
		
		// 経過時間
		float timeElapsed = 0f;
		// Each phase adds the frame delta but counts a frame longer than 0.04 s as 0.0333 s, so
		// one long frame moves the animation at most that far.
		float time1;

		// 7FRAME
		while (timeElapsed <= 0.07f) {
			
			float deltaTime = Time.deltaTime;
			// 想定値以上の値が出た場合は、減算処理
			timeElapsed += (deltaTime > 0.04f) ? 0.0333f : deltaTime;

			// 1に向かってAlphaを大きくする
			time1 = timeElapsed / 0.07f;
			// Mathf.Lerp clamps t, so the last step past 0.07 s still yields 1.
			SetAlphaTransform(Mathf.Lerp(0f, 1f, time1));
			
			yield return null;
		}
		
		// 5FRAME
		timeElapsed = 0f;
		while (timeElapsed <= 0.05f) {
			
			float deltaTime = Time.deltaTime;
			// 想定値以上の値が出た場合は、減算処理
			timeElapsed += (deltaTime > 0.04f) ? 0.0333f : deltaTime;
			
			time1 = timeElapsed / 0.05f;
			// Dims from 1 to 0.6 over 0.05 s; the next phase returns to 1 over 0.03 s, and the
			// texture swaps while the masks are fully opaque.
			SetAlphaTransform(Mathf.Lerp(1f, 0.6f, time1));
			
			yield return null;
		}

		// 3FRAME
		timeElapsed = 0f;
		while (timeElapsed <= 0.03f) {
			
			float deltaTime = Time.deltaTime;
			// 想定値以上の値が出た場合は、減算処理
			timeElapsed += (deltaTime > 0.04f) ? 0.0333f : deltaTime;
			
			time1 = timeElapsed / 0.03f;
			SetAlphaTransform(Mathf.Lerp(0.6f, 1f, time1));
			
			yield return null;
		}

		// 変形
		_transform = _transform ? false : true;

		// AssetBundleを使用するか否か
		if (CharList[_charIdx].AssetBundle) {
			// Toggles between the textures CrLoadImage loaded.
			_texBg.mainTexture = _transform ? sprtAft : sprtBef;
		}
		else
		{
			// テクスチャの差替え
			string name = _transform ? CharList[_charIdx].After : CharList[_charIdx].Before;
			// Loads by the Before or After name under _texturePath.
			_texBg.mainTexture = Resources.Load<Texture2D>(_texturePath + name);
		}

		// 変形ボタンの切り替え
		SetTransformBtnSprt(_transform ? _btnSprtNameNormal : _btnSprtNameTransform);

		// 15FRAME
		timeElapsed = 0f;
		while (timeElapsed <= 0.15f) {
			
			float deltaTime = Time.deltaTime;
			// 想定値以上の値が出た場合は、減算処理
			timeElapsed += (deltaTime > 0.04f) ? 0.0333f : deltaTime;

			time1 = timeElapsed / 0.15f;
			// Fades the masks from 1 to 0 over 0.15 s to reveal the swapped texture.
			SetAlphaTransform(Mathf.Lerp(1f, 0f, time1));
			
			yield return null;
		}

		// まとめて0に
		SetAlphaTransform(0f);

		// コルーチン終了
		_crTransform = null;
	}
	
	/// <summary>
	/// アルファ値をセットする
	/// </summary>
	void SetAlphaTransform(float alpha) {

		// The background mask and transform-button mask always share one alpha.
		_sprtBgMask.alpha = _sprtTransformMask.alpha = alpha;
	}
	#endregion
	
	#region ボタン挙動
	/// <summary>
	/// 左ボタン押下
	/// </summary>
	public void OnLeft() {
		// Character switching is blocked while a transform runs.
		if (_crTransform != null) {
			return;
		}
		_charIdx--;
		if (_charIdx < 0) {
			// Wraps over local entries only; with three local entries, 0 goes to 2.
			_charIdx = _resourcesDataCount - 1;
		}
		UpdateChar();
	}
	
	/// <summary>
	/// 右ボタン押下
	/// </summary>
	public void OnRight() {
		if (_crTransform != null) {
			return;
		}
		_charIdx++;
		if (_charIdx >= _resourcesDataCount) {
			_charIdx = 0;
		}
		UpdateChar();
	}
	
	/// <summary>
	/// キャラ情報の更新
	/// </summary>
	void UpdateChar() {
		// 変形状態を戻す
		_transform = false;

		// AssetBundleを使うか否
		if (!CharList[_charIdx].AssetBundle) {
			// _transform was just set false, so this always loads Before, and the asset-bundle
			// branch always takes sprtBef.
			string name = _transform ? CharList[_charIdx].After : CharList[_charIdx].Before;
			_texBg.mainTexture = Resources.Load<Texture2D>(_texturePath + name);
		}
		else
		{
			_texBg.mainTexture = _transform ? sprtAft : sprtBef;
		}

		// 変形対象の有無
		if (string.IsNullOrEmpty(CharList[_charIdx].After)) {
			// An entry without an After name hides the transform button.
			_objTransform.SetActive(false);
		}
		else {
			// Restores the transform sprite, since a transformed previous entry left the normal
			// sprite.
			SetTransformBtnSprt(_btnSprtNameTransform);
			_objTransform.SetActive(true);
		}
	}

	/// <summary>
	/// 変形ボタンのスプライトを変更する
	/// </summary>
	/// <param name="name"></param>
	void SetTransformBtnSprt(string name) {
		_objTransform.GetComponent<UISprite>().spriteName = name;
		// Sprite and button normal sprite are set together so both show the same image.
		_objTransform.GetComponent<LanritecUIButton>().normalSprite = name;
	}
	#endregion

	/// <summary>
	/// ローディングのアルファ切り替え（外部から呼んで良し）
	/// </summary>
	public void SetLoadingAlpha() {
		// Copies the shared fade script's current alpha; CrFadeIn calls it right after starting
		// the fade.
		_panelLoading.alpha = LanritecFadeAnimationScript.Instance.FadeAlpha;
	}

	/// <summary>
	/// プログレスバー設定
	/// </summary>
	/// <param name="progress">設定値 0~1f</param>
	/// <param name="text">デバック用メッセージ</param>
	public void SetProgressData(float progress, string text) {
		// 存在確認
		if (_sldrProgress == null || _lblDbgMsg == null) {
			// Returns silently until Awake has filled these references.
			return;
		}

		_sldrProgress.value = progress;
		_lblDbgMsg.text = text;
	}

	/// <summary>
	/// ローディング画像を追加ダウンロードする
	/// </summary>
	public static IEnumerator CrAppendLoadingImage() {
		// ローカルのデータのみ残す
		Instance.CharList.RemoveRange(Instance._resourcesDataCount, Instance.CharList.Count - Instance._resourcesDataCount);

		// ファイルのダウンロード
		yield return LanritecAssetBundleLoader.Instance.StartCoroutine(LanritecAssetBundleLoader.CrLoadAssetBundle("Loading", InterfaceABCache.eGroup.Temp));

		// ファイル一覧を取得
		Dictionary<string, Object> storyAssetDic = LanritecAssetBundleLoader.GetAssetDic("Loading");

		// テキストを分解する
		TextAsset ta = storyAssetDic["Loading.txt"] as TextAsset;

		// 改行で分解
		string[] abList = LanritecUtilSmallThings.StrSplitLine(ta.text);

		// Each line of Loading.txt defines one entry: the first word is the before texture and
		// bundle name, an optional second word the after texture.
		foreach (string assetBundleName in abList) {

			string[] words = LanritecUtilSmallThings.StrDelCommentSplit(assetBundleName, "//");

			// 要素数が0以上あるか
			if (words.Length == 0) {
				// Lines that yield no words are skipped.
				continue;
			}

			CharacterList chrLst = new CharacterList();
			// Appended entries always use asset bundles and sit after the local entries counted by
			// _resourcesDataCount.
			chrLst.AssetBundle = true; // 必ず使う
			chrLst.Before = words[0];

			// 変形後が定義されているか
			if (words.Length >= 2) {
				// Words after the second are ignored.
				chrLst.After = words[1];
			}

			Instance.CharList.Add(chrLst);
		}

		LanritecAssetBundleLoader.ReleaseAssetBundle(InterfaceABCache.eGroup.Temp);
	}
}
