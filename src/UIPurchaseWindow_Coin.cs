/*
 * Builds the coin shop's scrolling list from shop data group 2. Each row gets an icon number taken
 * from its product id. When a row is picked, a purchase confirmation window is opened next to this
 * window. SyvoraUIEvtMgr is exposed so that rows can check whether UI events are accepted.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// The window of purchase of ZeniShop.
/// </summary>
public class UIPurchaseWindow_Coin : SnkpPopWindow
{
	[SerializeField]
	private GameObject		_itemPref;
	[SerializeField]
	private GameObject		_scrollviewObj;
	[SerializeField]
	private GameObject		_gridObj;
	
	[SerializeField]
	private GameObject		_confirmWindowPref;
	
	ApiDef.shopData			_coinShop;

	public SyvoraUIEventMgr SyvoraUIEvtMgr { get { return _syvoraUIEventMgr; } }

	protected override void InitWindow()
	{
		//情報を用意する
		_coinShop = DataStore.Data.ShopData.Find( x => x.group == 2 );
		// Without group 2 the list is never built.
		if(_coinShop == null)
		{
			LanritecDebug.LogError("ショップ情報が無い" , "CoinWindow" );
			return;
		}
		
		UpdateScrollView();
	}
	
	public void UpdateScrollView()
	{
		foreach( Transform c in _gridObj.transform )
		{
			Destroy(c.gameObject);
		}
		
		// Destroy only takes effect at the end of the frame, so the old rows are detached now.
		// Otherwise Reposition would still lay them out next to the new rows.
		_gridObj.transform.DetachChildren();
		//動的に作る
		foreach( ApiDef.shop_itemData item in _coinShop.items)
		{
			GameObject newObj = NGUITools.AddChild(_gridObj , _itemPref);
			newObj.GetComponent<UIPurchaseItem_Coin>().Init( item, ProductID2IconID(item.id) , this);
		}
		
		_gridObj.GetComponent<UIGrid>().Reposition();	//マスを並び変える
		
		//-----スクロールビューの位置を調整-----
		_scrollviewObj.GetComponent<UIScrollView>().ResetPosition();
		_scrollviewObj.GetComponent<UIScrollView>().OnScrollBar();
	}
	
	private int ProductID2IconID(int productID)
	{
		// The lowest product id maps to icon 1. For example, ids 101 to 103 give a base of 100 and
		// icons 1 to 3.
		int baseNum = _coinShop.items.Min(i => i.id) - 1;
		return productID - baseNum; //BasenumはAppStoreで1とされているとして計算してる
	}
	
	protected override void SetDepth(int addDepth)
	{
		_scrollviewObj.GetComponent<UIPanel>().depth += addDepth;
	}
	
	public void PushItem(ApiDef.shop_itemData item)
	{
		// The confirmation is added under this window's parent, as a sibling, and is filled from
		// the picked item.
		GameObject purConfirmWindowObj 
		= NGUITools.AddChild(transform.parent.gameObject , _confirmWindowPref);

		purConfirmWindowObj.GetComponent<UIPurchaseConfirmWindow>().Init(item);
	}
}
