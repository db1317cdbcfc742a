using UnityEngine;

/// <summary>
/// ポップアップウィンドウ(SnkpPopWindow)の標準アニメーション設定値
/// SnkpPopTweenが付いていないウィンドウはこの値で開閉する
/// ポップアップ：中央で0.8倍から等倍へ拡大しながらフェードイン
/// ポップダウン：中央で等倍から0.8倍へ縮小しながらフェードアウト
/// </summary>
public static class SnkpPopupDefine
{
	#region ポップアップ
	public	const		float			POPUP_DURATION		= 0.2f;		// 期間
	public	const		float			POPUP_DELAY			= 0.0f;		// 遅延
	public	static readonly	Vector3		POPUP_FROMMOVE		= Vector3.zero;		// 移動：始点(中央)
	public	static readonly	Vector3		POPUP_TOMOVE		= Vector3.zero;		// 移動：終点(中央)
	public	static readonly	Vector3		POPUP_FROMZOOM		= new Vector3(0.8f, 0.8f, 1f);	// ズーム：最初
	public	static readonly	Vector3		POPUP_TOZOOM		= Vector3.one;		// ズーム：最後
	public	const		float			POPUP_FROMALPHA		= 0.0f;		// 透明：最初
	public	const		float			POPUP_TOALPHA		= 1.0f;		// 透明：最後
	public	static readonly	AnimationCurve	POPUP_CURVEMOVE		= EaseOut();
	public	static readonly	AnimationCurve	POPUP_CURVEZOOM		= EaseOut();
	public	static readonly	AnimationCurve	POPUP_CURVEALPHA	= EaseOut();
	#endregion

	#region ポップダウン
	public	const		float			POPDOWN_DURATION	= 0.15f;	// 期間
	public	const		float			POPDOWN_DELAY		= 0.0f;		// 遅延
	public	static readonly	Vector3		POPDOWN_FROMMOVE	= Vector3.zero;		// 移動：始点(中央)
	public	static readonly	Vector3		POPDOWN_TOMOVE		= Vector3.zero;		// 移動：終点(中央)
	public	static readonly	Vector3		POPDOWN_FROMZOOM	= Vector3.one;		// ズーム：最初
	public	static readonly	Vector3		POPDOWN_TOZOOM		= new Vector3(0.8f, 0.8f, 1f);	// ズーム：最後
	public	const		float			POPDOWN_FROMALPHA	= 1.0f;		// 透明：最初
	public	const		float			POPDOWN_TOALPHA		= 0.0f;		// 透明：最後
	public	static readonly	AnimationCurve	POPDOWN_CURVEMOVE	= EaseIn();
	public	static readonly	AnimationCurve	POPDOWN_CURVEZOOM	= EaseIn();
	public	static readonly	AnimationCurve	POPDOWN_CURVEALPHA	= EaseIn();
	#endregion

	// 0→1 出だしが速く、終わりがゆっくり
	private static AnimationCurve EaseOut()
	{
		return new AnimationCurve(new Keyframe(0f, 0f, 0f, 2f), new Keyframe(1f, 1f, 0f, 0f));
	}

	// 0→1 出だしがゆっくり、終わりが速い
	private static AnimationCurve EaseIn()
	{
		return new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 2f, 0f));
	}
}
