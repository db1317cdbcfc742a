/*
 * Pre-process and post-process hooks for the boot step; both coroutines end immediately without
 * doing any work.
 */
using UnityEngine;
using System.Collections;

public class BootPrePost : GameMgrPrePostMonoBehaviour
{
	// 処理 --------------------------------------
	public override IEnumerator PreProcess(){
		// プリプロセス
		yield break;
    }

	// 後処理
    public override IEnumerator PostProcess()
	{
		yield break;
	}
}
