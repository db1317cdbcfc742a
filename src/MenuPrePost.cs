/*
 * Menu pre/post hooks for the game manager: pre-processing waits one frame, post-processing ends
 * immediately.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// メニューのプリポスト
/// </summary>
public class MenuPrePost : GameMgrPrePostMonoBehaviour
{
	public override IEnumerator PreProcess()
	{
		yield return null;
	}
	
	public override IEnumerator PostProcess()
	{
		yield break;
	}
	
}
