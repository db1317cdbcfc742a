/*
 * Static wrapper over the Google Play Games plugin and Unity's Social API. SignIn builds a default
 * client configuration, activates PlayGamesPlatform as the active Social platform and
 * authenticates the local user. The result is stored in PlayerPrefs under "GPGS CHECK", as 0 on
 * success and 1 on failure.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

/// <summary>
/// Googleサービス接続管理クラス
/// </summary>
public static class GoogleServiceManager{
	
	private static System.Action<bool> arf;
	private static System.Action<bool> arg;

	public static void SignIn(){
		PlayGamesClientConfiguration cfg = new PlayGamesClientConfiguration.Builder().Build();
		PlayGamesPlatform.InitializeInstance(cfg);
		PlayGamesPlatform.Activate();
		Social.localUser.Authenticate((bool success) => {
			if(success){
              PlayerPrefs.SetInt("GPGS CHECK", 0);
			} else {
              PlayerPrefs.SetInt("GPGS CHECK", 1);
			}
		});
	}

    public static bool IsSignIn()
    {
        return Social.localUser.authenticated;
    }

	public static void SignOut(){
		PlayGamesPlatform.Instance.SignOut();
	}

	public static void showAchievements(){
		Social.ShowAchievementsUI();
	}

	public static void unlockAchievement(string achievement_id){
		// Reporting 100 percent progress unlocks the achievement. The result callback ignores
		// success and failure.
		Social.ReportProgress (achievement_id, 100.0f, (bool success) => {});
	}
	
	//================================
	// リーダーボード
	//================================
	public static void showLeaderboards(){
		Social.ShowLeaderboardUI();
	}
}
