using static GameRun;
using System;
using System.Linq;
using Xunit;

// Chara: the scene opens from Home and lists the player's characters; level up with items (and its refusal),
// a skill equipped, the team saved on leaving, through the game's own code.
public class CharaTests
{
	static GameRun OpenChara(Action<GameServerStandIn.UserData> seed = null)
	{
		var g = new GameRun();
		seed?.Invoke(g.Server.State.FindByTid("seed-player"));
		g.LogIn().Open("press UIMenuBar.MoveScene Charactor", GameManager.eGameState.Chara, 30);
		return g;
	}

	[Fact]
	public void CharaOpensFromHomeWithTheCharacterList()
	{
		using var g = OpenChara();
		string look = g.Look().Replace("\r", "");
		// the seed player's characters 1-3 with their levels under the awake cap (mAwake 1: 20), sorted by battle point
		Assert.Contains("_listGrid\n      1\n        _levelVal: 5\n        _levelLimit: /20", look);
		Assert.Contains("      3\n        _levelVal: 1", look);
	}

	[Fact]
	public void AllItemsUsedAfterTheConfirmLevelTheCharacterUp()
	{
		using var g = OpenChara();
		g.Do("press UICharaManager.ToPowupContent 3", "wait 30");
		Assert.Contains("Item1\n          _numLabel: 16\n        Item2\n          _numLabel: 2", g.Look().Replace("\r", ""));	// the page lists the seed's exp items
		g.Do("press UICharaContants_Level.OnPushAllUseBtn", "wait 60", "tap ButtonOK", "wait 60");
		// exp items 1 (16 x 50) and 2 (2 x 200): 1200 exp takes level 1 to 5 (mLevel kind 2: 800)
		string look = g.Look().Replace("\r", "");
		Assert.Contains("_lvLabel: 5\n", look);
		Assert.Contains("Item1\n          _numLabel: 0\n        Item2\n          _numLabel: 0", look);
		var u = g.Server.State.FindByTid("seed-player");
		Assert.Equal((5, 0), (u.Char(3).level, u.items.Where(i => i.item_type_id == 1).Sum(i => i.num)));
	}

	[Fact]
	public void LevelUpWithoutItemsIsRefusedByTheGame()
	{
		using var g = OpenChara(u => u.items.RemoveAll(i => i.item_type_id == 1));
		g.Do("press UICharaManager.ToPowupContent 3", "wait 30", "press UICharaContants_Level.OnPushAllUseBtn", "wait 5");
		// no confirm: the all-use button is dark and tells why in a balloon; nothing reaches the server
		Assert.NotNull(Program.FindObject("_balloonPrefab(Clone)"));
		g.Do("wait 60");
		Assert.Null(Program.FindObject("ButtonOK"));
		Assert.Equal(1, g.Server.State.FindByTid("seed-player").Char(3).level);
	}

	[Fact]
	public void ASkillBallIsEquippedInASubSlot()
	{
		using var g = OpenChara();
		// the skill tab opens at level 20: diamonds take character 1 from 5 to 20 (17250 exp, a diamond per 100 as the popup counts)
		g.Do("press UICharaManager.ToPowupContent 1", "wait 30", "press UICharaContants_Level.OnPushDaiaLvUpBtn", "wait 60");
		for (int i = 0; i < 14; i++) g.Do("press UIChara_DiaLvUpGuidePopup.OnPushDiaLvUpBtn");
		g.Do("press UIChara_DiaLvUpGuidePopup.OnPushLvUpBtn", "wait 60", "tap _tabObj_Skill", "wait 30", "tap Sub1", "wait 60", "tap 7", "wait 60");
		var u = g.Server.State.FindByTid("seed-player");
		Assert.Equal((20, 300 - 173, 7), (u.Char(1).level, u.Cur(2), u.Char(1).skill_3));
		Assert.Equal(7, DataUserInfo.Data.GetTCharaData(1).Skill[2]);
	}

	[Fact]
	public void TheTeamIsSavedOnLeavingAndSeenAfterANewLogin()
	{
		using var g = OpenChara();
		// the team screen (sub-scene Chara_Team) is not in the first commit: the team changes as it would, in the active deck
		var changed = DataUserInfo.Data.GetActiveDeck();
		changed.UserCharId[2] = 0;
		g.Do("press UIMenuBar.MoveScene Home");
		Assert.True(g.Reach(GameManager.eGameState.Home));
		Assert.Equal(new[] { 1, 2, 0, 0 }, g.Server.State.FindByTid("seed-player").deck.Find(d => d.main == 1).chars);
		// the back key at Home, once it takes a touch, goes to Title (UIHomeManager.Back); a new login reads the team from the server
		g.Do("wait 90");
		GameManager.FinishGameState(GameManager.eDicideNextGameState.ToTitle);
		Assert.True(g.Reach(GameManager.eGameState.Title));
		g.Do("press Title.OnStart");
		Assert.True(g.Reach(GameManager.eGameState.Home));
		Assert.NotSame(changed, DataUserInfo.Data.GetActiveDeck());
		Assert.Equal(new[] { 1, 2, 0, 0 }, DataUserInfo.Data.GetActiveDeck().UserCharId);
		Assert.Contains("_teamPowValue: 1,838", g.Look());	// characters 1 and 2 (977 + 861) without 3 (750)
	}

	[Fact]
	public void AwakeningFromTheListRaisesTheLevelCap()
	{
		using var g = OpenChara();
		// the list's awake button opens the awake page alone; its guide popup (materials, power after) awakens for 2 medals and 2 coins
		g.Do("press UIChara_ListItem.OnPushAwake", "wait 30");
		Assert.DoesNotContain("@UIChara_PowupUIs", g.Look());
		g.Do("press UICharaContants_Awake.OnPushAwakeBtn", "wait 60");
		// the medals the player owns and the awakening uses: one item, the character's rarity (1) of the awakening medals (type 2)
		Assert.Equal(("2", "2"), (Label("_NowSelectKakuseiItemNum"), Label("_UseSelectKakuseiItemNum")));
		g.Do("press UIChara_KakuseiGuidePopup.OnPushAwakeBtn", "wait 60");
		string look = g.Look();
		Assert.Contains("_awakeLabel: 2", look);
		Assert.Contains("_lvLimitLabel: /30", look);
		Assert.Contains("_powLabel: 1,019", look);
		var u = g.Server.State.FindByTid("seed-player");
		Assert.Equal((2, 0, 4998), (u.Char(1).m_awake_id, u.items.Find(i => i.id == 107).num, u.Cur(4)));	// the seed's 2 medals
	}

	[Fact]
	public void ACharacterIsUnlockedWithItsParts()
	{
		using var g = OpenChara();
		// character 4 is listed locked with the seed's 100 parts (3/304), what its button asks for: the button unlocks it (char/get)
		Program.FindObject("_listGrid/4").GetComponent<UIChara_ListItem>().OnPushPowup();
		g.Do("wait 120");
		var u = g.Server.State.FindByTid("seed-player");
		Assert.Equal((4, 0), (u.chars.Last().m_char_id, u.items.Find(i => i.id == 103).num));
		Assert.NotNull(DataUserInfo.Data.GetTCharaData(4));
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<UnitCard>());	// its card shows
	}

	[Fact]
	public void ASkillLevelledToItsTopMakesASkillBall()
	{
		using var g = OpenChara(u => { u.Char(1).level = 20; u.Char(1).exp = 18050; u.skills[0].level = 9; u.skills[0].exp = 800; });
		g.Do("press UICharaManager.ToPowupContent 1", "wait 30", "tap _tabObj_Skill", "wait 30", "press UIChara_SkillItem.OnPushBtn", "wait 60",
			"press UIChara_SpecalUpParts.OnPushBtn", "wait 15", "press UIChara_SkillUpPopup.OnPushBtn", "wait 120");
		// a skill item (100 exp) takes main skill 1 to its top, level 10, for 10 coins a point of exp (mSkillLevel 10's require_value)
		var u = g.Server.State.FindByTid("seed-player");
		Assert.Equal((10, 4, 4000), (u.skills[0].level, u.items.Find(i => i.item_id == 201).num, u.Cur(4)));
		// at its top the main skill's button makes a ball of it (skill/generate on slot 1): a new skill of its kind at level 1
		g.Do("press UIChara_SkillResult.PushOK", "wait 60", "press UIChara_SkillUpPopup.PushOK", "wait 60", "press UIChara_SkillItem.OnPushBtn", "wait 60", "tap ButtonOK", "wait 120");
		Assert.Equal((8, 1, 1, 1), (u.skills.Count, u.skills[7].m_skill_id, u.skills[7].type, u.skills[7].level));
		Assert.Contains("tamakaPref(Clone)", g.Look());	// the ball flew to the sub slot and shows its details
		// a touch closes the ball's box and the scene takes touches again: the ball is equipped in the sub slot
		g.Do("tap tamakaPref(Clone)", "wait 30", "tap Sub1", "wait 60", "tap " + u.skills[7].id, "wait 60");
		Assert.Equal(u.skills[7].id, u.Char(1).skill_3);
	}

	[Fact]
	public void ASkillBallTheServerRefusesStartsNoBall()
	{
		using var g = OpenChara(u => { u.Char(1).level = 20; u.Char(1).exp = 18050; u.skills[0].level = 10; });
		g.Do("press UICharaManager.ToPowupContent 1", "wait 30", "tap _tabObj_Skill", "wait 30");
		var u = g.Server.State.FindByTid("seed-player");
		u.Char(1).skill_1 = 0;	// slot 1 holds no skill on the server any more: skill/generate answers 6003005
		g.Do("press UIChara_SkillItem.OnPushBtn", "wait 60", "tap ButtonOK", "wait 120", "tap ButtonOK", "wait 60");
		Assert.Equal(7, u.skills.Count);
		Assert.DoesNotContain("tamakaPref(Clone)", g.Look());
		Assert.True(MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable());
	}
}
