using Xunit;

// Story chapters as the Player plays them (StoryPart: UIStoryManager driving StoryBase): a quest's story opened from the
// quest window shows its speaker and text line by line, a touch gives the next line, and the chapter ends where its scene
// parameters say: on to the battle after an unread story (marked read on the server), or back to the quest map.
public class StoryTests
{
	/// <summary>A returning player on stage 1's quest window: quest 1001 is not cleared yet and its story 110 is unread.</summary>
	static GameRun OpenStageOne()
	{
		var g = new GameRun();
		PlayerPrefsMgr.SetBool(PlayerPrefsMgr.eKey.HomeFirstLogin, false);
		g.LogIn().Open("press UIMenuBar.MoveScene Quest", GameManager.eGameState.Quest).Do("press UIStageBtn.OnReleaseBtn", "wait 60",
			"press UIQuestItem_Quest.OnReleaseQuest", "wait 30");
		return g;
	}

	[Fact]
	public void AnUnreadStoryIsMarkedReadPlaysLineByLineAndGoesOnToTheBattle()
	{
		using var g = OpenStageOne();
		var u = g.Server.State.Users.Find(x => x.tid == "seed-player");
		g.Do("press UIQuest_Info.OnReleaseQuest", "wait 60", "press UIQuestItem_Helper.OnReleaseHelper", "wait 60", "press UIQuest_Party.OnReleaseStart");
		Assert.True(g.Reach(GameManager.eGameState.StoryPart));
		Assert.Contains(110, u.read_stories);                   // Api_07006_QuestRead: the unread story's API flag
		g.Do("wait 30");
		string line = g.Look();
		Assert.Contains("_textName: アリア", line);
		Assert.Contains("_textMessage: 村の外れに魔物が出たそうです。", line);
		g.Do("tap _colliderMask", "wait 15");
		Assert.Contains("_textMessage: 急ぎましょう！", g.Look());
		g.Do("tap _colliderMask", "wait 15", "tap _colliderMask");
		Assert.True(g.Reach(GameManager.eGameState.Battle));    // the Battle flag
		Assert.False(LanritecErrorEvent.Instance.WaitSelectErrorDialog);    // no error on the way
	}

	[Fact]
	public void AStoryOpenedFromTheQuestInfoIsSkippedBackToTheQuestMap()
	{
		using var g = OpenStageOne();
		g.Open("press UIQuest_Info.OnReleaseStory", GameManager.eGameState.StoryPart, 30).Do("tap _objSkip");
		Assert.True(g.Reach(GameManager.eGameState.Quest));
		g.Do("wait 60", "press UIMenuBar.MoveScene Home");      // the map takes touches again once its title animation ends
		Assert.True(g.Reach(GameManager.eGameState.Home));
	}
}
