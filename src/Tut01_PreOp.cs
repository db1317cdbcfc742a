/*
 * Once GameManager stops prohibiting operation, shows story 9801 under the scene's UI root. It
 * then leaves by the Shortcut path to the "Battle" scene with "Tutorial1" data.
 */
using UnityEngine;
using System.Collections;

public class Tut01_PreOp : MonoBehaviour 
{
	public const int SceneNo	=	9801;
	[SerializeField]
	private GameObject _objUIRoot;

	private void Start()
	{
		StoryBase.SetUIObjectParent(_objUIRoot);	// UIRootオブジェクトをセット

		StartCoroutine( CrCtrlStory() );
	}

	/// <summary>
	/// ストーリーをコントロールする
	/// </summary>
	private IEnumerator CrCtrlStory()
	{
		while (GameManager.OperationProhibition)
			yield return null;

		yield return StartCoroutine( StoryBase.CrStartStory( SceneNo ) );		// チュートリアルストーリーを表示

		GameManager.FinishGameState(GameManager.eDicideNextGameState.Shortcut, null, true, new GameMgrSceneStack.SceneData("Battle", "Tutorial1"));
	}
}
