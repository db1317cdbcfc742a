/*
 * Builds one sprite child per exported layer when the component starts. CreateFootages first
 * destroys any planes left from an earlier build. Then, for each layer, it creates a named child
 * with a SpriteRenderer and an AESpriteRenderer link and hands it to a new AESpriteFootage, whose
 * Init loads and places the image. AEClipTemplate only holds per-clip settings.
 */
using UnityEngine;
using System;

//////////////////////////////////////////////////
// アニメーションクリップの情報
//////////////////////////////////////////////////
[System.Serializable]
public class AEClipTemplate
{
	public AfterEffectAnimation anim;
	public string name;
	public AEWrapMode wrapMode;
	public bool defaultClip = false;
    public bool IsEditMode = false;
}

//////////////////////////////////////////////////
// AEから書き出したアニメーション（スプライト版）
//  レイヤーごとに子オブジェクトを作り、フッテージで絵を貼る
//////////////////////////////////////////////////
public class AfterEffectAnimation : MonoBehaviour
{
	public string imagesFolder = string.Empty;		// 素材フォルダ（Resources内）
	public bool isLoadAssetBundle = false;			// 素材をアセットバンドルから読むか
	public string SortingLayerName = "Default";
	public int OrderInLayer = 0;

	// レイヤー名 ChangesStringFrom[i] の素材を ChangesStringTo[i]（拡張子つき）に差し替える
	public System.Collections.Generic.List<string> ChangesStringFrom = new System.Collections.Generic.List<string>();
	public System.Collections.Generic.List<string> ChangesStringTo = new System.Collections.Generic.List<string>();

	public System.Collections.Generic.List<AELayerTemplate> layers = new System.Collections.Generic.List<AELayerTemplate>();

	protected System.Collections.Generic.List<AEFootage> _footages = new System.Collections.Generic.List<AEFootage>();

	protected virtual void Start()
	{
		CreateFootages();
	}

	/// <summary>
	/// レイヤーごとのフッテージを作る（作り直す）
	/// </summary>
	public void CreateFootages()
	{
		// Calling this again rebuilds from scratch; old child objects are destroyed first so they
		// don't pile up.
		foreach (AEFootage footage in _footages)
		{
			if (footage.plane != null)
				Destroy(footage.plane);
		}
		_footages.Clear();

		foreach (AELayerTemplate layer in layers)
		{
			GameObject planeObj = new GameObject(layer.name);
			// Passing false keeps the new object's local position, rotation and scale at their
			// defaults relative to this object.
			planeObj.transform.SetParent(transform, false);
			// The renderer must exist before Init, because SetMaterial looks it up on the plane.
			planeObj.AddComponent<SpriteRenderer>();
			planeObj.AddComponent<AESpriteRenderer>().anim = this;

			AESpriteFootage footage = new AESpriteFootage();
			footage.Init(this, layer, planeObj);
			_footages.Add(footage);
		}
	}
}
