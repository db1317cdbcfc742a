using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// キャラ立ち絵のUV矩形データ（アセットバンドル"CharaUVScobj"のScriptableObject、CharaUVRectsが種別ごとに読む）
/// param の添字はキャラマスタID-1
/// </summary>
public class CharaUVData : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public float	x;			// UV矩形 左
		public float	y;			// UV矩形 下
		public float	width;		// UV矩形 幅
		public float	hight;		// UV矩形 高さ
		public int		size_h;		// 表示テクスチャの高さ
	}
}
