/*
 * Plays the story named by the scene parameters and then leaves the scene. It goes to a tutorial
 * battle or a normal battle when "battle" was passed, and otherwise returns to the previous scene
 * on the stack.
 */
using System.Collections;
using UnityEngine;

public class UIStoryManager : MonoBehaviour
{
	private void Start()
	{
		this._objUIText.SetActive(false);
		// The UI parent is set before the story coroutine starts.
		StoryBase.SetUIObjectParent(this._objUIRoot);
		base.StartCoroutine(this.CrCtrlStory());
	}

	private IEnumerator CrCtrlStory()
	{
		StoryPartPrePost.Param p = StoryPartPrePost.AnalyzeParam();
		yield return GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(p.StoryId, null, null, null, null, false, new object[]
		{
			"\n",
			"あああ"
		}));
		if (p.ToBattle)
		{
			// The Battle2nd and Battle3rd tutorial steps take a shortcut to the Battle scene with
			// the Tutorial2 or Tutorial3 parameter; any other step uses the regular ToBattle
			// transition.
			if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.Battle2nd)
			{
				GameManager.FinishGameState(GameManager.eDicideNextGameState.Shortcut, default(GameMgrSceneStack.SceneData), false, new GameMgrSceneStack.SceneData("Battle", "Tutorial2", null, false), true);
			}
			else if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.Battle3rd)
			{
				GameManager.FinishGameState(GameManager.eDicideNextGameState.Shortcut, default(GameMgrSceneStack.SceneData), false, new GameMgrSceneStack.SceneData("Battle", "Tutorial3", null, false), true);
			}
			else
			{
				GameManager.FinishGameState(GameManager.eDicideNextGameState.ToBattle, new GameMgrSceneStack.SceneData(), false, null, true);
			}
		}
		else
		{
			GameManager.FinishGameState(GameManager.eDicideNextGameState.StackPop, default(GameMgrSceneStack.SceneData), false, null, false);
		}
		yield break;
	}

	public void OnTap()
	{
		// Starts a new pass from the scene parameters, separate from any pass already running.
		base.StartCoroutine(this.CrCtrlStory());
	}

	[SerializeField]
	private GameObject _objUIRoot;

	[SerializeField]
	private GameObject _objUIText;
}
