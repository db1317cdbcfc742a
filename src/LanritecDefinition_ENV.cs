/// <summary>
/// 実行環境の設定名（環境変数）
/// 起動処理やテストがこれらを設定して、接続先などを決める（InterfaceNetwork）
/// </summary>
public static class LanritecDefinition_ENV
{
	/// <summary>APIサーバのアドレス（例 "http://127.0.0.1:8080/"）</summary>
	public const string API_SERVER = "LANRITEC_API_SERVER";

	/// <summary>接続先サーバの種類（InterfaceNetwork.eServerCfgの名前: Develop/Staging/Master）</summary>
	public const string SERVER_CFG = "LANRITEC_SERVER_CFG";
}
