using UnityEngine;
using System.Collections;

/// <summary>
/// Both entries return IEnumerator so derived managers can run their pre and post work as
/// coroutines.
/// </summary>
public abstract class GameMgrPrePostMonoBehaviour : MonoBehaviour {


	/// <summary>
	/// 前処理のメインエントリー
	/// </summary>
	/// <returns>The process.</returns>
	public abstract IEnumerator PreProcess();
	
	/// <summary>
	/// 後処理のメインエントリー
	/// </summary>
	/// <returns>The process.</returns>
	public abstract IEnumerator PostProcess();
}
