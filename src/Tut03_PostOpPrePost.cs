/*
 * Preprocessing first sends the PostOpening tutorial progress and waits for it. It then creates
 * the story resources and loads data for Tut03_PostOp.SceneNo, the number that scene plays;
 * postprocessing does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Tut03_PostOpPrePost : GameMgrPrePostMonoBehaviour {
	//-----------------------------------------------
	/// メソッド
	//-----------------------------------------------
	/// <summary>
	/// 前処理
	/// </summary>
	public override IEnumerator PreProcess()
	{
        // チュートリアル進行を送信
        yield return StartCoroutine( Api_23001_TutorialProgress.CrApiComm_GeneralPurpose( Define.eTutorial.PostOpening ) );

		// ストーリーリソースをCreate
        StoryBase.CreateStory();
        yield return StartCoroutine( StoryBase.CrLoadStoryData(Tut03_PostOp.SceneNo) );		// ストーリーデータ取得
	}

	/// <summary>
	/// 後処理
	/// </summary>
	public override IEnumerator PostProcess()
	{
		yield break;
	}
}
