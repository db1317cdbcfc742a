using System;
using UnityEngine;

/// <summary>
/// タッチ入力イベントの引数（TouchManagerのTouchStart/TouchEnd/Drag）
/// </summary>
public class CustomInputEventArgs : EventArgs
{
	/// <summary>
	/// タッチの状態
	/// </summary>
	public class TouchInput
	{
		public Vector2	Position;		// 画面座標
		public Vector2	DeltaPosition;	// 前フレームからの移動量
	}

	public TouchInput Input { get; private set; }

	public CustomInputEventArgs(TouchInput input)
	{
		Input = input;
	}
}
