/*
 * Maps buttons on a sample menu to scene changes. Most handlers end the current game state through
 * GameManager.FinishGameState with a chosen next state, while the sample and debug scenes are
 * loaded by name through LanritecSceneManager.LoadMainScene with one shared argument set.
 */
using UnityEngine;

public class SampleSceneSelect : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	#region イベント
	/// <summary>
	/// Start, the dungeon sample and the result sample all end the state toward ToHome.
	/// </summary>
	public void OnPushStart() 
	{
		GameManager.FinishGameState(GameManager.eDicideNextGameState.ToHome);
	}
	#endregion

	#region リセット
	public void OnPushReset()
	{
		//スマホアプリの復帰状態にする
		LanritecSceneManager.Instance.RestartApp();
	}
	#endregion

	public void LoadBattleSample()
	{
		GameManager.FinishGameState(GameManager.eDicideNextGameState.ToBattle);
	}

	public void LoadDungeonSample()
	{
		GameManager.FinishGameState(GameManager.eDicideNextGameState.ToHome);
	}

	public void LoadLoading()
	{

	}

	public void LoadMotionSample()
	{
		Fade fade = null;
		// Each loop pass overwrites fade, so the Fade component of the last child of FadeCanvas is
		// kept; the scene load runs in the callback after a 1.5-second fade.
		GameObject prefab = GameObject.Find("FadeCanvas");
		foreach(Transform t in prefab.transform){
			fade = t.GetComponent<Fade>();
		}

		fade.FadeIn(1.5f, () => {
			LanritecSceneManager.Instance.LoadMainScene("SpineSampleScene", true, 1, null, true);
		});
	}

	public void LoadResultSample()
	{
		GameManager.FinishGameState(GameManager.eDicideNextGameState.ToHome);
	}

	public void LoadEffectSample()
	{
		LanritecSceneManager.Instance.LoadMainScene("EffectSampleScene", true, 1, null, true);
	}

	public void LoadTutorial() {
		GameManager.FinishGameState(GameManager.eDicideNextGameState.ToTutorial);
	}
	#region Debug
	public void ShowError() {
		LanritecDebug.LogError("確認用", "?");
	}

	public void LoadSoundDebug()
	{
		LanritecSceneManager.Instance.LoadMainScene("SoundDebugScene", true, 1, null, true);
	}

	public void LoadOpening() {
		GameManager.FinishGameState(GameManager.eDicideNextGameState.ToTut04_Opening);
	}

	public void ToTapjoy()
	{
	}

	public void LoadCampaign()
	{
		GameManager.FinishGameState(GameManager.eDicideNextGameState.ToCampaign);
	}

	// ストーリー部品のテスト
	public void LoadStoryDebug()
	{
		LanritecSceneManager.Instance.LoadMainScene("StoryDebug", true, 1, null, true);
	}
	#endregion
}
