/// <summary>
/// レイヤーの描画モード
/// </summary>
public enum AELayerBlendingType
{
	NORMAL = 0,		// 通常
	ADD,			// 加算
	MULTIPLY,		// 乗算
	OVERLAY,		// オーバーレイ
	SCREEN,			// スクリーン
}
