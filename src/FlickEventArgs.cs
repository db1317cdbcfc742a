using System;
using UnityEngine;

/// <summary>
/// フリックイベントの引数（TouchManagerのFlickStart/FlickComplete）
/// </summary>
public class FlickEventArgs : EventArgs
{
	public Vector2 StartPosition { get; private set; }	// フリック開始位置
	public Vector2 Movement { get; private set; }		// 開始位置からの移動量

	public FlickEventArgs(Vector2 startPosition, Vector2 movement)
	{
		StartPosition = startPosition;
		Movement = movement;
	}
}
