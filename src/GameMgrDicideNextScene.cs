/*
 * Maps a menu-style eDicideNextGameState value to the eGameState it opens. FinishGameState uses it
 * for every request that is not Shortcut, StackPop or Default.
 */
using UnityEngine;

public static class GameMgrDicideNextScene {

	public static GameManager.eGameState NextGameState(GameManager.eDicideNextGameState nextType){
		// Each listed value maps to exactly one state. Any other value, including the negative
		// ones and ToGuild, ToBattleOrTutorial and ToTutorial, reaches the default branch.
		switch(nextType){
		case GameManager.eDicideNextGameState.ToTitle:
			return GameManager.eGameState.Title;
		case GameManager.eDicideNextGameState.ToEntryName:
			return GameManager.eGameState.EntryName;
		case GameManager.eDicideNextGameState.ToHome:
			return GameManager.eGameState.Home;
		case GameManager.eDicideNextGameState.ToMenu:
			return GameManager.eGameState.Menu;
		case GameManager.eDicideNextGameState.ToMission:
			return GameManager.eGameState.Mission;
		case GameManager.eDicideNextGameState.ToCampaign:
			return GameManager.eGameState.Campaign;
		case GameManager.eDicideNextGameState.ToShop:
			return GameManager.eGameState.Shop;
		case GameManager.eDicideNextGameState.ToChar:
			return GameManager.eGameState.Chara;
		case GameManager.eDicideNextGameState.ToGacha:
			return GameManager.eGameState.Gacha;
		case GameManager.eDicideNextGameState.ToQuest:
			return GameManager.eGameState.Quest;
		case GameManager.eDicideNextGameState.ToExtraQuest:
			return GameManager.eGameState.ExtraQuest;
		case GameManager.eDicideNextGameState.ToStoryPart:
			return GameManager.eGameState.StoryPart;
		case GameManager.eDicideNextGameState.ToFriend:
			return GameManager.eGameState.Friend;
		case GameManager.eDicideNextGameState.ToBattle:
			return GameManager.eGameState.Battle;
		case GameManager.eDicideNextGameState.ToMulti:
			return GameManager.eGameState.MultiMain;
		case GameManager.eDicideNextGameState.ToSelectScene:
			return GameManager.eGameState.SampleSceneSelect;
		case GameManager.eDicideNextGameState.ToTut04_Opening:
			return GameManager.eGameState.Tut04_Opening;
		default:
			// Logs an error and returns Boot, which GameManager then treats as the target state.
			LanritecDebug.LogError("次のゲームステートが決まらない","GameMgrDicideNextScene");
			return GameManager.eGameState.Boot;
		}
	}
}
