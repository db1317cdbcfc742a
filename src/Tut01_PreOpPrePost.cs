/*
 * Before the scene runs, creates the story resources and loads story data for Tut01_PreOp.SceneNo,
 * the number that scene later plays; postprocessing does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Tut01_PreOpPrePost : GameMgrPrePostMonoBehaviour {
	//-----------------------------------------------
	/// メソッド
	//-----------------------------------------------
	/// <summary>
	/// 前処理
	/// </summary>
	public override IEnumerator PreProcess()
	{
        // ストーリーリソースをCreate
        StoryBase.CreateStory();
        yield return StartCoroutine( StoryBase.CrLoadStoryData(Tut01_PreOp.SceneNo) );		// ストーリーデータ取得
	}

	/// <summary>
	/// 後処理
	/// </summary>
	public override IEnumerator PostProcess()
	{
		yield break;
	}
}
