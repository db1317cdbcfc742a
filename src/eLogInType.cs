/// <summary>
/// ミッション種別（ApiDefのmissionPotiの添字、0は全種別のまとめ）
/// </summary>
public enum eLogInType
{
	CampaignBoxGet	= 3,	// キャンペーンの報酬受け取り（ログボキャンペーン）
}
