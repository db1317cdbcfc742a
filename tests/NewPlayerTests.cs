using System.Linq;
using UnityEngine;
using Xunit;

// A new player's first run: Title, the terms, EntryName (Api_02001_UserRegist), the prologue story and the first
// tutorial battle, through the game's own code as the Player runs it.
public class NewPlayerTests
{
	/// <summary>A new player (no tid) from Title to EntryName: the transfer prompt closed, start, the terms agreed.</summary>
	static GameRun ToEntryName()
	{
		var g = new GameRun("");
		Assert.True(g.Reach(GameManager.eGameState.Title));
		g.Do("wait 60", "tap ButtonCancel", "wait 30", "press Title.OnStart", "wait 60", "tap ButtonCancel");
		Assert.True(g.Reach(GameManager.eGameState.EntryName));
		g.Do("wait 60");
		return g;
	}

	[Fact]
	public void ANewPlayerTypesANameGetsAnAccountAndTheTutorialStartsWithTheFirstBattle()
	{
		using var g = ToEntryName();
		// a touch is taken, then the screen waits ten frames before the next (SyvoraUIEventMgr)
		g.Do("press EntryName.OnPushRandom", "type _inputForm Aoi", "wait 15", "press EntryName.OnPushOK");

		bool prologue = false;
		Assert.True(g.Until(() => (prologue |= g.State == GameManager.eGameState.Tut01_PreOp) && g.State == GameManager.eGameState.Battle, 900));
		Assert.Equal(BattlePrePost.eMode.Tutorial1, BattlePrePost.ModeDetail);

		// the server made the account under the typed name; the game keeps its new tid (and saves it)
		Assert.False(string.IsNullOrEmpty(LanritecApi.Tid));
		Assert.Equal(LanritecApi.Tid, PlayerPrefsMgr.GetString(PlayerPrefsMgr.eKey.ApiTid));
		var user = g.Server.State.Users.Single(u => u.tid == LanritecApi.Tid);
		Assert.Equal("Aoi", user.name);
		// the first battle's own step: its progress is told to the server before the battle loads
		Assert.True(g.Until(() => user.tutorial == (int)Define.eTutorial.Battle1st, 300));
	}

	[Fact]
	public void AnEmptyNameIsRefusedOnTheScreenAndNoAccountIsMade()
	{
		using var g = ToEntryName();
		int users = g.Server.State.Users.Count;
		g.Do("type _inputForm", "press EntryName.OnPushOK", "wait 10");

		// the game's refusal: a balloon over the input field, the screen stays, no account asked for
		Assert.Equal(GameManager.eGameState.EntryName, g.State);
		GameObject input = Program.FindObject("_inputForm");
		Assert.NotNull(input.GetComponentInChildren<CommonBalloonPopup>());
		Assert.Equal(users, g.Server.State.Users.Count);
		Assert.Equal("", LanritecApi.Tid);
	}
}
