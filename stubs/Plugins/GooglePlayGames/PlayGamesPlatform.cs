// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): a sign-in service that never signs in.
// Activate() makes it Social.Active (the engine's UnityEngine.Social); its local user's Authenticate answers false and
// reports answer false, so the game's not-signed-in path runs.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public struct PlayGamesClientConfiguration
	{
		public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

		public class Builder
		{
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}
}

namespace GooglePlayGames
{
	using GooglePlayGames.BasicApi;

	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform _instance;
		static PlayGamesClientConfiguration _configuration = PlayGamesClientConfiguration.DefaultConfiguration;
		readonly PlayGamesLocalUser _localUser;

		PlayGamesPlatform() { _localUser = new PlayGamesLocalUser(this); }
		public static PlayGamesPlatform Instance { get { return _instance ?? (_instance = new PlayGamesPlatform()); } }
		public static void InitializeInstance(PlayGamesClientConfiguration configuration) { _configuration = configuration; }
		public static PlayGamesPlatform Activate() { Social.Active = Instance; return Instance; }

		public ILocalUser localUser { get { return _localUser; } }
		public bool IsAuthenticated() { return false; }
		public void SignOut() { }
		public void Authenticate(ILocalUser user, Action<bool> callback) { if (callback != null) callback(false); }
		public void Authenticate(ILocalUser user, Action<bool, string> callback) { if (callback != null) callback(false, "Google Play Games is not available"); }
		public void LoadFriends(ILocalUser user, Action<bool> callback) { if (callback != null) callback(false); }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { if (callback != null) callback(false); }
		public void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(false); }
		public void ShowAchievementsUI() { }
		public void ShowLeaderboardUI() { }
		public bool GetLoading(ILeaderboard board) { return false; }
	}

	/// <summary>The Play Games user: never signed in.</summary>
	public class PlayGamesLocalUser : ILocalUser
	{
		readonly PlayGamesPlatform _platform;
		internal PlayGamesLocalUser(PlayGamesPlatform platform) { _platform = platform; }
		public void Authenticate(Action<bool> callback) { _platform.Authenticate(this, callback); }
		public void Authenticate(Action<bool, string> callback) { _platform.Authenticate(this, callback); }
		public void LoadFriends(Action<bool> callback) { _platform.LoadFriends(this, callback); }
		public IUserProfile[] friends { get { return new IUserProfile[0]; } }
		public bool authenticated { get { return false; } }
		public bool underage { get { return false; } }
		public string userName { get { return string.Empty; } }
		public string id { get { return string.Empty; } }
		public bool isFriend { get { return false; } }
		public UserState state { get { return UserState.Offline; } }
		public Texture2D image { get { return null; } }
	}
}
