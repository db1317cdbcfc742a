using System.Linq;
using GameServerStandIn;
using Xunit;

// Friends (UIFriendManager, UIFriendItem, UIProfileWindow): from Home to the Friend scene, its tabs (friends, received and
// sent requests, search, blocks) and what the server keeps. The seed player has the friend Aria, a request from Borin;
// Cela and Dorn are strangers.
public class FriendTests
{
	static GameRun ToFriend()
	{
		var g = new GameRun();
		g.LogIn().Open("press UIHomeManager.OnReleaseFriend", GameManager.eGameState.Friend, 30);
		return g;
	}

	/// <summary>The names the list shows.</summary>
	static string[] Listed(GameRun g) =>
		g.Look().Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("_nameLbl: ")).Select(l => l.Substring(10)).OrderBy(n => n).ToArray();

	static UserData User(GameRun g, int id) => g.Server.State.FindById(id);

	/// <summary>Confirms the dialog that a button opened (it takes a second to pop up, and its answer to pop down).</summary>
	static void Confirm(GameRun g, string press) => g.Do(press, "wait 60", "tap ButtonOK", "wait 120");

	[Fact]
	public void SearchByNameAndIdRefusesAnEmptyFieldAndARequestGoesToTheSentList()
	{
		using var g = ToFriend();
		Assert.Equal(new[] { "Aria" }, Listed(g));
		g.Do("tap Tab_Search", "wait 30");
		Assert.Equal(new[] { "Borin", "Cela", "Dorn" }, Listed(g));   // recommended
		g.Do("press UIFriendManager.OnPushIDSearch IDInput", "press UIFriendManager.OnPushNameSearch NameInput", "wait 30");
		Assert.Equal(new[] { "Borin", "Cela", "Dorn" }, Listed(g));   // empty fields: no search
		g.Do("type NameInput Cela", "press UIFriendManager.OnPushNameSearch NameInput", "wait 30");
		Assert.Equal(new[] { "Cela" }, Listed(g));
		g.Do("type IDInput 100000005", "press UIFriendManager.OnPushIDSearch IDInput", "wait 30");
		Assert.Equal(new[] { "Dorn" }, Listed(g));
		Confirm(g, "press UIFriendItem.OnPushCenterBtn");
		Assert.Equal(new[] { 5 }, User(g, 1).my_requests);
		Assert.Contains(1, User(g, 5).others_requests);
		g.Do("tap Tab_RequestSend", "wait 10");
		Assert.Equal(new[] { "Dorn" }, Listed(g));
		Confirm(g, "press UIFriendItem.OnPushRightBtn");   // cancel it
		Assert.Empty(Listed(g));
		Assert.Empty(User(g, 1).my_requests);
	}

	[Fact]
	public void AgreeingToAReceivedRequestMovesTheUserIntoTheFriendList()
	{
		using var g = ToFriend();
		g.Do("tap Tab_RequestReceive", "wait 10");
		Assert.Equal(new[] { "Borin" }, Listed(g));
		Confirm(g, "press UIFriendItem.OnPushLeftBtn");
		Assert.Empty(Listed(g));
		g.Do("tap Tab_FriendList", "wait 10");
		Assert.Equal(new[] { "Aria", "Borin" }, Listed(g));
		Assert.Contains("Value: 2", g.Look());
		Assert.Equal(new[] { 2, 3 }, User(g, 1).friends);
		Assert.Empty(User(g, 1).others_requests);
		Assert.Contains(1, User(g, 3).friends);
	}

	[Fact]
	public void DeletingAFriendFromTheProfileWindow()
	{
		using var g = ToFriend();
		g.Do("tap _friendItemPref(Clone)", "wait 60");
		Assert.Contains("_profNameLbl: Aria", g.Look());
		Confirm(g, "press UIProfileWindow.OnPushFriendCancel");
		Assert.DoesNotContain("_profNameLbl", g.Look());   // the window closed
		Assert.Empty(User(g, 1).friends);
		Assert.DoesNotContain(1, User(g, 2).friends);
		g.Do("tap Tab_Block", "tap Tab_FriendList", "wait 10");
		Assert.Empty(Listed(g));
	}

	[Fact]
	public void BlockingFromTheProfileWindowAndUnblockingFromTheBlockList()
	{
		using var g = ToFriend();
		g.Do("tap Tab_Search", "wait 30", "type IDInput 100000005", "press UIFriendManager.OnPushIDSearch IDInput", "wait 30",
			"tap _friendItemPref(Clone)", "wait 60");
		Assert.Contains("_profNameLbl: Dorn", g.Look());
		Confirm(g, "press UIProfileWindow.OnPushBlackList");
		Assert.Equal(new[] { 5 }, User(g, 1).blocks);
		Assert.Contains("申請しました", g.Look());				// block/add's confirmation
		g.Do("tap ButtonOK", "wait 60", "tap Close", "wait 60", "tap Tab_Block", "wait 10");
		Assert.Equal(new[] { "Dorn" }, Listed(g));
		Confirm(g, "press UIFriendItem.OnPushCenterBtn");
		Assert.Empty(Listed(g));
		Assert.Empty(User(g, 1).blocks);
	}
}
