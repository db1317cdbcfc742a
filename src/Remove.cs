/*
 * Destroys its own GameObject whenever OwnDestory is called on it.
 */
using UnityEngine;

/// <summary>
/// OwnDestoryを行うだけのクラス
/// </summary>
public class Remove : MonoBehaviour {
	
	public void OwnDestory () {
		DestroyObject (gameObject);
	}
}
