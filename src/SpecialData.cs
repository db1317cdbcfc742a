using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// スペシャル（SP技）マスタ（エクセルから取り込んだデータ）
/// 通信しないバトルではPlayerController.SpDataから引く
/// </summary>
public class SpecialData : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int							ID;
		public string						Name;
		public string						Detail;
		public Sp_Base.eEffectPosType		EffectPosType;		// 演出の開始位置
		public Sp_Base.eEffectCameraType	EffectCameraType;	// カメラの移動先
		public string						MethodName;			// 呼び出す演出メソッド名
		public string[]						MethodParam;		// 演出メソッドの引数
	}
}
