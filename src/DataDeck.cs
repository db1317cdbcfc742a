/// <summary>
/// デッキ関係の定義の入れ物。バトルが DeckCellIndex を別名で取り込む
/// </summary>
public static class DataDeck
{
	/// <summary>
	/// デッキ内の枠の位置
	/// </summary>
	public struct DeckCellIndex
	{
	}
}
