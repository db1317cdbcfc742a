using System.Linq;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Issue 23: multiplayer rooms over the Photon stand-in (the room lives in this process). MultiMain opens from Home's menu bar;
/// the host sets the multi team, makes a room for a chosen quest and starts it; a host dissolves a room; a room that the server
/// does not know is refused.
/// </summary>
public class MultiTests
{
	/// <summary>A returning player on MultiMain's main content.</summary>
	static GameRun OpenMulti()
	{
		var g = new GameRun();
		PlayerPrefsMgr.SetBool(PlayerPrefsMgr.eKey.HomeFirstLogin, false);
		g.LogIn().Open("press UIMenuBar.MoveScene Multi", GameManager.eGameState.MultiMain, 30);
		return g;
	}

	/// <summary>The host's content, the quest list, a difficulty and its first quest: the room is made and shows the party.</summary>
	static string MakeRoom(GameRun g, string difficulty = "Normal")
	{
		g.Do("press UIMultiContent_Main.OnPushHostBtn", "wait 30", "press UIMultiContent_Host.OnPushQuest WatchwordInput", "wait 60",
			"press UIMulti_QuestSelect.OnPushDifficultBtn " + difficulty, "wait 15", "press UIMultiItem_Quest.OnPushItem", "wait 90");
		Assert.Contains("_userName: Hero", g.Look());            // the party: the host and the two sub characters
		return DataOnline.Data.RoomID;
	}

	[Fact]
	public void TheHostSetsTheTeamMakesARoomForAChosenQuestAndStartsTheMultiBattle()
	{
		using var g = OpenMulti();
		var u = g.Server.State.FindByTid("seed-player");
		u.stars[1003] = 3;                                          // quest 1004 (Hard) is open
		// the second slot takes the third character: the two swap, and the team is saved (online/set)
		g.Do("press UIMultiContent_Main.OnPushCharaChange_Sub1", "wait 60");
		Program.FindObject("_charaGrid/3").GetComponent<CharaListItem>().OnPushItem();
		g.Do("wait 120");
		Assert.Equal(new[] { 1, 3, 2 }, u.multi_deck);

		string roomId = MakeRoom(g, "Hard");
		Assert.True(g.Server.State.Rooms[roomId].made);             // online/make, then online/make_end
		Assert.Equal(1004, g.Server.State.Rooms[roomId].quest_id);
		// the room list that guests read holds the room, with its quest
		RoomInfo listed = Object.FindObjectOfType<UIMultiManager>().Ph_ReloadRoomListWithID().Single();
		Assert.Equal((roomId, 1004), (listed.name, (int)listed.customProperties["StageId"]));

		// the host's start: the QuestStart RPC takes the room to the multi battle
		g.Do("press UIMulti_PartyWait.OnReleaseMultiStart", "wait 60", "press CommonDialog.PushRightt");
		Assert.True(g.Reach(GameManager.eGameState.Battle));
		Assert.Equal(BattlePrePost.eMode.Multi, BattlePrePost.ModeDetail);
		Assert.Equal((1004, roomId), (u.battle.quest_id, u.battle.room_id));

		// the attack button on each of the party's turns, through both waves to the result
		BattleManager bm = Object.FindObjectOfType<BattleManager>();
		Assert.True(g.Until(() => { if (bm.state == BattleManager.State.PlayerAttackSelectPhase) g.Do("press PlayerController.PushAttack"); return bm.state == BattleManager.State.GameEnd; }, 6000));
		g.Do("wait 150");
		Assert.Contains("_expLabel: EXP+", g.Look());
		Assert.Null(u.battle);                                      // battle/end closed it
	}

	[Fact]
	public void TheHostDissolvesTheRoom()
	{
		using var g = OpenMulti();
		string roomId = MakeRoom(g);
		g.Do("press UIMultiManager.Ph_BreakRoom", "wait 60", "press CommonDialog.PushRightt", "wait 90");
		Assert.False(g.Server.State.Rooms.ContainsKey(roomId));
		Assert.Empty(PhotonNetwork.GetRoomList());
		Assert.Null(Object.FindObjectOfType<UIMultiWindow>());
	}

	[Fact]
	public void JoiningARoomTheServerDoesNotKnowGetsTheError()
	{
		using var g = OpenMulti();
		// another device's room, listed by Photon, that the game server never made
		var props = new Hashtable { ["RoomId"] = "9999", ["WatchId"] = "", ["StageId"] = 1001, ["HostName"] = "Rival", ["HostLevel"] = 3, ["HostCharaID"] = 2 };
		PhotonNetwork.AddRemoteRoom("9999", new RoomOptions { maxPlayers = 4, customRoomProperties = props }, "Rival");

		g.Do("press UIMultiContent_Main.OnPushGuestBtn", "wait 150");
		Assert.Contains("_leaderName: Rival", g.Look());
		g.Do("press UIMultiItem_Room.OnPushItem", "wait 120");
		Assert.Contains("通信エラー", g.Look());
		Assert.False(PhotonNetwork.inRoom);
	}
}
