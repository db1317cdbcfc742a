using System.Linq;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Multiplayer rooms over the Photon stand-in (the room lives in this process). MultiMain opens from Home's menu bar;
/// the host sets the multi team, makes a room for a chosen quest and starts it; a host dissolves a room; a room that the server
/// does not know is refused.
/// </summary>
public class MultiTests
{
	/// <summary>A returning player at rank 8, where Multi opens (seed-user-3, Borin), on MultiMain's main content.</summary>
	static GameRun OpenMulti(System.Action<GameServerStandIn.UserData> setUp = null)
	{
		var g = new GameRun(tid: "seed-user-3");
		setUp?.Invoke(g.Server.State.FindByTid("seed-user-3"));
		PlayerPrefsMgr.SetBool(PlayerPrefsMgr.eKey.HomeFirstLogin, false);
		g.LogIn().Open("press UIMenuBar.MoveScene Multi", GameManager.eGameState.MultiMain, 30);
		return g;
	}

	/// <summary>The host's content, the quest list, a difficulty and its first quest: the room is made and shows the party.</summary>
	static string MakeRoom(GameRun g, string difficulty = "Normal")
	{
		g.Do("press UIMultiContent_Main.OnPushHostBtn", "wait 30", "press UIMultiContent_Host.OnPushQuest WatchwordInput", "wait 60",
			"press UIMulti_QuestSelect.OnPushDifficultBtn " + difficulty, "wait 15", "press UIMultiItem_Quest.OnPushItem", "wait 90");
		Assert.Contains("_userName: Borin", g.Look());           // the party: the host and the sub characters
		return DataOnline.Data.RoomID;
	}

	[Fact]
	public void TheHostSetsTheTeamMakesARoomForAChosenQuestAndStartsTheMultiBattle()
	{
		// Borin holds one character more (character 3): the empty second slot takes it, and the team is saved (online/set)
		using var g = OpenMulti(p => p.chars.Add(new GameServerStandIn.CharData { id = 22, m_char_id = 3, skill_1 = 1, skill_2 = 2 }));
		var u = g.Server.State.FindByTid("seed-user-3");
		u.stars[1003] = 3;                                          // quest 1004 (Hard) is open
		g.Do("press UIMultiContent_Main.OnPushCharaChange_Sub1", "wait 60");
		Program.FindObject("_charaGrid/3").GetComponent<CharaListItem>().OnPushItem();
		g.Do("wait 120");
		Assert.Equal(new[] { 21, 22, 0 }, u.multi_deck);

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
		Assert.True(g.Until(() => { if (bm.state == BattleManager.State.PlayerAttackSelectPhase) g.Do("press PlayerController.PushAttack"); return bm.state == BattleManager.State.GameEnd; }, 9000));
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
