using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Missions (claim one, claim all, the challenge jump) and campaigns (list, take a reward).</summary>
public class MissionTests
{
	static GameRun ToMission(GameRun g)
	{
		g.LogIn().Open("press UIHomeManager.OnReleaseMission", GameManager.eGameState.Mission);
		return g;
	}
	static UIMissionItem Item(int id) { return Object.FindObjectsOfType<UIMissionItem>().FirstOrDefault(i => i.MissionID == id); }
	static int[] Listed() { return Object.FindObjectsOfType<UIMissionItem>().Select(i => i.MissionID).OrderBy(i => i).ToArray(); }
	/// <summary>The rewards in the player's present box on the server: item type, id and number.</summary>
	static (int, int, int)[] Box(GameRun g) { return g.Server.State.FindByTid("seed-player").presents.SelectMany(p => p.items).Select(i => (i.item_type_id, i.item_id, i.num)).ToArray(); }

	[Fact]
	public void ClaimingAClearedMissionPutsItsRewardInThePresentBox()
	{
		using var g = ToMission(new GameRun());
		Assert.Equal(new[] { 1, 2 }, Listed());
		Item(1).OnPushReceive();
		g.Do("wait 60");
		Assert.NotEmpty(Object.FindObjectsOfType<UIMissionReceiveWindow>());
		Assert.Equal(new[] { 2 }, Listed());
		Assert.Equal(new[] { 1 }, g.Server.State.FindByTid("seed-player").missions_taken);
		Assert.Contains((50, 2, 10), Box(g));
	}

	[Fact]
	public void ClaimingAllTakesEveryClearedMissionOfEveryTab()
	{
		using var g = ToMission(new GameRun());
		g.Do("press UIMissionManager.OnPushTab_Event", "wait 15");
		Assert.Equal(new[] { 6 }, Listed());
		g.Do("press UIMissionManager.AllReceiveReward", "wait 60", "press UIMissionReceiveWindow.PushOK", "wait 60");
		Assert.Empty(Listed());
		g.Do("press UIMissionManager.OnPushTab_Main", "wait 15");
		Assert.Equal(new[] { 4 }, Listed());
		Assert.Equal(new[] { 1, 3, 5, 6 }, g.Server.State.FindByTid("seed-player").missions_taken.OrderBy(i => i));
		Assert.Contains((1, 1, 3), Box(g));
		Assert.Contains((50, 2, 20), Box(g));
	}

	[Fact]
	public void ChallengingAMissionGoesToTheSceneItNames()
	{
		using var g = ToMission(new GameRun());
		Item(2).OnPushChallenge();
		Assert.True(g.Reach(GameManager.eGameState.Quest));
	}

	[Fact]
	public void CampaignListsTheSeedsCampaignAndTakesAReward()
	{
		using var g = new GameRun().LogIn();
		g.Open("press UIHomeManager.OnReleaseCampaign", GameManager.eGameState.Campaign);
		Assert.Equal(1, Object.FindObjectsOfType<UICampaign_RwOn>().Single().CampaignID);
		UICampaignItem[] rows() => Object.FindObjectsOfType<UICampaignItem>();
		Assert.Equal(new[] { 101, 50102 }, rows().Select(r => r.SortNum).OrderBy(n => n));
		rows().First(r => r.SortNum == 101).OnPushReceive();
		g.Do("wait 60");
		Assert.Equal(new[] { 50102, 100101 }, rows().Select(r => r.SortNum).OrderBy(n => n));
		Assert.Contains(101, g.Server.State.FindByTid("seed-player").missions_taken);
		Assert.Contains((50, 2, 30), Box(g));
	}
}
