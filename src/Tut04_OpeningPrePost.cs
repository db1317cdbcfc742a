/*
 * Preprocessing sends the OpeningMovie tutorial progress and waits for it. It then fires the
 * OpMovie KPI call without waiting, and yields each frame until BackgroundLoading reports every
 * download finished. Postprocessing does nothing.
 */
using UnityEngine;
using System.Collections;

public class Tut04_OpeningPrePost : GameMgrPrePostMonoBehaviour
{
	//-----------------------------------------------
	/// メソッド
	//-----------------------------------------------
	/// <summary>
	/// 前処理
	/// </summary>
	public override IEnumerator PreProcess()
	{
		// チュートリアル進行を送信
		yield return StartCoroutine( Api_23001_TutorialProgress.CrApiComm_GeneralPurpose( Define.eTutorial.OpeningMovie ) );

		// API 発行(KPI) 
		Api_23003_TutorialLucky.ApiComm( Api_23003_TutorialLucky.eKPI.OpMovie );

		// バックグラウンドのダウンロードが全て終わるまで待つ
		while (!BackgroundLoading.CheckFinishDownload())
		{
			yield return null;
		}
	}
	/// <summary>
	/// 後処理
	/// </summary>
	public override IEnumerator PostProcess()
	{
		yield break;
	}
}
