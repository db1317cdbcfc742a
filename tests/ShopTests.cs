using static GameRun;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The exchange shops (buy, refused buy, reset, crystallize) and the header's stamina purchase.</summary>
public class ShopTests
{

	/// <summary>From Home, the menu bar's Shop button.</summary>
	static GameRun ToShop(GameRun g)
	{
		g.Open("press UIMenuBar.MoveScene Shop", GameManager.eGameState.Shop);
		return g;
	}

	static string[] Prices() { return Program.FindObject("_shopItemGrid").GetComponentsInChildren<UIShopItem>().Select(i => i.transform.Find("_useValue").GetComponent<UILabel>().text).ToArray(); }
	static bool SoldOut(int index) { return Program.FindObject("_shopItemGrid").transform.GetChild(index).Find("_soldoutObj").gameObject.activeSelf; }

	[Fact]
	public void BuyingAnItemPaysCoinsAndTheServerKeepsIt()
	{
		using var g = ToShop(new GameRun().LogIn());
		Assert.Equal(new[] { "500", "1,000", "2,000" }, Prices());
		g.Do("press UIShopItem.OnPushItem", "wait 60", "press UIShopBuyDialog.onPushBuy", "wait 90");
		Assert.Equal("4,500", Label("@UIUserInfo/_coinLbl"));
		Assert.True(SoldOut(0));
		var u = g.Server.State.FindByTid("seed-player");
		Assert.Equal((4500, 21), (u.Cur(4), u.items.Find(i => i.item_type_id == 1 && i.item_id == 1).num));

		// after a new login, the Shop reads back what the server kept (MyPageTop, ShopTop)
		ToShop(g.Relaunch().LogIn());
		Assert.Equal("4,500", Label("@UIUserInfo/_coinLbl"));
		Assert.Equal(21, DataUserInfo.Data.GetItemData(1, 1).Num);
		Assert.True(SoldOut(0));

		// the second good, chosen by its place in look's order
		Assert.Equal("1,000", Label("_useValue#2"));
		g.Do("press UIShopItem#2.OnPushItem", "wait 60");
		// the good (2/201) wears its rarity's frame (mItem's m_rare_id 1), in the list and in the buy dialog
		Assert.Equal("frame_1", Program.FindObject("_shopItemGrid").transform.GetChild(1).Find("_iconFrame").GetComponent<UISprite>().spriteName);
		Assert.Equal("frame_1", Object.FindObjectOfType<UIShopBuyDialog>().transform.Find("_iconFrame").GetComponent<UISprite>().spriteName);
		g.Do("press UIShopBuyDialog.onPushBuy", "wait 90");
		Assert.Equal("3,500", Label("@UIUserInfo/_coinLbl"));
		Assert.True(SoldOut(1));
	}

	[Fact]
	public void BuyingWithTooFewCoinsOpensTheShortageDialogAndBuysNothing()
	{
		using var g = new GameRun();
		var u = g.Server.State.FindByTid("seed-player");
		u.SetCur(4, 100);
		ToShop(g.LogIn());
		g.Do("press UIShopItem.OnPushItem", "wait 60", "press UIShopBuyDialog.onPushBuy", "wait 60");
		Assert.NotEmpty(Object.FindObjectsOfType<UIShopShortageDialog>());
		Assert.Equal("100", Label("@UIUserInfo/_coinLbl"));
		Assert.Equal((100, 0), (u.Cur(4), u.bought.Count));
	}

	[Fact]
	public void ResettingTheLineupPaysDiamondsAndShowsTheNextLineup()
	{
		using var g = ToShop(new GameRun().LogIn());
		g.Do("press UIShopManager.OnPushUpdate", "wait 60", "press CommonConfirmDialog.PushOK", "wait 90");
		Assert.Equal(new[] { "1,000", "2,000", "30" }, Prices());
		Assert.Equal("290", Label("@UIUserInfo/_diaLbl"));
		var u = g.Server.State.FindByTid("seed-player");
		Assert.Equal((290, 1), (u.Cur(2), u.shop_lineup[1]));
	}

	[Fact]
	public void CrystallizingMedalsGivesCrystalCoins()
	{
		using var g = new GameRun();
		var u = g.Server.State.FindByTid("seed-player");
		u.Char(1).m_awake_id = 6;   // the crystal shop opens with a fully awakened character, whose medals crystallize
		u.items.Add(new GameServerStandIn.ItemData { id = 900, item_type_id = 100, item_id = 1, num = 3 });
		ToShop(g.LogIn());
		Program.FindObject("_tabGrid/8").GetComponent<UIShopTab>().OnPushTab();
		g.Do("wait 30", "press UIShopManager.OnPushCrystallize", "wait 60");
		Assert.Equal("0/3", Label("_itemPref(Clone)/_numLabel"));
		g.Do("press UIShopCrystallizeChangeItem.OnPushBtn", "press UIShopCrystallizeChangeItem.OnPushBtn", "wait 10");
		Assert.Equal("2/3", Label("_itemPref(Clone)/_numLabel"));
		g.Do("press UIShopCrystallizeChangeDialog.OnPushBtn", "wait 90");
		Assert.Equal("0/1", Label("_itemPref(Clone)/_numLabel"));
		Assert.Equal("20", Label("_currencyValue"));
		Assert.Equal((20, 1), (u.Cur(7), u.items.Find(i => i.id == 900).num));
	}

	[Fact]
	public void StaminaAndCoinsBoughtFromTheHeaderShowInIt()
	{
		using var g = new GameRun().LogIn();
		g.Do("press UIUserInfo.OnPurchaseStamina", "wait 60", "press UIPurchaseItem_Stamina.OnClick", "wait 60", "press UIPurchaseConfirmWindow.PushOK", "wait 90");
		Assert.Equal("110", Label("@UIUserInfo/_staminaLbl"));
		Assert.Equal("270", Label("@UIUserInfo/_diaLbl"));
		g.Do("press UIPurchaseConfirmWindow.PushClose", "press UIPurchaseWindow_Stamina.OnPushClose", "wait 60");
		g.Do("press UIUserInfo.OnPurchaseCoin", "wait 60", "press UIPurchaseItem_Coin.OnClick", "wait 60", "press UIPurchaseConfirmWindow.PushOK", "wait 90");
		Assert.Equal("15,000", Label("@UIUserInfo/_coinLbl"));
		var u = g.Server.State.FindByTid("seed-player");
		Assert.Equal((110, 220, 15000), (u.stamina, u.Cur(2), u.Cur(4)));
	}

	[Fact]
	public void ResettingWithTooFewCoinsOpensTheShortageDialogAndFreesTheScreen()
	{
		using var g = new GameRun();
		var u = g.Server.State.FindByTid("seed-player");
		g.Server.State.Seed["shops"][0]["reset_cost"]["item_type_id"] = 52;	// the lineup's reset paid in coins (currency 4)
		g.Server.State.Seed["shops"][0]["reset_cost"]["item_id"] = 4;
		u.SetCur(4, 5);
		ToShop(g.LogIn());
		g.Do("press UIShopManager.OnPushUpdate", "wait 60", "press CommonConfirmDialog.PushOK", "wait 60");
		Assert.NotEmpty(Object.FindObjectsOfType<UIShopShortageDialog>());
		Assert.Equal(Loading.eMode.Off, Loading.GetLoadingMode);
		Assert.Equal((5, false), (u.Cur(4), u.shop_lineup.ContainsKey(1)));
	}
}
