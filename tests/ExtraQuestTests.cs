using Xunit;

// Event quests as the Player plays them: the menu bar's Event button opens ExtraQuest (the event list), its play button the
// difficulties, a difficulty the quest's info, whose challenge opens the quest window on its helpers and party.
public class ExtraQuestTests
{
	[Fact]
	public void AnEventQuestStartsItsBattleThroughExtraQuest()
	{
		using var g = new GameRun();
		PlayerPrefsMgr.SetBool(PlayerPrefsMgr.eKey.HomeFirstLogin, false);
		g.LogIn().Open("press UIMenuBar.MoveScene Event", GameManager.eGameState.ExtraQuest, 30).Do("press UIExQuestManager.ToDifficultSelectEx _playBtn", "wait 30",
			"press UIExQuest_Difficult.OnPushDiffBtn Difficult/Normal", "wait 30");
		Assert.Contains("_staminaValue: 10", g.Look());           // event 501's normal quest, 5001
		Assert.Null(Program.FindObject("Sweep/Normal"));          // not cleared yet: no sweep
		g.Do("press UIExQuest_Info.OnPushBtn", "wait 90", "press UIQuestItem_Helper.OnReleaseHelper", "wait 60",
			"press UIQuest_Party.OnReleaseStart");
		Assert.True(g.Reach(GameManager.eGameState.Battle));
		var u = g.Server.State.Users.Find(x => x.tid == "seed-player");
		Assert.Equal(5001, u.battle.quest_id);
		Assert.Equal((50, 1), (u.stamina, u.extra_plays[501]));   // the start took one of the event's plays
	}

	[Fact]
	public void ASweepTakesTheEventsLastPlayAndItsPlayButtonThenRefuses()
	{
		using var g = new GameRun();
		PlayerPrefsMgr.SetBool(PlayerPrefsMgr.eKey.HomeFirstLogin, false);
		var u = g.Server.State.Users.Find(x => x.tid == "seed-player");
		u.stars[5001] = 3;                                          // cleared with three stars: its sweep is offered
		u.extra_plays[501] = 2;                                     // one of the event's three plays left
		g.LogIn().Open("press UIMenuBar.MoveScene Event", GameManager.eGameState.ExtraQuest, 30).Do("press UIExQuestManager.ToDifficultSelectEx _playBtn", "wait 30", "press UIExQuest_Difficult.OnPushSweep Sweep/Normal", "wait 120");
		Assert.Equal((50, 3), (u.stamina, u.extra_plays[501]));
		// the next run of the app: the event shows no plays left, and its play button refuses with a balloon
		g.Relaunch().LogIn().Do("press UIMenuBar.MoveScene Event");
		Assert.True(g.Reach(GameManager.eGameState.ExtraQuest));
		g.Do("wait 30");
		Assert.Equal("0", GameRun.Label("_leftTimes"));
		g.Do("press UIExQuestManager.ToDifficultSelectEx _playBtn", "wait 5");
		Assert.NotNull(Program.FindObject("_balloonPrefab(Clone)"));
		Assert.Null(Program.FindObject("_difficultContent"));
	}
}
