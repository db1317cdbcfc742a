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
