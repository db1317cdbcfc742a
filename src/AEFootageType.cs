/// <summary>
/// フッテージの種類
/// </summary>
public enum AEFootageType
{
	FileSource = 0,		// 画像ファイル
	Solid,				// 平面
	Composition,		// コンポジション
}
