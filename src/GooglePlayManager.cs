/*
 * Singleton front for Google Play Games sign-in, achievements and leaderboards, which passes every
 * call on to GoogleServiceManager. Unlock turns a quest id into an achievement id string and
 * reports it. Unlocks, the achievement list and the leaderboard run only while the user is signed
 * in; ShowAchievement starts sign-in instead when they are not. The user is signed out on
 * application quit if connected.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GooglePlayManager:SingletonMonoBehaviour<GooglePlayManager>{

	#region ログイン・ログアウト処理
    /// <summary>
    /// Google login.
    /// </summary>
    public void Login(){
        GoogleServiceManager.SignIn();
    }

    /// <summary>
    /// Google logout.
    /// </summary>
    public void Logout(){
        GoogleServiceManager.SignOut();
    }

    public bool IsConnected()
    {
        return GoogleServiceManager.IsSignIn();
    }

    void OnApplicationQuit()
    {
        // Signs out only when a user is authenticated.
        if (IsConnected())
        {
            Logout();
        }
    }

	#endregion

    #region 実績関係の処理
    
    public void Unlock(int quest_id)
    {
        // Each listed quest id maps to one achievement id. Any other id falls through the switch
        // and does nothing.
        switch(quest_id)
        {
            case 58:
                UnlockAchievement("ACHIEVEMENT_ID_01");
                break;

            case 59:
                UnlockAchievement("ACHIEVEMENT_ID_02");
                break;

            case 60  : //ビギナー討伐クエスト3(エウロス)
                UnlockAchievement("ACHIEVEMENT_ID_03");
                break;

            case 118 :
                UnlockAchievement("ACHIEVEMENT_ID_04");
                break;

            case 119 :
                UnlockAchievement("ACHIEVEMENT_ID_05");
                break;

            case 120 : //熟練討伐クエスト3(バジリスク)
                UnlockAchievement("ACHIEVEMENT_ID_06");
                break;

            case 178 :
                UnlockAchievement("ACHIEVEMENT_ID_07");
                break;

            case 179 :
                UnlockAchievement("ACHIEVEMENT_ID_08");
                break;

            case 180 : //精鋭討伐クエスト1(巨獣アルギラ)
                UnlockAchievement("ACHIEVEMENT_ID_09");
                break;

            case 238 :
                UnlockAchievement("ACHIEVEMENT_ID_10");
                break;

            case 239 :
                UnlockAchievement("ACHIEVEMENT_ID_11");
                break;

            case 240 : //精鋭討伐クエスト3(バジリスク2回目以降)
                UnlockAchievement("ACHIEVEMENT_ID_12");
                break;

            case 298 :
                UnlockAchievement("ACHIEVEMENT_ID_13");
                break;

            case 299 :
                UnlockAchievement("ACHIEVEMENT_ID_14");
                break;

            case 300 : //猛者討伐クエスト2(ヴェロタス)
                UnlockAchievement("ACHIEVEMENT_ID_15");
                break;

            case 358 :
                UnlockAchievement("ACHIEVEMENT_ID_16");
                break;

            case 359 :
                UnlockAchievement("ACHIEVEMENT_ID_17");
                break;

            case 360 : //猛者討伐クエスト3(ヴェロタス2回目以降)
                UnlockAchievement("ACHIEVEMENT_ID_18");
                break;

            case 418 :
                UnlockAchievement("ACHIEVEMENT_ID_19");
                break;

            case 419 :
                UnlockAchievement("ACHIEVEMENT_ID_20");
                break;

            case 420 : //超越討伐クエスト1(ギルガール)
                UnlockAchievement("ACHIEVEMENT_ID_21");
                break;
        }

    }

    public void UnlockAchievement(string achievement_id)
	{
		// When not signed in, the unlock is dropped rather than queued.
		if(IsConnected()){
			GoogleServiceManager.unlockAchievement(achievement_id);
		}
    }

    public void ShowAchievement()
    {
        if (IsConnected())
        {
            GoogleServiceManager.showAchievements();
        }
        else
        {
            // This only starts sign-in. The achievement list is not opened after sign-in
            // completes.
            Login();
        }
    }

    #endregion

    #region リーダーボード関係
    /// <summary>
    /// ランキング画面表示
    /// </summary>
    public void ViewLeaderboard(){
		// Does nothing when not signed in.
		if(IsConnected()){
	        GoogleServiceManager.showLeaderboards();
		}
    }
    #endregion
}
