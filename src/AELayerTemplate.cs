using UnityEngine;

//////////////////////////////////////////////////
// レイヤーの情報（AEから書き出したもの）
//////////////////////////////////////////////////
[System.Serializable]
public class AELayerTemplate
{
	public string name;								// レイヤー名
	public AEFootageType footageType = AEFootageType.FileSource;
	public string sourceNoExt;						// 素材ファイル名（拡張子なし）
	public float width;								// 素材の幅
	public float height;							// 素材の高さ
	public AELayerBlendingType blending = AELayerBlendingType.NORMAL;
}
