/*
 * Singleton component giving one entry point for Game Center login, leaderboard and achievement
 * display, and unlock calls; each method shown returns without doing anything.
 */
using UnityEngine;

public class iOSGameCenter : SingletonMonoBehaviour < iOSGameCenter > 
{
	// GameCenterへのログイン
	public void Login(){
	}
  
	// 認証に関するコールバック
	private void ProcessAuthentication (bool success)
	{
  	}
  
  	// Leaderboard一覧を表示する処理
	public void ShowLeaderboardUI()
  	{
  	}
  	
	// クリアを通知する処理
	public void Unlock(int quest_id){
	}

  	// 実績開放通知処理
  	public void UnlockAchievement(string achievement_id)
  	{
  	}
  
  	// 実績の取り組み処理
  	public void ShowAchievement()
  	{
  	}

}
