namespace Def
{
	/// <summary>
	/// アイテム種別(item_type_id)のうちマルチクエストの報酬になるもの
	/// 値はUIMulti_PartyWait・RewardsBalloonPopupで同じ判定に使っている数値（同じ並び）
	/// </summary>
	public enum ITEM_CATEGORY
	{
		SUPPORTPIECE		= 50,
		SKILL				= 51,
		REMEMBERANCE		= 52,
		SUPPORTCHARA		= 53,
		ACCESSSORY			= 54,
		MEMORIA_PIECE		= 102,
		FRIENDSHIP_POINT	= 103,
	}
}
