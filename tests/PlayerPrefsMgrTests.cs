using System;
using System.IO;
using UnityEngine;
using Xunit;

// PlayerPrefsMgr keeps what the game must find on the next start (the account's Tid, settings, saved classes).
public class PlayerPrefsMgrTests
{
	[Serializable]
	public class Saved { public int stage; public string name; }

	[Fact]
	public void ValuesSurviveARestart()
	{
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
		PlayerPrefsMgr.SetString(PlayerPrefsMgr.eKey.ApiTid, "tid-1");
		PlayerPrefsMgr.SetBool(PlayerPrefsMgr.eKey.Config_BGM, true);
		PlayerPrefsMgr.SetClass(PlayerPrefsMgr.eKey.StayQuestStage, new Saved { stage = 3, name = "map" });
		PlayerPrefs.Save();
		PlayerPrefs.Reload();

		Assert.Equal("tid-1", PlayerPrefsMgr.GetString(PlayerPrefsMgr.eKey.ApiTid));
		Assert.True(PlayerPrefsMgr.GetBool(PlayerPrefsMgr.eKey.Config_BGM));
		Saved s = PlayerPrefsMgr.GetClass<Saved>(PlayerPrefsMgr.eKey.StayQuestStage);
		Assert.Equal(3, s.stage);
		Assert.Equal("map", s.name);
		Assert.Null(PlayerPrefsMgr.GetClass<Saved>(PlayerPrefsMgr.eKey.Receipt));
		Assert.False(PlayerPrefsMgr.ExistKey(PlayerPrefsMgr.eKey.Freshman));
	}
}
