/// <summary>
/// クライアント側で判定するAPIエラーコード（LanritecApi.eErrTypeと同じ値）
/// </summary>
public static class ApiErr
{
	public const int _98003001 = 98003001;		// JSON解析失敗
	public const int _98004001 = 98004001;		// error_codeが無い
	public const int _98004002 = 98004002;		// error_codeが数値でない
	public const int _98005001 = 98005001;		// レスポンスデータ異常
}
