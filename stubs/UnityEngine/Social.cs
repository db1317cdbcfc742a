// Stand-in for Unity's Social API (UnityEngine.Social and UnityEngine.SocialPlatforms): forwards to Social.Active,
// which a plug-in (Google Play Games) may replace; the default local platform signs in at once and records reports.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform _active;
		public static ISocialPlatform Active { get => _active ??= new Local(); set => _active = value; }
		public static ILocalUser localUser => Active.localUser;
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
		public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
		public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
		public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
	}
}

namespace UnityEngine.SocialPlatforms
{
	public enum UserState { Online = 0, OnlineAndAway = 1, OnlineAndBusy = 2, Offline = 3, Playing = 4 }

	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
		bool isFriend { get; }
		UserState state { get; }
		Texture2D image { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		void Authenticate(Action<bool, string> callback);
		void LoadFriends(Action<bool> callback);
		IUserProfile[] friends { get; }
		bool authenticated { get; }
		bool underage { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
		void Authenticate(ILocalUser user, Action<bool> callback);
		void Authenticate(ILocalUser user, Action<bool, string> callback);
		void LoadFriends(ILocalUser user, Action<bool> callback);
		bool GetLoading(ILeaderboard board);
	}

	public interface ILeaderboard { string id { get; set; } bool loading { get; } }

	/// <summary>The default platform: signs in at once; keeps the reported progress and scores.</summary>
	public class Local : ISocialPlatform
	{
		class User : ILocalUser
		{
			readonly Local _platform;
			public User(Local platform) { _platform = platform; }
			public string userName => "LocalUser";
			public string id => "0";
			public bool isFriend => false;
			public UserState state => UserState.Online;
			public Texture2D image => null;
			public bool authenticated { get; internal set; }
			public bool underage => false;
			public IUserProfile[] friends => new IUserProfile[0];
			public void Authenticate(Action<bool> callback) => _platform.Authenticate(this, callback);
			public void Authenticate(Action<bool, string> callback) => _platform.Authenticate(this, callback);
			public void LoadFriends(Action<bool> callback) => callback?.Invoke(true);
		}
		User _user;
		public readonly Dictionary<string, double> Progress = new Dictionary<string, double>();
		public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
		public int AchievementsUIShown { get; private set; }
		public int LeaderboardUIShown { get; private set; }
		public ILocalUser localUser => _user ??= new User(this);
		public void Authenticate(ILocalUser user, Action<bool> callback) { if (user is User u) u.authenticated = true; callback?.Invoke(true); }
		public void Authenticate(ILocalUser user, Action<bool, string> callback) { if (user is User u) u.authenticated = true; callback?.Invoke(true, null); }
		public void LoadFriends(ILocalUser user, Action<bool> callback) => callback?.Invoke(true);
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { Progress[achievementID] = progress; callback?.Invoke(true); }
		public void ReportScore(long score, string board, Action<bool> callback) { Scores[board] = score; callback?.Invoke(true); }
		public void ShowAchievementsUI() { AchievementsUIShown++; }
		public void ShowLeaderboardUI() { LeaderboardUIShown++; }
		public bool GetLoading(ILeaderboard board) => false;
	}
}
