using System;

/// <summary>
/// 通信先の設定（アプリ固有）
/// APIサーバのアドレスは設定から読む（固定のアドレスは持たない）:
///   1. ApiSvrAddr（起動処理やテストが設定する）
///   2. 環境変数 LANRITEC_API_SERVER（LanritecDefinition_ENV.API_SERVER）（例 "http://127.0.0.1:8080/"）
/// 接続先の種類は ServerCfg、または環境変数 LANRITEC_SERVER_CFG（Develop/Staging/Master）。
/// </summary>
public static class InterfaceNetwork
{
	public const string EnvApiServer = LanritecDefinition_ENV.API_SERVER;
	public const string EnvServerCfg = LanritecDefinition_ENV.SERVER_CFG;

	/// <summary>
	/// 接続先サーバの種類
	/// </summary>
	public enum eServerCfg
	{
		Develop	= 0,	// 開発
		Staging,		// 検証
		Master,			// 本番
	}

	private static string _apiSvrAddr;
	private static eServerCfg? _serverCfg;

	/// <summary>
	/// APIサーバのアドレス（末尾は'/'）。未設定なら環境変数から読む
	/// </summary>
	public static string ApiSvrAddr {
		get {
			if (string.IsNullOrEmpty(_apiSvrAddr)) {
				return Environment.GetEnvironmentVariable(EnvApiServer) ?? string.Empty;
			}
			return _apiSvrAddr;
		}
		set { _apiSvrAddr = value; }
	}

	/// <summary>
	/// 接続先サーバの種類。未設定なら環境変数から読み、無ければDevelop
	/// </summary>
	public static eServerCfg ServerCfg {
		get {
			if (_serverCfg.HasValue) {
				return _serverCfg.Value;
			}
			eServerCfg cfg;
			if (Enum.TryParse(Environment.GetEnvironmentVariable(EnvServerCfg) ?? string.Empty, true, out cfg)) {
				return cfg;
			}
			return eServerCfg.Develop;
		}
		set { _serverCfg = value; }
	}

	public static eServerCfg GetServerCfg()
	{
		return ServerCfg;
	}

	/// <summary>
	/// APIのURLの先頭（これにURIを付ける）
	/// </summary>
	public static string GetLanritecApiSvrAddr()
	{
		string addr = ApiSvrAddr;
		if (string.IsNullOrEmpty(addr)) {
			LanritecDebug.LogErrorContinue("APIサーバのアドレスが設定されていない (" + EnvApiServer + ")", "InterfaceNetwork");
			return string.Empty;
		}
		if (!addr.EndsWith("/")) {
			addr += "/";
		}
		return addr;
	}

	/// <summary>
	/// アプリの言語コード（ヘッダーlang）
	/// </summary>
	public static string GetAppLangCode()
	{
		switch (LocalizeText.SelectedLanguage) {
		case eLanguage.EN:	return "en";
		case eLanguage.JP:
		default:			return "ja";
		}
	}
}
