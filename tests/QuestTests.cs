using System.Linq;
using Xunit;

// Quests as the Player plays them: Home's menu bar opens the Quest map, a stage opens the quest window (quest list, quest
// info, helper, party), and the party's start begins the battle; a cleared quest is swept from the quest list.
public class QuestTests
{
	/// <summary>A returning player who cleared quest 1001 (stage 1, three stars) and read its story, on stage 1's quest list.</summary>
	static GameRun OpenStageOne(int stamina = 60)
	{
		var g = new GameRun();
		PlayerPrefsMgr.SetBool(PlayerPrefsMgr.eKey.HomeFirstLogin, false);
		var u = g.Server.State.Users.Find(x => x.tid == "seed-player");
		u.stars[1001] = 3;
		u.read_stories.Add(110);
		u.stamina = stamina;
		// the map's title animation ends (its clip event): its stage buttons are set and take a touch, stage 1 opens the quest window
		g.LogIn().Open("press UIMenuBar.MoveScene Quest", GameManager.eGameState.Quest).Do("press UIStageBtn.OnReleaseBtn", "wait 60");
		Assert.Contains("_staminaValue: 5", g.Look());
		return g;
	}

	[Fact]
	public void AQuestStartsItsBattleWithTheChosenHelperAndTheParty()
	{
		using var g = OpenStageOne();
		g.Do("press UIQuestItem_Quest.OnReleaseQuest", "wait 30", "press UIQuest_Info.OnReleaseQuest", "wait 60");
		Assert.Contains("_nameLabel: Aria", g.Look());          // the helpers of quest/helpers
		g.Do("press UIQuestItem_Helper.OnReleaseHelper", "wait 60");
		string party = g.Look();
		Assert.Contains("PartySelect", party);
		Assert.Contains("Leader", party);
		g.Do("press UIQuest_Party.OnReleaseStart");
		Assert.True(g.Reach(GameManager.eGameState.Battle));
		var u = g.Server.State.Users.Find(x => x.tid == "seed-player");
		Assert.Equal(1001, u.battle.quest_id);
		Assert.Equal(1, u.battle.deck_no);
		Assert.Equal(2, u.battle.help_user_id);                  // Aria, the helper chosen
		Assert.Equal(55, u.stamina);
	}

	[Fact]
	public void ASweepOfAClearedQuestGivesItsDropsAndSpendsStamina()
	{
		using var g = OpenStageOne();
		var u = g.Server.State.Users.Find(x => x.tid == "seed-player");
		int before = u.items.Find(i => i.item_type_id == 1 && i.item_id == 1)?.num ?? 0;
		g.Do("press UIQuestItem_Quest.OnReleaseSweepOne", "wait 120");
		Assert.Equal(55, u.stamina);
		Assert.Equal(before + 2, u.items.Find(i => i.item_type_id == 1 && i.item_id == 1).num);
		string popup = g.Look();
		Assert.Contains("_questSweepWindow(Clone)", popup);      // the sweep's rewards pop up
		Assert.Contains("Item: ×2", popup);                      // with the run's row of drops (EnemySweeper.SetUp)
	}

	[Fact]
	public void ASweepWithoutEnoughStaminaIsRefusedAndOffersStamina()
	{
		using var g = OpenStageOne(stamina: 3);
		g.Do("press UIQuestItem_Quest.OnReleaseSweepOne", "wait 60");
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<UIPurchaseWindow_Stamina>());
		var u = g.Server.State.Users.Find(x => x.tid == "seed-player");
		Assert.Equal(3, u.stamina);                               // no sweep was asked of the server
	}

	[Fact]
	public void ASweepOfTenWithStaminaForFewerRunsAsManyAsTheStaminaPays()
	{
		using var g = OpenStageOne(stamina: 20);
		var u = g.Server.State.Users.Find(x => x.tid == "seed-player");
		u.stamina_time -= 2 * GameServerStandIn.UserData.StaminaSeconds;	// two points came back since: the server sweeps from 22
		g.Do("press UIQuestItem_Quest.OnReleaseSweepTen", "wait 90");
		// battle/raid runs the four that 22 stamina pays (5 each): the popup counts them on its cut-short label (QuestText10), a row each
		Assert.Equal(4, Program.FindObject("_questSweepWindow(Clone)/_grid").GetComponentsInChildren<EnemySweeper>().Count(e => e.name == "_sweepPref(Clone)"));
		Assert.Equal(2, u.stamina);
		// the stamina window counts down to the next point and to full (58 points of 300 s), from the server's stamina_recovery_time
		g.Do("press UIQuestSweepPopup.OnPushClose", "wait 60", "press UIUserInfo.OnPurchaseStamina", "wait 60");
		Assert.NotEqual("00:00:00", GameRun.Label("_leftTime"));
		Assert.InRange(DataUserInfo.Data.User.StaminaFullRecovRemainTime, 58 * GameServerStandIn.UserData.StaminaSeconds - 60, 58 * GameServerStandIn.UserData.StaminaSeconds);
		// a pack bought with seven points come back (2 + 7 + 50 = 59) and the last one 3 s away: the open window shows it come back
		u.stamina_time = GameServerStandIn.GameState.Now - 8 * GameServerStandIn.UserData.StaminaSeconds + 3;
		string[] buy = { "press UIPurchaseItem_Stamina.OnClick", "wait 60", "press UIPurchaseConfirmWindow.PushOK", "wait 90", "press UIPurchaseConfirmWindow.PushClose", "wait 30" };
		g.Do(buy);
		Assert.Equal("59", GameRun.Label("_sutaminaWdwPrefab(Clone)/_staminaLbl"));
		System.Threading.Thread.Sleep((DataUserInfo.Data.User.StaminaFullRecovRemainTime + 1) * 1000);
		g.Do("wait 60");
		Assert.Equal(("60", "00:00:00"), (GameRun.Label("_sutaminaWdwPrefab(Clone)/_staminaLbl"), GameRun.Label("_leftAllTime")));
		// spent again (a sweep, 55), then a pack over the max: the window's countdown ends at 00:00:00 and shows 105
		g.Do("press UIPurchaseWindow_Stamina.OnPushClose", "wait 60", "press UIQuestItem_Quest.OnReleaseSweepOne", "wait 120", "press UIQuestSweepPopup.OnPushClose", "wait 60", "press UIUserInfo.OnPurchaseStamina", "wait 60");
		Assert.NotEqual("00:00:00", GameRun.Label("_leftAllTime"));
		g.Do(buy);
		Assert.Equal(("105", "00:00:00", "00:00:00"), (GameRun.Label("_sutaminaWdwPrefab(Clone)/_staminaLbl"), GameRun.Label("_leftTime"), GameRun.Label("_leftAllTime")));
	}

	[Fact]
	public void AStartAfterARefusedDeckChangeGoesWithTheKeptParty()
	{
		using var g = OpenStageOne();
		g.Do("press UIQuestItem_Quest.OnReleaseQuest", "wait 30", "press UIQuest_Info.OnReleaseQuest", "wait 60", "press UIQuestItem_Helper.OnReleaseHelper", "wait 60");
		// Member1 is taken off; the server no longer has character 3, so it refuses the new deck and the party is put back
		g.Do("press UIQuestItem_Party#3.OnPushItem", "wait 60", "press CharaListWindow.OnPushRemark", "wait 90");
		var u = g.Server.State.FindByTid("seed-player");
		var c3 = u.chars.Find(c => c.id == 3);
		u.chars.Remove(c3);
		g.Do("press UIQuest_Party.OnReleaseStart", "wait 60");
		Assert.Equal(GameManager.eGameState.Quest, g.State);
		u.chars.Add(c3);
		// the error closed, a new start goes with the party the server kept
		g.Do("press CommonDialog.PushClose", "wait 150", "press UIQuest_Party.OnReleaseStart");
		Assert.True(g.Reach(GameManager.eGameState.Battle));
		Assert.Equal(new[] { 1, 2, 3, 0 }, u.deck.Find(d => d.no == 1).chars);
	}
}
