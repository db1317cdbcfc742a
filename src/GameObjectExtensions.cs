using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GameObject の拡張メソッド (レイヤー変更、子の取得)
/// </summary>
public static class GameObjectExtensions
{
	/// <summary>
	/// レイヤーを変更する
	/// </summary>
	/// <param name="layerNo">レイヤー番号</param>
	/// <param name="needSetChildrens">trueなら子孫もすべて変更</param>
	public static void SetLayer(this GameObject obj, int layerNo, bool needSetChildrens)
	{
		obj.layer = layerNo;
		if (!needSetChildrens)
		{
			return;
		}
		foreach (Transform child in obj.transform)
		{
			child.gameObject.SetLayer(layerNo, true);
		}
	}

	/// <summary>
	/// 子孫のGameObjectをすべて取得する (自分は含まない)
	/// </summary>
	public static List<GameObject> GetAllChildren(this GameObject obj)
	{
		List<GameObject> children = new List<GameObject>();
		foreach (Transform child in obj.transform)
		{
			children.Add(child.gameObject);
			children.AddRange(child.gameObject.GetAllChildren());
		}
		return children;
	}
}
