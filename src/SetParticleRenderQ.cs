/*
 * Sets the shared material render queue of this object's renderer to the inspector value.
 * OnValidate also applies it to each direct child's renderer, while Update keeps only this
 * object's own renderer at that value every frame.
 */
using UnityEngine;

//--------------------
//MaterialのRenderQueueの値を
//インスペクタ上で変更します。
//------------------------
public class SetParticleRenderQ : MonoBehaviour {

	private Renderer _r;

	[SerializeField]
	private int rQueue = 4000 ;
	//------------
	
	void OnValidate () {
		
		//自分自身の
		if ((GetComponent<Renderer> ()) != null)
			GetComponent<Renderer> ().sharedMaterial.renderQueue = rQueue;
		
		//自分自身のｔらんすふぉーむの開このを
		for (int i = 0; i < transform.childCount; i++) {
			Renderer r = transform.GetChild (i).gameObject.GetComponent<Renderer>();
			
			if (r != null)
				r.sharedMaterial.renderQueue = rQueue;
		}
	}
	
	void Start () {
		_r = GetComponent<Renderer>();

		if (_r == null) {
			// With no renderer on this object, Update would have nothing to maintain, so the
			// component removes itself.
			Destroy (this);
		}
	}
	
	void Update () {
		if (_r == null) {
			return;
		}
		if (_r.sharedMaterial.renderQueue != rQueue) {
			_r.sharedMaterial.renderQueue = rQueue;
		}
	}
}
