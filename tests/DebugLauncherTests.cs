using System.Collections;
using UnityEngine;
using Xunit;

// The debug launcher (SampleSceneSelect), the server's debug calls and the sound switches.
public class DebugLauncherTests
{
	[Fact]
	public void TheLauncherOpensAsTheEditorWouldAndGoesHome()
	{
		using var g = new GameRun("seed-player", "SampleSceneSelect");
		Assert.True(g.Reach(GameManager.eGameState.SampleSceneSelect));
		g.Do("press SampleSceneSelect.OnPushStart");
		Assert.True(g.Reach(GameManager.eGameState.Home));
	}

	[Fact]
	public void ADebugItemAddShowsInTheNextMyPageTop()
	{
		using var g = new GameRun();
		Assert.True(g.Reach(GameManager.eGameState.Title));
		g.Do("press Title.OnStart");
		Assert.True(g.Reach(GameManager.eGameState.Home));
		ApiDef.t_itemData item = DataUserInfo.Data.ItemList[0];
		int before = item.Num;
		Run(Api_99006_DebugItem_add.CrApiComm(5));
		Run(Api_04001_MyPageTop.CrApiComm());
		Assert.Equal(before + 5, DataUserInfo.Data.GetItemData(item.ItemType, item.ItemId).Num);
	}

	[Fact]
	public void InMaintenanceTheLoginShowsTheServersMessage()
	{
		using var g = new GameRun();
		g.Server.State.Maintenance = true;
		g.Server.State.MaintenanceMessage = "Back at 15:00";
		Assert.True(g.Reach(GameManager.eGameState.Title));
		g.Do("press Title.OnStart");
		Assert.True(g.Until(() => g.Look().Contains("ErrorDialog: ただいまメンテナンス中です。 / Back at 15:00")));
	}

	[Fact]
	public void TurningBgmOffMutesItsGroupAndIsKeptAcrossARestart()
	{
		string prefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "prefs-" + System.Guid.NewGuid() + ".json");
		float Bgm() { return LanritecSndGroup.MainGroupVolume[(int)LanritecSndGroup.eMainGroup.BGM]; }
		using (var g = new GameRun("seed-player", null, prefs))
		{
			g.LogIn().Do("press UIHomeManager.OnReleaseProfile", "wait 60");
			Assert.True(Program.FindObject("_confBgmOffBtn").GetComponent<UIButton>().isEnabled);	// never set: on, as Title plays it
			g.Do("press UIProfileWindow.SetBgmOff", "wait 5");
			Assert.Equal(0f, Bgm());
		}	// the app closes as the Player's quit closes it: GameManager.OnApplicationQuit writes the setting to the file
		LanritecSndGroup.MainGroupVolume[(int)LanritecSndGroup.eMainGroup.BGM] = 1f;	// a new process starts at full volume
		using (var g = new GameRun("seed-player", null, prefs))
		{
			Assert.True(g.Reach(GameManager.eGameState.Title));
			Assert.Equal(0f, Bgm());
		}
	}

	static void Run(IEnumerator api)
	{
		GameManager.Instance.StartCoroutine(api);
		Assert.True(Engine.RunUntil(() => api.Current is LanritecApi.LanritecApiRes, 600));
	}
}
