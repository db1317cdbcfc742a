using System;
using System.IO;
using GameServerStandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the Player does, in-process: the server stand-in on a free loopback port, the Player's scenes,
/// typed commands. A tid of "" is a new player (no account saved).
/// </summary>
public sealed class GameRun : IDisposable
{
	public readonly GameServer Server = new GameServer();
	public readonly StringWriter Output = new StringWriter();

	public GameRun(string tid = "seed-player", string bootTo = null, string prefsFile = null)
	{
		PlayerPrefs.FilePath = prefsFile ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
		PlayerPrefs.Reload();
		InterfaceNetwork.ApiSvrAddr = Server.Start(0);
		LanritecApi.Tid = tid;
		Launch(bootTo);
	}

	void Launch(string bootTo)
	{
		Engine.Reset();
		BattlePrePost.ModeDetail = BattlePrePost.eMode.Normal;	// a new app run starts with the battle mode as declared (a resumed battle keeps it)
		PhotonNetwork.ResetStandIn();	// and with no Photon connection or rooms
		SyvoraUIEventMgr.GlobalUIEventReject = false;	// as declared too (a story that starts as a test ends would leave it set)
		ParticleController.Clear();	// and with no effect prefabs cached from the last run's Resources
		UnityEngine.Random.InitState(0);	// and the engine's random numbers from their start (a battle draws its damage and critical seeds from them)
		Program.Start(bootTo);
	}

	/// <summary>The player closes the app and opens it again (a new login): the same server and PlayerPrefs.</summary>
	public GameRun Relaunch()
	{
		Engine.Quit();
		PlayerPrefs.Reload();
		Launch(null);
		return this;
	}

	public GameManager.eGameState State { get { return GameManager.Instance.GetNowState(); } }

	/// <summary>Runs typed commands as the Player reads them.</summary>
	public GameRun Do(params string[] commands)
	{
		foreach (string c in commands) Program.Run(c, Output);
		return this;
	}

	/// <summary>Runs frames until the condition holds (at most a minute and a half of game time).</summary>
	public bool Until(Func<bool> done, int frames = 2700) { return Engine.RunUntil(done, frames); }

	public bool Reach(GameManager.eGameState state) { return Until(() => GameManager.Instance != null && State == state && !GameManager.OperationProhibition); }

	public string Look() { return Program.Look(); }

	/// <summary>Logs in from Title to Home and lets the login bonus calendar play out (skipped as the player would), then
	/// closes what follows it: the notice of each mission cleared (story 7000), then the news.</summary>
	public GameRun LogIn()
	{
		Assert.True(Reach(GameManager.eGameState.Title));
		return Open("press Title.OnStart", GameManager.eGameState.Home, 90).CloseLoginNotices();
	}

	/// <summary>On Home after a login: skips the login bonus calendar, then closes each mission notice and the news.</summary>
	public GameRun CloseLoginNotices()
	{
		Do("press UILoginBonus.PushSkip", "wait 200");
		while (Until(() => Program.FindObject("_objBtnClose") != null || Program.FindObject("_newsWindowPrefab") != null, 120))
			Do(Program.FindObject("_objBtnClose") != null ? "tap _objBtnClose" : "press UINewsWindow.PushClose", "wait 60");
		return this;
	}

	/// <summary>Runs a command that leaves for another game state, waits until the game is there, then runs the frames given.</summary>
	public GameRun Open(string command, GameManager.eGameState state, int frames = 60)
	{
		Do(command);
		Assert.True(Reach(state));
		return Do("wait " + frames);
	}

	/// <summary>The text of the label at that name or path.</summary>
	public static string Label(string path) { return Program.FindObject(path)?.GetComponent<UILabel>()?.text; }

	/// <summary>The player closes the app as the Player's quit does (GameManager.OnApplicationQuit writes PlayerPrefs).</summary>
	public void Dispose()
	{
		Engine.Quit();
		Server.Stop();
		Engine.Reset();
	}
}
