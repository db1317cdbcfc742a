/*
 * Three event handlers that act on a GameObject carrying an AEAnimationScript: one fills its
 * ChangesStringTo list with nine frame names, one starts an opacity change from 1 to 0 over 0.1,
 * and one destroys the object and unloads unused assets.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// このクラスはanimationeditor（HEDGECore）のサンプルです。
/// SpriteSheetや、AEAnimationのインポートは行っていないので、手動で生成する必要があります。
/// 基本的にアニメーションだけ行う場合のサンプルです。
/// </summary>
public class AEAnimationTest : MonoBehaviour {


	//AEAnimationDrawイベント内でChangesStringを変更します。主にSpriteSheetアニメーションのUVに影響します。
	public void CheckInitEvent(GameObject obj){

		List<string> templist = new List<string> ();

		int i = 1;
		string animeName = "card_ao_00";
		// Names end in 1 to 6 for j=0..5; after that i is held at 7, so j=6..8 all give
		// "card_ao_007.png".
		for (int j = 0; j < 9; j++) {
			templist.Add (animeName + i + ".png");
			i++;
			if (i >= 7)
				i = 7;
		}

		obj.GetComponent<AEAnimationScript>().ChangesStringTo = templist;

	}

	public void CheckOpacityEvent(GameObject obj){
		obj.GetComponent<AEAnimationScript>().AEAnimationOpacity (1f, 0f, 0.1f);
	}

	public void CheckDestroyObjEvent(GameObject obj){

		Destroy (obj);
		Resources.UnloadUnusedAssets ();
	}
}
