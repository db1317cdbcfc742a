using UnityEngine.Purchasing;

/// <summary>
/// アプリ内課金のアプリ固有部分
/// </summary>
public static class InterfaceIAP
{
	/// <summary>
	/// ストアで販売する商品（store/topで受け取ったストアアイテム）を課金の設定に登録する
	/// </summary>
	public static void AddProduct(ConfigurationBuilder builder)
	{
		if (DataStore.Data == null) {
			return;
		}
		foreach (ApiDef.m_store_itemsData item in DataStore.Data.StoreItems) {
			if (string.IsNullOrEmpty(item.product_code)) {
				continue;
			}
			builder.AddProduct(item.product_code, item.product_type);
		}
	}
}
