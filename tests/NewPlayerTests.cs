using System.Linq;
using UnityEngine;
using Xunit;

// A new player's first run: Title, the terms, EntryName (Api_02001_UserRegist), the prologue story, the first tutorial
// battle, the stories after it and Home, then the tutorial's steps after Home to its end, through the game's own code as
// the Player runs it.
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

	/// <summary>
	/// What the player touches when the tutorial battle waits for it: the attack button (its talk waiting for it, the
	/// player's turn, an attack's timing; a touch is also the screen's, which the talk over the first rush waits for), or nothing.
	/// </summary>
	static bool WaitsForTheAttackButton(BattleManager bm)
	{
		Unit u = bm.PlayersList.Count > 0 ? bm.PlayersList[0].GetComponent<Unit>() : null;
		return bm.state == BattleManager.State.MessageWait && StoryBase.IsRunStory && StoryBase.IsWaitTrigger
			|| bm.state == BattleManager.State.PlayerAttackSelectPhase
			|| u != null && (u.IsRushOK() && !u.isRushInputNowFlg && u.RushInputTime < 0.6f
				|| u.IsRushSpecialOK() && !u.isRushSpecialInputNowFlg && u.RushSpecialInputTime < 0.6f);
	}

	[Fact]
	public void ANewPlayerTypesANameGetsAnAccountAndPlaysTheTutorialToItsEnd()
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

		// the tutorial battle runs its steps to their end, the player touching the attack button whenever they wait for it
		BattleManager bm = null;
		bool error = false;
		Assert.True(g.Until(() => (bm = UnityEngine.Object.FindObjectOfType<BattleManager>()) != null));
		Assert.True(g.Until(() => {
			if (WaitsForTheAttackButton(bm)) g.Do("tap AttackButton", "press PlayerController.PushAttack", "wait 10");
			error |= Program.FindObject("ErrorDialog") != null;
			return g.State == GameManager.eGameState.Tut03_PostOp;
		}, 6000));
		Assert.Equal(BattleManager.eTutoState.Tutorial27_2, bm.tuto_state);
		Assert.False(error);	// no error dialog on the way (the transformed hero's icon, mChar 13, is in the master data)

		// then the post-battle story, the opening movie and story, and Home with the typed name; the server keeps the
		// progress each step told it (Home moves a finished opening story on to the gacha step)
		Assert.True(g.Reach(GameManager.eGameState.Home));
		Assert.Contains("_userNameLbl: Aoi", g.Do("wait 60").Look());
		Assert.Equal((int)Define.eTutorial.Gacha, user.tutorial);

		// the tutorial after Home: each step's guide, and the step the server moves on to at the step's action, which the
		// game reads back where its callers do. The gacha's guide waits for its button, on the tutorial gacha listed alone;
		// its pull draws a character and moves on to the level up
		g.Open("press UIMenuBar.MoveScene Gacha", GameManager.eGameState.Gacha);
		Assert.True(StoryBase.StoryId == 9811 && StoryBase.IsWaitTrigger);
		Assert.Equal(ApiDef.eGachaType.Tutorial, DataGacha.Data.GachaList.Single().type);
		g.Do("press UIGachaManager.OnPushGacha_1", "wait 60", "press CommonConfirmDialog.PushOK", "wait 300", "press UIGachaDirection.OnPushScreen", "wait 60");
		Assert.Equal(2, DataUserInfo.Data.CharList.Count);
		g.Open("press UIMenuBar.MoveScene Quest", GameManager.eGameState.Quest, 150);
		Assert.Equal(Define.eTutorial.LevelUp, DataUserInfo.Data.Tutorial.progress);
		// a level up with the guided item: on to the story quest
		g.Open("press UIMenuBar.MoveScene Charactor", GameManager.eGameState.Chara).Do("press UIChara_ListItem.OnPushPowup", "wait 60",
			"press UICharaContants_Level.OnPressBtn Item1", "wait 30", "press UICharaContants_Level.OnReleaseBtn", "wait 120");
		Assert.Equal(Define.eTutorial.StoryQuest2, DataUserInfo.Data.Tutorial.progress);
		// the story quest's story, then the third tutorial battle (quest 4), won with the attack button on the party's turns
		g.Open("press UIMenuBar.MoveScene Quest", GameManager.eGameState.Quest, 150).Do("press UIStageBtn.OnReleaseBtn", "wait 60",
			"press UIQuestItem_Quest.OnReleaseQuest", "wait 30", "press UIQuest_Info.OnReleaseQuest", "wait 60", "press UIQuestItem_Helper.OnReleaseHelper", "wait 60");
		g.Open("press UIQuest_Party.OnReleaseStart", GameManager.eGameState.StoryPart, 30).Do("tap _objSkip");
		Assert.True(g.Reach(GameManager.eGameState.Battle));
		Assert.Equal((BattlePrePost.eMode.Tutorial3, 4), (BattlePrePost.ModeDetail, user.battle.quest_id));
		bm = UnityEngine.Object.FindObjectOfType<BattleManager>();
		Assert.True(g.Until(() => { if (bm.state == BattleManager.State.PlayerAttackSelectPhase) g.Do("press PlayerController.PushAttack"); return bm.state == BattleManager.State.GameEnd; }, 6000));
		g.Do("wait 150", "press UIResultManager.NextSceneSlide", "wait 60", "press UIResultManager.NextSceneSlide", "wait 60", "press UIResultManager.NextSceneSlide");
		Assert.True(g.Reach(GameManager.eGameState.Quest));
		g.Do("wait 150");	// the map takes touches once its title animation ends
		Assert.Equal(Define.eTutorial.Evolution, DataUserInfo.Data.Tutorial.progress);
		// the evolution (with the battle's drop; its button's guide 9843, then 9844 on the menu bar's Quest button), then Home
		// with the tutorial over and its locked buttons open
		g.Open("press UIMenuBar.MoveScene Charactor", GameManager.eGameState.Chara).Do("press UIChara_ListItem.OnPushPowup", "wait 60", "tap _tabObj_PowUp", "wait 30");
		Assert.Equal(9843, StoryBase.StoryId);
		g.Do("press UICharaContants_PowUp.OnPushExec", "wait 60");
		Assert.Equal(1, user.chars[0].m_evolution_id);
		Assert.Equal((9844, "_objStoryStdUI"), (StoryBase.StoryId, Program.FindObject("Quest").transform.parent.name));
		// the quest map plays the end message (9990), which ends the tutorial on the client too
		Assert.True(DataUserInfo.Data.FinishTutorial);
		g.Open("press UIMenuBar.MoveScene Quest", GameManager.eGameState.Quest, 150);
		Assert.False(DataUserInfo.Data.FinishTutorial);
		g.Open("press UIMenuBar.MoveScene Home", GameManager.eGameState.Home);
		Assert.Equal((int)Define.eTutorial.Clear, user.tutorial);
		Assert.False(DataUserInfo.Data.IsTutorial);
		Assert.True(DataUserInfo.Data.UnlockFlag.mission && DataUserInfo.Data.UnlockFlag.friend);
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
