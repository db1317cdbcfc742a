/// <summary>
/// アニメーションクリップの繰り返し方
/// </summary>
public enum AEWrapMode
{
	Once = 0,		// 一回
	Loop,			// ループ
}
