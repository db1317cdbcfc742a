using System;
using Xunit;

// Chara (issue 16): the scene opens from Home and lists the player's characters through the game's own code.
public class CharaTests
{
	[Fact]
	public void CharaOpensFromHomeWithTheCharacterList()
	{
		using var g = new GameRun();
		Assert.True(g.Reach(GameManager.eGameState.Title));
		g.Do("press Title.OnStart");
		Assert.True(g.Reach(GameManager.eGameState.Home));
		GameManager.FinishGameState(GameManager.eDicideNextGameState.ToChar);
		Assert.True(g.Reach(GameManager.eGameState.Chara));
		g.Do("wait 30");
		string look = g.Look();
		// the seed player's characters 1-3 with their levels under the awake cap (mAwake 1: 20), sorted by battle point
		Assert.Contains("_listGrid\n      1\n        _levelVal: 5\n        _levelLimit: /20", look.Replace("\r", ""));
		Assert.Contains("      3\n        _levelVal: 1", look.Replace("\r", ""));
	}
}
