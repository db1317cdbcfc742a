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
		Engine.Reset();
		BattlePrePost.ModeDetail = BattlePrePost.eMode.Normal;	// a new app run starts with the battle mode as declared (a resumed battle keeps it)
		ParticleController.Clear();	// and with no particle prefab loaded (the last run's are gone)
		PlayerPrefs.FilePath = prefsFile ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
		PlayerPrefs.Reload();
		InterfaceNetwork.ApiSvrAddr = Server.Start(0);
		LanritecApi.Tid = tid;
		Program.Start(bootTo);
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

	/// <summary>The player closes the app: PlayerPrefs are written, as Unity does on quit.</summary>
	public void Dispose()
	{
		PlayerPrefs.Save();
		Server.Stop();
		Engine.Reset();
	}
}
