/*
 * Sends form-encoded POST requests to the API server and turns each reply into a LanritecApiRes
 * that subclasses read through LanritecApiCallback. StartApiComm starts a retry coroutine. Each
 * attempt builds the body and the signed headers, then posts through LanritecWWWBase. The
 * transport callbacks lead into OnFinishProcess or CommError. OnFinishProcess checks the HTTP
 * reply, lets the subclass parse the JSON and maps the resulting code to a handling type before
 * calling OnAnalyzeData, OnFinish or OnError. IsDone and CrIsDone poll the shared _apiComm and
 * _retryCtrl flags before they hand back the result, and static members keep ids, cheat bits and
 * the server clock offset across instances.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public abstract class LanritecApi : LanritecWWWBase, LanritecWWWBase.LanritecWWWCallback
{
	/// <summary>
	/// Longest part of a received body written to the debug log. Longer bodies are cut at this
	/// length and a note is added.
	/// </summary>
	private const int _recvBodyMaxLength = 128;
	private const string _tagLog = "LanritecApi";

	//----------------------------------------------------------
	// パブリック 定数
	//----------------------------------------------------------
	public enum eCheatFlag {
		/// <summary>
		/// Each value is a bit index for SetCheatFlag, not a mask: Memory = 17 sets bit 17, which
		/// is 131072.
		/// </summary>
		DebugMode	= 0,			// デバッグモード起動
		Root		= 1,			// root化デバイス
		CheatTool	= 8,			// ハッキングツール
		Signature	= 16,			// 署名エラー
		Memory		= 17,			// メモリ改ざん
		Pirated		= 18,			// 海賊版
	}

	/// <summary>
	/// ハンドリングコード(LanritecApiRes.HandlingCode)。0以外はサーバーのエラーコード(ApiDef.eResultCode)
	/// </summary>
	public enum HC {
		NORMAL_FINISH	= 0,		// 処理成功
	}

	protected enum eDebugComm {
		CommApi			= 0,	// 通信でAPI実行
		JsonText		= 1,	// テキストからJSON生成
		JsonObject		= 2,	// クラスからJSON生成(classにPublicしかないとないので、
								//  オプション引数からclassのオブジェクトを取得します。)
	}

	/// <summary>
	/// Client-side codes put into ErrorCode for transport and parsing failures. GetErrorCodeInfo
	/// looks them up in the same table as server codes.
	/// </summary>
	protected enum eErrType {
		NotConnected		= 98001001,
		HttpCancel			= 98002001,
		HttpTimeout			= 98002002,
		HttpCommErr			= 98002003,
		HttpStatusNone		= 98002004,
		HttpStatusConv		= 98002005,
		HttpStatusErr		= 98002006,
		HttpHashErr			= 98002007,
		JsonError			= 98003001,
		ApiErrCodeNone		= 98004001,
		ApiErrCodeConv		= 98004002,
		ResponseErr			= 98005001,
		HandlingPayload		= 98006001,
	}

	//----------------------------------------------------------
	// パブリック 変数
	//----------------------------------------------------------
	private static string _tid = string.Empty;
	/// <summary>
	/// An empty string means not yet loaded, so the property getters read PlayerPrefs again
	/// whenever the cached value is empty.
	/// </summary>
	private static string _sid = string.Empty;
	private static string _guid = string.Empty;
	/// <summary>
	/// Result of a single attempt. The retry loop creates a new instance before every send, so a
	/// reference kept from an earlier attempt still holds that attempt's values.
	/// </summary>
	public class LanritecApiRes {
		public int			ErrorCode		= 0;
		public int 			HandlingCode	= 0;
		public LanritecApiErrCode.Param			ErrorInfo;
		public int			ApiCode;
		public string		Uri;
		public string		WwwText;
		/// <summary>
		/// Stays -1 until CheckHttpResult parses a status or a dummy path forces 200.
		/// </summary>
		public int			HttpStatus		= -1;
		/// <summary>
		/// Server result code that the subclass sets in OnAnalyzeJson. AnalyzeJson copies it into
		/// ErrorCode, so if it is left at -1 a good reply becomes error -1.
		/// </summary>
		public int			ApiResponse		= -1;
		public string		HttpErrMsg		= string.Empty;
	}

	//----------------------------------------------------------
	// プライベート 変数
	//----------------------------------------------------------
	private LanritecApiCallback		_callback;
	/// <summary>
	/// _apiComm is true from the send until OnFinish or OnError has run. _retryCtrl covers the
	/// whole retry loop, so IsDone keeps waiting in the gaps between attempts.
	/// </summary>
	private bool				_apiComm;
	private bool				_retryCtrl;
	private static int			_cheatFlag;
	private LanritecApiRes			_apiRes;
	/// <summary>
	/// Epoch milliseconds, computed on the first header build only and then reused, so every retry
	/// from this component sends the same nt value.
	/// </summary>
	private string				_sendTime;
	private bool				_debugLog;
	/// <summary>
	/// Server time minus local time in milliseconds, taken from the Content-Response-Time header.
	/// </summary>
	private static long			_diffServerTime;

	/// <summary>
	/// Ticks of the Unix epoch. Subtracting them from UtcNow ticks and dividing by
	/// TicksPerMillisecond gives epoch milliseconds.
	/// </summary>
	private static readonly long _originTicks = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;

	//----------------------------------------------------------
	// パブリック メソッド
	//----------------------------------------------------------
	public interface LanritecApiCallback {
		void OnAnalyzeJson(LanritecApiRes res);
		void OnAnalyzeData(LanritecApiRes res);
		void OnFinish(LanritecApiRes res);
		void OnError(LanritecApiRes res);
	}

	/// <summary>
	/// When PlayerPrefs holds no Tid, the getter also resets Sid and saves it empty. The setter
	/// saves Tid and always clears Sid, so a new Tid is never sent with an older Sid.
	/// </summary>
	public static string Tid {
		get {
			if (_tid == string.Empty) {
				_tid = PlayerPrefsMgr.GetString(PlayerPrefsMgr.eKey.ApiTid);
			}
			if (string.IsNullOrEmpty(_tid)) {
				Sid = _tid = string.Empty;
			}
			return _tid;
		}
		set {
			_tid = value;
			if (_tid == null) {
				_tid = string.Empty;
			}
			PlayerPrefsMgr.SetString(PlayerPrefsMgr.eKey.ApiTid, _tid);
			PlayerPrefs.Save();
			Sid = string.Empty;
		}
	}

	public static string Sid {
		get {
			if (_sid == string.Empty) {
				_sid = PlayerPrefsMgr.GetString(PlayerPrefsMgr.eKey.ApiSid);
			}
			return _sid;
		}
		set {
			_sid = value;
			if (_sid == null) {
				_sid = string.Empty;
			}
			PlayerPrefsMgr.SetString(PlayerPrefsMgr.eKey.ApiSid, _sid);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// On first read with nothing stored, a new System.Guid is generated and saved through the
	/// setter, so the same value survives restarts.
	/// </summary>
	public static string Guid {
		get {
			if (_guid == string.Empty) {
				_guid = PlayerPrefsMgr.GetString(PlayerPrefsMgr.eKey.ApiGuid);
				if (string.IsNullOrEmpty(_guid)) {
					Guid = System.Guid.NewGuid().ToString();
				}
			}
			return _guid;
		}
		set {
			_guid = value;
			if (_guid == null) {
				_guid = string.Empty;
			}
			PlayerPrefsMgr.SetString(PlayerPrefsMgr.eKey.ApiGuid, _guid);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Returns at once; the result arrives through the callbacks or CrIsDone. debugLog only
	/// controls the log of the received body.
	/// </summary>
	protected void StartApiComm(int apiCode, string uri, Dictionary<string, string> body,
							 LanritecApiCallback cb, bool autoRetry = true, bool debugLog = true)
	{
		_debugLog = debugLog;
		StartCoroutine(CrApiCommAutoRetry(apiCode, uri, body, cb, autoRetry, eDebugComm.CommApi, null));
	}

	// WWW.FormクラスではなくDictionary<string,string>を使用
	// https://docs.unity3d.com/ja/current/ScriptReference/WWW.html
	// http://stackoverflow.com/questions/9315839/if-you-send-an-http-post-request-with-c-sharp-for-each-key-must-the-value-also
	//
	// なお、プロジェクト設定で[Scripts Only Build]が「DevelopmentBuildのみ」だと、
	// WWW.Formクラスは条件付きコンパイルでビルドが不正になるとの指摘。
	// ビルド設定の[Scripts Only Build]は「Off」にするか、WWW.Form使わないほうが良いと思われます。
	private IEnumerator CrApiCommAutoRetry(
		int apiCode, string uri, Dictionary<string, string> body, LanritecApiCallback cb,
		bool autoRetry, eDebugComm debugComm, object jsonObj) {
		// Set before the first attempt so that IsDone cannot report completion between attempts.
		_retryCtrl = true;
		while (true) {
			_apiRes = new LanritecApiRes();
			StartApiCommunication(apiCode, uri, body, cb, debugComm, jsonObj);
			// Waits until OnFinishProcess or CommError clears _apiComm.
			while (_apiComm) {
				yield return null;
			}
			if (_apiRes.ErrorCode == 0) {
				break;
			}

			// 自動リトライで無い場合は終了
			if (!autoRetry) {
				break;
			}
			// Errors with autoRetry run the matching event coroutine and then send the same
			// request again. The loop ends only on success or when autoRetry is false.
			switch (_apiRes.ErrorInfo.Handling) {
			case LanritecApiErrCode.Param.HandlingType.ConfirmErr:
				// This one api/error code pair clears user data before the confirmation is shown.
				if (_apiRes.ApiCode == 2002 &&
					_apiRes.ErrorCode == 90000003) {
					yield return GameManager.Instance.StartCoroutine(LanritecErrorEvent.Instance.CrClearUserData());
				}
				// The custom formats insert dashes: ApiCode 2002 prints as 02-002, and error
				// 98002002 prints as 98-002-002.
				yield return GameManager.Instance.StartCoroutine(
					LanritecErrorEvent.Instance.CrErrorCommunication(
						string.Format("\n\n[{0:00-000},{1:00-000-000}]\n{2}",
							_apiRes.ApiCode, _apiRes.ErrorInfo.ErrCode, _apiRes.ErrorInfo.Message)));
				break;
			case LanritecApiErrCode.Param.HandlingType.UpdateApp:
				yield return GameManager.Instance.StartCoroutine(LanritecErrorEvent.Instance.CrUpdateApp());
				break;
			case LanritecApiErrCode.Param.HandlingType.UpdateData:
				yield return GameManager.Instance.StartCoroutine(LanritecErrorEvent.Instance.CrUpdateData());
				break;
			case LanritecApiErrCode.Param.HandlingType.InMaintenance:
				yield return GameManager.Instance.StartCoroutine(LanritecErrorEvent.Instance.CrMaintenance());
				break;
			case LanritecApiErrCode.Param.HandlingType.Restart:
				yield return GameManager.Instance.StartCoroutine(
					LanritecErrorEvent.Instance.CrRestart());
				break;
			}
		}
		_retryCtrl = false;
	}

	/// <summary>
	/// Runs one attempt: marks the call as busy, stores the callback, encodes the body, builds the
	/// headers and posts with the configured API timeout.
	/// </summary>
	private void StartApiCommunication(
		int apiCode, string uri, Dictionary<string, string> body, LanritecApiCallback cb,
		eDebugComm debugComm, object jsonObj) {

		// 通信状態を初期化
		_apiComm = true;
		_apiRes.ApiCode = apiCode;
		_apiRes.Uri = uri;

		// コールバック設定
		LanritecDebug.Assert((cb != null), "コールバックは必須です", _tagLog);
		_callback = cb;

		// ボディーがnullか0個ならSNKをBodyに入れる
		bool setZENNEMEX = true;
		// A null or empty dictionary gets the fixed literal as its body, so the posted body is
		// never empty.
		if (body != null && body.Count > 0) {
			setZENNEMEX = false;
		}

		// URLエンコード後
		StringBuilder actualBody = new StringBuilder();
		// URLエンコード前（デバッグログ用）
		StringBuilder actualLog = new StringBuilder();

		if (setZENNEMEX) {
			actualBody.Append("ZENNEMEX");
			actualLog.Append("ZENNEMEX");
		}
		else {
			bool first = true;
			// Keys and values are URL-escaped and joined as key=value pairs, so {a:1, b:2} becomes
			// a=1&b=2. The log copy keeps the raw text.
			foreach (var one in body) {
				if (!first) {
					actualBody.Append("&");
					actualLog.Append("&");
				}
				actualBody.AppendFormat("{0}={1}", WWW.EscapeURL(one.Key), WWW.EscapeURL(one.Value));
				actualLog.AppendFormat("{0}={1}", one.Key, one.Value);
				first = false;
			}
		}

		string strBody = actualBody.ToString();

		Dictionary<string, string> headers;
		// The headers are built from the encoded body because sig hashes Sid together with exactly
		// the string that is posted.
		GetHeaderStandard(out headers, strBody);

		// 送信作成
		string sendUrl = InterfaceNetwork.GetLanritecApiSvrAddr() + uri;

		// 送信デバッグログ
		LanritecDebug.Log("送信Body(URLエンコード前): " + sendUrl + "\n" + actualLog.ToString() + "\n", _tagLog);

		StartHttpPost(
			sendUrl, strBody, headers, this, LanritecAppCfg.Instance.CommCfg.TimeoutApi);
	}

	// アプリケーションからの共通情報の追加
	private void GetHeaderStandard(out Dictionary<string, string> headers, string body) {
		// ヘッダーの作成
		headers = new Dictionary<string, string>();


		// Every request carries device, app, language, store, time, id, signature, cheat, OS
		// version and master data version headers.
		headers.Add("Accept-Encoding", "gzip, deflate, sdch");

		switch (Application.platform) {
		case RuntimePlatform.Android:
			headers.Add("os", "1");
			break;
		case RuntimePlatform.IPhonePlayer:
			headers.Add("os", "2");
			break;
		default:
			headers.Add("os", "1");  // Androidだと思って×
			break;
		}
		headers.Add("tmn", SystemInfo.deviceModel);
		headers.Add("aid", LanritecAppCfg.Instance.AppCfg.AppID);
		headers.Add("ver", "1.1.0");
		headers.Add("lang", InterfaceNetwork.GetAppLangCode());
		headers.Add("stid", LanritecAppCfg.Instance.AppCfg.StoreID.ToString());
		if (string.IsNullOrEmpty(_sendTime)) {
			_sendTime =	((DateTime.UtcNow.Ticks - _originTicks) / TimeSpan.TicksPerMillisecond).ToString();
		}
		headers.Add("nt", _sendTime);
		headers.Add("tid", Tid);
		headers.Add("sid", Sid);
		headers.Add("sig", LanritecEncryptMgr.MakeHash(Sid + body));
		// The accumulated cheat bitmask, sent as a decimal integer.
		headers.Add("cs", _cheatFlag.ToString());
		headers.Add("osv", SystemInfo.operatingSystem);
		headers.Add("msv", DataMaster.Version.ToString());
	}

	/// <summary>
	/// Returns null while an attempt or the retry loop is still running. Otherwise it returns the
	/// last result and, by default, destroys this component; Unity does the destroy at the end of
	/// the frame.
	/// </summary>
	private LanritecApiRes IsDone(bool destroy=true) {
		if (_apiComm) {
			return null;
		}
		if (_retryCtrl) {
			return null;
		}
		if (destroy) {
			Destroy(this);
		}
		return _apiRes;
	}

	protected IEnumerator CrIsDone() {
		while (IsDone() == null) {
			yield return null;
		}
		// The last value yielded is the result, so a caller driving the enumerator reads it from
		// Current after the wait.
		yield return _apiRes;
	}

	//----------------------------------------------------------
	// 通信クラスへコールバック
	//----------------------------------------------------------
	void LanritecWWWBase.LanritecWWWCallback.OnFinish(WWW www) {
		OnFinishProcess(www, eDebugComm.CommApi, null);
	}

	/// <summary>
	/// Transport failures skip parsing and go straight to CommError with a client-side code.
	/// </summary>
	void LanritecWWWBase.LanritecWWWCallback.OnError(WWW www) {
		_apiRes.HttpErrMsg = www.error;
		_apiRes.ErrorCode = (int)eErrType.HttpCommErr;
		CommError();
	}

	void LanritecWWWBase.LanritecWWWCallback.OnTimeout() {
		_apiRes.ErrorCode = (int)eErrType.HttpTimeout;
		CommError();
	}

	void LanritecWWWBase.LanritecWWWCallback.OnCancel() {
		_apiRes.ErrorCode = (int)eErrType.HttpCancel;
		CommError();
	}

	void LanritecWWWBase.LanritecWWWCallback.OnNotConnected() {
		_apiRes.ErrorCode = (int)eErrType.NotConnected;
		CommError();
	}

	public static void SetCheatFlag(eCheatFlag cheatFlag) {
		// Bits only build up; this class never clears them. The 0x1F mask keeps the shift within 0
		// to 31, so CheatTool (8) adds 256.
		_cheatFlag |= (1 << ((int)cheatFlag & 0x1F));
	}

	public static int GetCheatFlag() {
		return _cheatFlag;
	}

	/// <summary>
	/// Until a Content-Response-Time header arrives the offset is 0, and this returns plain device
	/// time.
	/// </summary>
	public static long GetNowTimeConvServer() {
		long nowTicks = (DateTime.UtcNow.Ticks - _originTicks) / TimeSpan.TicksPerMillisecond;
		return (nowTicks + _diffServerTime);
	}

	//----------------------------------------------------------
	// プライベート メソッド
	//----------------------------------------------------------
	private void OnFinishProcess(WWW www, eDebugComm debugComm, object jsonObj) {
		switch (debugComm) {
		case eDebugComm.CommApi:
		default:
			// HTTP戻り値をここでAPI通信失敗と判断しない
			_apiRes.WwwText = GzipDecompress(www.bytes);

			CheckHttpResult(www);
			break;
		case eDebugComm.JsonText:
			TextAsset textAsset = Resources.Load("LanritecApiDummy/" + _apiRes.Uri) as TextAsset;
			// A missing dummy file still reports status 200 with an empty body, which leaves the
			// subclass parser to handle empty text.
			if (textAsset == null) {
				LanritecDebug.LogError("ダミーJSONが存在しない URI = " + _apiRes.Uri, _tagLog);
				_apiRes.HttpStatus = 200;
				_apiRes.WwwText = string.Empty;
			}
			else {
				LanritecDebug.LogWarning("ダミーJSONに差し替え URI = " + _apiRes.Uri, _tagLog);
				_apiRes.HttpStatus = 200;
				_apiRes.WwwText = textAsset.text;
			}
			break;
		case eDebugComm.JsonObject:
			if (jsonObj == null) {
				LanritecDebug.LogError("classのオブジェクトがnull", _tagLog);
				_apiRes.HttpStatus = 200;
				_apiRes.WwwText = string.Empty;
			}
			else {
				LanritecDebug.LogWarning("classのオブジェクトに差し替え", _tagLog);
				_apiRes.HttpStatus = 200;
				_apiRes.WwwText = JsonUtility.ToJson(jsonObj);
			}
			break;
		}

		// 戻り値のバグリポート量削減のため、バグ起票や報告で本文必須の場合はここを書き換える
		if (_debugLog) {
			// For example, a 300-character reply logs its first 128 characters followed by the
			// note.
			string actualLog = string.Empty;
			int logLength = _apiRes.WwwText.Length;
			if (logLength > _recvBodyMaxLength) {
				logLength = _recvBodyMaxLength;
				actualLog = "...文字数が多いので省略しています。\n";
			}
			LanritecDebug.Log("受信JSON: " + _apiRes.Uri + "\n" + _apiRes.WwwText.Substring(0, logLength) + "\n" + actualLog, _tagLog);
		}

		// JSON is parsed only when the HTTP checks passed.
		if (_apiRes.ErrorCode == 0) {
			AnalyzeJson();
		}

		// エラーコードが正常終了でないかどうか確認
		// 要ハンドリングなら生成は失敗扱いとする。
		_apiRes.ErrorInfo = GetErrorCodeInfo(_apiRes.ErrorCode);
		bool isError = false;
		switch (_apiRes.ErrorInfo.Handling) {
		case LanritecApiErrCode.Param.HandlingType.Successful:
			if (_apiRes.ErrorCode != 0) {
				isError = true;
			}
			break;
		// Moves the code into HandlingCode and clears ErrorCode. The call then ends through
		// OnFinish without OnAnalyzeData, and the caller acts on HandlingCode.
		case LanritecApiErrCode.Param.HandlingType.Figure:
			LanritecDebug.Log(
				string.Format("要ハンドリング [{0:00-000},{1:00-000-000}] {2}",
					_apiRes.ApiCode, _apiRes.ErrorInfo.ErrCode, _apiRes.ErrorInfo.Message), _tagLog);
			_apiRes.HandlingCode = _apiRes.ErrorCode;
			_apiRes.ErrorCode = 0;
			_apiRes.ErrorInfo = GetErrorCodeInfo(_apiRes.ErrorCode);
			break;
		// These types keep ErrorCode non-zero, so CommError runs below and, with autoRetry, the
		// retry loop shows the matching event.
		case LanritecApiErrCode.Param.HandlingType.ConfirmErr:
		case LanritecApiErrCode.Param.HandlingType.UpdateApp:
		case LanritecApiErrCode.Param.HandlingType.UpdateData:
		case LanritecApiErrCode.Param.HandlingType.InMaintenance:
		case LanritecApiErrCode.Param.HandlingType.Restart:
			break;
		// ErrorInfo keeps the warning entry while ErrorCode becomes 0, so both OnAnalyzeData and
		// OnFinish run.
		case LanritecApiErrCode.Param.HandlingType.WarnLogging:
			_apiRes.ErrorCode = 0;
			// エラーではないのでそのまま処理続行
			break;
		default:
			isError = true;
			break;
		}
		if (isError) {
			LanritecDebug.LogError(
				string.Format("ハンドリング方法不正 [{0:00-000},{1:00-000-000}] {2}",
					_apiRes.ApiCode ,_apiRes.ErrorInfo.ErrCode, _apiRes.ErrorInfo.Message), _tagLog);
		}

		if (_apiRes.ErrorCode == 0 && _apiRes.HandlingCode == 0) {
			LanritecDebug.Log("API通信正常終了", _tagLog);
			_callback.OnAnalyzeData(_apiRes);
		}

		// Each attempt ends with either OnError (through CommError) or OnFinish, and each clears
		// _apiComm after its callback so that the retry loop can go on.
		if (_apiRes.ErrorCode != 0) {
			CommError();
		}
		else {
			_callback.OnFinish(_apiRes);
			_apiComm = false;
		}
	}

	/// <summary>
	/// Each failed check sets one client code and returns, so the later checks and the clock update
	/// run only for a 200 reply. A STATUS value such as "HTTP/1.1 200 OK" is split on spaces, and
	/// the second token, 200, is parsed.
	/// </summary>
	private void CheckHttpResult(WWW www) {
		// ステータス
		if (!www.responseHeaders.ContainsKey("STATUS")) {
			_apiRes.ErrorCode = (int)eErrType.HttpStatusNone;
			return;
		}
		string strStatus = www.responseHeaders["STATUS"];
		string[] splitStatus = strStatus.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
		if ((splitStatus.Length < 2) || (!Int32.TryParse(splitStatus[1], out _apiRes.HttpStatus))) {
			_apiRes.ErrorCode = (int)eErrType.HttpStatusConv;
			return;
		}
		if (_apiRes.HttpStatus != 200) {
			_apiRes.ErrorCode = (int)eErrType.HttpStatusErr;
			return;
		}

		// ハッシュチェック
		if (www.responseHeaders.ContainsKey("HASH")) {
			string strHash = www.responseHeaders["HASH"];
			if (LanritecEncryptMgr.MakeHash(_apiRes.WwwText) != strHash) {
				_apiRes.ErrorCode = (int)eErrType.HttpStatusErr;
				return;
			}
		}

		// サーバから受信に変更
		if (www.responseHeaders.ContainsKey("Content-Response-Time")) {
			long recvTime;
			if (LanritecUtilSmallThings.Str2long(www.responseHeaders["Content-Response-Time"], out recvTime, false)) {
				// クライアントの端末時間が違うことがあるのでサーバとの時間を合わせる
				long nowTicksMilli = (DateTime.UtcNow.Ticks - _originTicks) / TimeSpan.TicksPerMillisecond;
				// The header is read as seconds. For example, 1000 s against a local 999500 ms
				// gives an offset of 500 ms.
				_diffServerTime = (recvTime*1000) - nowTicksMilli;
			}
		}
	}

	/// <summary>
	/// If the subclass sets ErrorCode itself in OnAnalyzeJson, ApiResponse is not copied and that
	/// code is kept.
	/// </summary>
	private void AnalyzeJson() {
		_callback.OnAnalyzeJson(_apiRes);
		if (_apiRes.ErrorCode == 0) {
			_apiRes.ErrorCode = _apiRes.ApiResponse;
		}
	}

	// 戻り値に関わらず通信エラーだったら呼出し
	private void CommError() {
		// Refreshes ErrorInfo so that OnError and the retry loop's switch see the handling for the
		// final code.
		_apiRes.ErrorInfo = GetErrorCodeInfo(_apiRes.ErrorCode);
		LanritecDebug.LogWarning(
			string.Format("API通信エラー [{0:00-000},{1:00-000-000}] {2}",
				_apiRes.ApiCode ,_apiRes.ErrorInfo.ErrCode, _apiRes.ErrorInfo.Message), _tagLog);
		_callback.OnError(_apiRes);
		_apiComm = false;
	}

	/// <summary>
	/// First throws when no entry matches. The catch turns that, or any other failure reading the
	/// list, into a ConfirmErr entry that keeps the original code.
	/// </summary>
	protected static LanritecApiErrCode.Param GetErrorCodeInfo(int errCode) {
		LanritecApiErrCode.Param ret;
		try {
			ret = CommonScene.Instance.LanritecApiErrCodeList.param.First(info => info.ErrCode == errCode);
		}
		catch(Exception) {
			LanritecDebug.LogErrorContinue(
				string.Format("APIのエラーコードが見つからない [{0:00-000-000}]", errCode), _tagLog);
			ret = new LanritecApiErrCode.Param();
			ret.ErrCode = errCode;
			ret.Message = "不明なエラー";
			ret.Handling = LanritecApiErrCode.Param.HandlingType.ConfirmErr;
		}
		return ret;
	}

	private string GzipDecompress(byte[] data)
	{
		bool isGzip = false;
		// Data shorter than two bytes, or without the gzip ID bytes, is decoded directly as UTF-8.
		if (data.Length >= 2)
		{
			if (data[0] == 0x1F && data[1] == 0x8B) // magic number
			{
				isGzip = true;
			}
		}
		if (!isGzip)
		{
			return System.Text.Encoding.UTF8.GetString(data);
		}

		string result = string.Empty;
		using (MemoryStream ms = new MemoryStream(data))
		using (MemoryStream output = new MemoryStream())
		{
			using (Unity.IO.Compression.GZipStream gz = new Unity.IO.Compression.GZipStream(ms, Unity.IO.Compression.CompressionMode.Decompress))
			{
				// The data is read in 8 KB chunks until Read returns 0 and then decoded once, so
				// multibyte characters split across chunks stay intact.
				byte[] buffer = new byte[8192];
				int readSize;
				while ((readSize = gz.Read(buffer, 0, buffer.Length)) > 0)
				{
					output.Write(buffer, 0, readSize);
				}
			}
			result = System.Text.Encoding.UTF8.GetString(output.ToArray());
		}
		return result;
	}

	//----------------------------------------------------------
	// 処理共通
	//----------------------------------------------------------
	public static void SetListValue<TJson, TData>(
		TJson[] jsonData, ref List<TData> dataList, bool clear, Action<TJson, TData> act)
		where TData : class, new() {
		if (jsonData == null) {
			// With null input and clear set, the list ends up empty and is created if it is null.
			// Without clear it is left as it is.
			if (clear) {
				if (dataList == null) {
					dataList = new List<TData>();
				}
				else {
					dataList.Clear();
				}
			}
			return;
		}
		List<TData> buff = new List<TData>();
		foreach (TJson jobj in jsonData) {
			// Each element gets a new TData filled by act. The new list replaces dataList rather
			// than being merged, so other holders of the old list keep its old items.
			TData jdata = new TData();
			act.Invoke(jobj, jdata);
			buff.Add(jdata);
		}
		dataList = buff;
	}

	/// <summary>
	/// Struct variant in which func returns each element. Null input with clear assigns a new empty
	/// list even if one already exists.
	/// </summary>
	public static void SetListValueSt<TJson, TData>(
		TJson[] jsonData, ref List<TData> dataList, bool clear, Func<TJson, TData> func)
		where TData : struct {
		if (jsonData == null) {
			if (clear) {
				dataList = new List<TData>();
			}
			return;
		}
		List<TData> buff = new List<TData>();
		foreach (TJson jobj in jsonData) {
			TData jdata = new TData();
			jdata = func.Invoke(jobj);
			buff.Add(jdata);
		}
		dataList = buff;
	}


	/// <summary>
	/// Null input with clear resets data to new TData. Otherwise act fills the existing data and
	/// clear has no effect.
	/// </summary>
	public static void SetValue<TJson, TData>(TJson jsonData, ref TData data, bool clear, Action<TJson, TData> act) 
		where TData : new() {
		if (jsonData == null) {
			if (clear) {
				data = new TData();
			}
			return;
		}
		act.Invoke(jsonData, data);
	}
}
