/*
 * Applies the inspector render queue value when it is validated in the editor, to this object's
 * renderer and to each direct child's renderer. It goes through Renderer.material, which gives
 * each renderer its own material instance rather than changing the shared one.
 */
using UnityEngine;

//--------------------
//MaterialのRenderQueueの値を
//インスペクタ上で変更します。
//------------------------
public class SetRenderQ : MonoBehaviour {

	[SerializeField]
	private int rQueue = 4000 ;
	//------------
	
	void OnValidate () {
		
		//自分自身の
		if ((GetComponent<Renderer> ()) != null)
			GetComponent<Renderer>().material.renderQueue = rQueue;
		
		//自分自身のｔらんすふぉーむの開このを
		for (int i = 0; i < transform.childCount; i++) {
			Renderer r = transform.GetChild (i).gameObject.GetComponent<Renderer>();
			
			if (r != null)
				r.material.renderQueue = rQueue;
		}
	}
}
