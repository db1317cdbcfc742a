using static GameRun;
using Xunit;

/// <summary>The Menu from Home and the account transfer (Api_03001 issues a password, Api_03002 takes over).</summary>
public class MenuTests
{

	/// <summary>A device with no account: Title's transfer prompt, then its transfer window.</summary>
	static GameRun ToTransferWindow(GameRun g)
	{
		Assert.True(g.Reach(GameManager.eGameState.Title));
		g.Do("wait 60", "tap ButtonOK", "wait 90");
		return g;
	}

	[Fact]
	public void APasswordIssuedInTheMenuTakesTheAccountOverOnAnotherDevice()
	{
		string id, pass;
		using (var g = new GameRun())
		{
			g.LogIn().Open("press UIHomeManager.OnReleaseMenu", GameManager.eGameState.Menu, 15).Do("press UIMenuContent_Menu.OnPushTakeOver", "wait 15", "press UIMenuContent_TakeOver.OnPushTo", "wait 15",
				"type _pass_input1 secret123", "type _pass_input2 secret123", "press UIMenuContent_IssuePass.OnPushPass", "wait 30");
			Assert.Equal("secret123", Label("_pass_ok_label"));
			id = Label("_user_code");
			pass = g.Server.State.FindByTid("seed-player").pass_word;
		}
		Assert.Equal("secret123", pass);

		// another device, clean PlayerPrefs; its server holds what the first one kept
		using var other = new GameRun("");
		other.Server.State.FindByTid("seed-player").pass_word = pass;
		ToTransferWindow(other).Do("type _codeInput " + id, "type _passInput " + pass, "press UITakeoverWindow.OnPushTakeover", "wait 60", "tap ButtonOK", "wait 60");
		Assert.Equal("seed-player", PlayerPrefsMgr.GetString(PlayerPrefsMgr.eKey.ApiTid));
		Assert.True(other.Reach(GameManager.eGameState.Title));
		other.Do("wait 30", "press Title.OnStart");
		Assert.True(other.Reach(GameManager.eGameState.Home));
		Assert.Equal("Hero", Label("@UIHomeManager/_userNameLbl"));
	}

	[Fact]
	public void AnExceptionInAHandlerIsLoggedAndTheGameGoesOn()
	{
		using var g = new GameRun();
		g.LogIn().Do("press UIHomeManager.OnReleaseMenu");
		Assert.True(g.Reach(GameManager.eGameState.Menu));
		// the help window lists no button (its texts are blank): a press of button 1 throws in the handler
		g.Do("wait 15", "press UIMenuContent_Menu.OnPushHelp", "wait 60", "press UIMenuWindow.OnPushBtn 1", "wait 15", "press UIMenuWindow.PushOK", "wait 60");
		Assert.Null(UnityEngine.Object.FindObjectOfType<UIMenuWindow>());
		// the next button works: the inquiry link opens the phone's browser
		g.Do("press UIMenuContent_Menu.OnPushQA");
		Assert.Contains("browser https://www.support.example/inquiry/", g.Look());
		// the hero dictionary opens on the first hero held
		g.Do("wait 15", "press UIMenuContent_Menu.OnPushHeloDex", "wait 60");
		Assert.Equal("chara_card_00001", Program.FindObject("_card/_image").GetComponent<UITexture>().mainTexture.name);
	}

	[Fact]
	public void ATooShortPasswordKeepsTheTransferButtonOffAGoodOneSends()
	{
		using var g = ToTransferWindow(new GameRun(""));
		// the inputs' onChange runs the window's check (8 to 12 characters): the button stays off, nothing is sent
		g.Do("type _codeInput 1", "type _passInput short", "tap _btn", "wait 60");
		Assert.False(Program.FindObject("_btn").GetComponent<UIButton>().isEnabled);
		Assert.Null(Program.FindObject("_dialogPrefab(Clone)"));
		g.Do("type _passInput secret123", "tap _btn", "wait 60");
		Assert.NotNull(Program.FindObject("_dialogPrefab(Clone)"));
	}

	[Fact]
	public void AWrongPasswordGetsTheTransferErrorDialogAndStaysOnTitle()
	{
		using var g = ToTransferWindow(new GameRun(""));
		g.Server.State.FindByTid("seed-player").pass_word = "secret123";
		g.Do("type _codeInput 1", "type _passInput wrongpass", "press UITakeoverWindow.OnPushTakeover", "wait 60");

		// the window's own dialog (the server's 3002002 is one the caller handles), not the communication error's
		Assert.Equal("midashi_detahikitsugi", Program.FindObject("_dialogPrefab(Clone)/PopWindow/Contents/Title").GetComponent<UISprite>().spriteName);
		g.Do("tap ButtonOK", "wait 60");
		Assert.Equal(GameManager.eGameState.Title, g.State);
		Assert.NotNull(Program.FindObject("_takeoverPrefab"));
		Assert.Equal("", LanritecApi.Tid);
		Assert.Equal("", g.Server.State.FindByTid("seed-player").sid);
	}
}
