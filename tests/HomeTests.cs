using static GameRun;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Home: a returning player's login and Home (login bonus, presents, profile, messages, the resume prompt).</summary>
public class HomeTests
{


	[Fact]
	public void ReturningPlayerTakesPresentsRenamesAndWritesAMessage()
	{
		using var g = new GameRun().LogIn();
		Assert.Equal("300", Label("@UIUserInfo/_diaLbl"));
		// the menu bar shows the monologue (the seed's latest line) after login; the locked Multi button's balloon goes after its 1.5 s
		Assert.Equal("Good morning", Label("Soliloquy Lines/WrapContent/Child0"));
		g.Do("press UIMenuBar.OnReleaseLock Multi", "wait 20");
		Assert.NotNull(Program.FindObject("_balloonPrefab(Clone)"));
		g.Do("wait 40");
		Assert.Null(Program.FindObject("_balloonPrefab(Clone)"));
		Assert.Equal("5,000", Label("@UIUserInfo/_coinLbl"));

		// one present (100 diamonds), then all the others (3000 coins, 50 diamonds)
		g.Do("press UIHomeManager.OnReleasePresent", "wait 60", "press UIPresentItem.OnReleaseReceive", "wait 60");
		Assert.Equal("400", Label("@UIUserInfo/_diaLbl"));
		g.Do("press UIPresentConfirmWindow.PushOK", "wait 30", "press UIPresentBoxWindow.OnPushAllReceive", "wait 60");
		Assert.Equal("8,000", Label("@UIUserInfo/_coinLbl"));
		Assert.Equal("450", Label("@UIUserInfo/_diaLbl"));
		// the history's Close goes back to the list (the box's prefab keeps its wiring), the list's closes the box
		g.Do("press UIPresentConfirmWindow.PushOK", "wait 30", "press UIPresentBoxWindow.OnPushHistory", "wait 30", "tap Close", "wait 30");
		Assert.NotNull(Program.FindObject("_presentBoxWindowPref(Clone)"));
		g.Do("press UIPresentBoxWindow.PushClose", "wait 30");

		// profile: the comment, a name the code refuses (the same name), then a new one
		g.Do("press UIHomeManager.OnReleaseProfile", "wait 60", "type _commentInput Back again", "press UIProfileWindow.ChangeComment _commentInput", "wait 60");
		Assert.Equal("Back again", Label("_profCommentLbl"));
		g.Do("press UIProfileWindow.OnPushChangeName", "wait 60", "type Contents/Input Hero", "press UINameChangeWindow.PushOK", "wait 30");
		Assert.NotNull(Program.FindObject("_profNameInputWdwPref(Clone)"));
		Assert.Equal("Hero", g.Server.State.FindByTid("seed-player").name);
		g.Do("type Contents/Input Heroine", "press UINameChangeWindow.PushOK", "wait 60");
		Assert.Equal(("Heroine", "150"), (Label("@UIHomeManager/_userNameLbl"), Label("@UIUserInfo/_diaLbl")));	// the name change's 300 diamonds
		g.Do("press UIProfileWindow.PushClose", "wait 30");

		// the world log: a message written shows in the log
		g.Do("press UIMenuBar.GetSoliloquyLog", "wait 60", "type _messageInput Hello from Home", "press UIMessageLogWindow.OnPushSend _messageInput", "wait 90");
		Assert.Contains("Comment: Hello from Home", g.Look());

		// the server kept it all for the next login
		var u = g.Server.State.FindByTid("seed-player");
		Assert.Equal(("Heroine", "Back again", 8000, 150, 0), (u.name, u.comment, u.Cur(4), u.Cur(2), u.presents.Count));
		Assert.Contains(g.Server.State.Soliloquy, m => m.user_id == u.id && m.comment == "Hello from Home");

		// a new login shows them
		g.Relaunch().LogIn();
		Assert.Equal(("Heroine", "150", "8,000"), (Label("@UIHomeManager/_userNameLbl"), Label("@UIUserInfo/_diaLbl"), Label("@UIUserInfo/_coinLbl")));
	}

	[Fact]
	public void DecliningToResumeABattleDeletesItAndGoesHome()
	{
		using var g = new GameRun();
		g.Server.State.FindByTid("seed-player").battle = new GameServerStandIn.BattleState { quest_id = 1001, deck_no = 1 };
		Assert.True(g.Reach(GameManager.eGameState.Title));
		g.Do("press Title.OnStart");
		Assert.True(g.Until(() => Program.FindObject("Btn_Cancel") != null));
		g.Do("tap Btn_Cancel");
		Assert.True(g.Reach(GameManager.eGameState.Home));
		Assert.Null(g.Server.State.FindByTid("seed-player").battle);
	}
}
