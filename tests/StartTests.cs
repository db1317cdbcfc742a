using Xunit;

// The start as the Player runs it: Title, `press Title.OnStart`, login, then Home for a returning player (its screen set
// up through the Spine characters walking there) or EntryName for a new one.
public class StartTests
{
	[Fact]
	public void AReturningPlayerReachesHomeWithTheSeedUsersNameAndLevel()
	{
		using var g = new GameRun("seed-player");
		Assert.True(g.Reach(GameManager.eGameState.Title));
		g.Open("press Title.OnStart", GameManager.eGameState.Home, 30);

		var user = g.Server.State.Users.Find(u => u.tid == "seed-player");
		string look = g.Look();
		Assert.Contains("_userNameLbl: " + user.name, look);
		Assert.Contains("_rankLbl: " + user.level.ToString("00"), look);
		// the seed's characters walk on Home, their Spine data read from their bundles
		var unit = UnityEngine.Object.FindObjectOfType<UIHomeSpineUnit>();
		Assert.NotNull(unit);
		string motion = unit.GetComponent<SpineManager>().ReturnNowAnimationName();
		Assert.True(motion == "01_wait" || motion == "04_move", motion);
	}

	[Fact]
	public void ANewPlayerReachesEntryName()
	{
		using var g = new GameRun("");
		Assert.True(g.Reach(GameManager.eGameState.Title));
		// a new player is shown the take-over dialog first (closed without taking over), then the terms (agreed)
		g.Do("wait 60", "tap ButtonCancel", "wait 30", "press Title.OnStart", "wait 60", "tap ButtonCancel");
		Assert.True(g.Reach(GameManager.eGameState.EntryName));
		Assert.Equal("", LanritecApi.Tid);
	}

	[Fact]
	public void AMistypedCommandIsAnsweredAndThePlayerGoesOn()
	{
		using var g = new GameRun("seed-player");
		g.Do("wait x", "type", "press LanritecSceneManager.LoadSubScene Home yes no");
		Assert.Equal(new[] { "wait N", "type NAME TEXT", "LanritecSceneManager.LoadSubScene cannot take Home yes no" },
			g.Output.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries));
		Assert.True(g.Reach(GameManager.eGameState.Title));
	}
}
