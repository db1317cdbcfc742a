/*
 * Holds shop data: store items, shop entries, an age verification flag, and a list of item id and
 * type id pairs. Construction registers the instance as the static Data.
 */
using System.Collections.Generic;

/// <summary>
/// ショップデータ参照用
/// </summary>
public class DataStore
{
	public static DataStore	Data;

	public List<ApiDef.m_store_itemsData> StoreItems = new List<ApiDef.m_store_itemsData>();
	/// <summary>
	/// ペイロード(検品用と思われる)使わぬよ
	/// </summary>
	public string	Payload = string.Empty;
	public bool	age_verification = false;
	public List<ApiDef.shopData> ShopData = new List<ApiDef.shopData>();

	public List<MidopotiItem> MidoripotiItems = new List<MidopotiItem>();

	public DataStore()
	{
		Data = this;
	}

	public class MidopotiItem
	{
		public int ItemId;
		public int TypeId;
		public MidopotiItem(int itemid, int type)  //定数持ち
		{
			this.ItemId = itemid;
			this.TypeId = type;
		}
	}
}
