/*
 * Once GameManager stops prohibiting operation, plays story 9803 under the scene's UI root, then
 * calls FinishGameState with no arguments to move on to the next game state.
 */
using UnityEngine;
using System.Collections;

public class Tut03_PostOp : MonoBehaviour 
{
	public const int SceneNo	=	9803;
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

		GameManager.FinishGameState();		// 次のGameStateへ向かう
	}
}
