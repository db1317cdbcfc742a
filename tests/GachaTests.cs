using static GameRun;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Gacha: a pull and its direction; too few diamonds lead to the diamond purchase, which the billing stand-in refuses.</summary>
public class GachaTests
{
	/// <summary>Logs in to Home, lets the login bonus calendar play out, then the menu bar's Gacha button.</summary>
	static GameRun ToGacha(GameRun g)
	{
		g.LogIn().Open("press UIMenuBar.MoveScene Gacha", GameManager.eGameState.Gacha);
		return g;
	}


	[Fact]
	public void APullPaysDiamondsAndTheDirectionShowsTheDrawnCharacter()
	{
		using var g = ToGacha(new GameRun());
		Assert.DoesNotContain(DataGacha.Data.GachaList, x => x.type == ApiDef.eGachaType.Tutorial);	// listed only at the tutorial's Gacha step
		g.Do("press UIGachaManager.OnPushGacha_1", "wait 60", "press CommonConfirmDialog.PushOK", "wait 300");
		// the stand-in drew from the rare gacha's pool: character 4, which the player now has; the direction shows its card
		var u = g.Server.State.FindByTid("seed-player");
		Assert.Equal((250, 4), (u.Cur(2), u.chars.Last().m_char_id));
		Assert.Equal("chara_card_00004", Object.FindObjectOfType<UnitCard>().GetComponentInChildren<UITexture>().mainTexture.name);
		Assert.Equal("250", Label("@UIUserInfo/_diaLbl"));
		g.Do("press UIGachaDirection.OnPushScreen", "wait 30");
		Assert.StartsWith("state Gacha  scenes CommonScene Gacha\n", g.Look().Replace("\r", ""));
		Assert.True(MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable());
		// the friend gacha's banner, then a pull: it pays friend points (currency 6), and the screen shows what the server kept
		g.Do("press UIGachaManager.UpdateTopContent 1", "wait 30", "press UIGachaManager.OnPushGacha_1", "wait 60", "press CommonConfirmDialog.PushOK", "wait 300");
		Assert.Equal(400, u.Cur(6));
		Assert.Equal("400", Label("_friendpointValue"));
	}

	[Fact]
	public void APullWithTooFewDiamondsLeadsToThePurchaseWhichFailsUnpaid()
	{
		using var g = new GameRun();
		var u = g.Server.State.FindByTid("seed-player");
		u.SetCur(2, 10);
		ToGacha(g);
		g.Do("press UIGachaManager.OnPushGacha_1", "wait 60", "press UIDiaShortageDialog.PushRight", "wait 120");
		// the store asks the player's age first (store/age_verification)
		g.Do("press CommonDialog.PushLeft", "wait 90");
		Assert.Equal(0, u.age_verification);
		g.Do("press UIPurchaseItem_Jem.OnClick", "wait 120");
		Assert.Equal("midashi_txt_error", Program.FindObject("_dialogPrefab(Clone)/PopWindow/Contents/Title").GetComponent<UISprite>().spriteName);
		Assert.Equal("10", Label("_freeJemValueLbl"));
		Assert.Equal("10", Label("@UIUserInfo/_diaLbl"));
		Assert.Equal((10, 0), (u.Cur(2), u.Cur(1)));
	}

	[Fact]
	public void ThePickupGachaIsMarkedAsPickup()
	{
		using var g = ToGacha(new GameRun());
		Assert.Equal(1, DataGacha.Data.GachaList.Single(x => x.id == 2).pickup);	// the seed's rare gacha has pickup 1
	}
}
