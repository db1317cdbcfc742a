using UnityEngine;

/// <summary>
/// ポップアップアニメーション設定値を独自に設定する
/// </summary>
[AddComponentMenu( "SNKP/Pop Animation" )]
public class SnkpPopTween : MonoBehaviour
{
	/// <summary>
	/// ポップアップ／ダウンのアニメーションパターン
	/// </summary>
	public	enum	ePopTiming
	{
		Popup			 =	0,		///< ポップアップ
		Popdown			 =	1,		///< ポップダウン
	}

	/// <summary>
	/// アニメーションのパターン
	/// </summary>
	public	enum	ePopAnimation
	{
		Move			 =	0,		///< 移動
		Zoom			 =	1,		///< 拡大縮小
		Fade			 =	2,		///< フェード
	}

	/// <summary>
	/// アニメーション
	/// </summary>
	[System.Serializable]
	public	class	PopAnimation
	{
		public	float		Delay			 =	0.0f;			///< 遅延
		public	float		Duration		 =	1.0f;			///< 期間

		public	AnimationCurve		AnimationCurve	= new AnimationCurve();	///< アニメーションカーブ
		public	Vector3				FromMove		= Vector3.zero;			///< 移動タイプ：始点
		public	Vector3				ToMove			= Vector3.zero;			///< 移動タイプ：終点
		public	AnimationCurve		CurveMove		= new AnimationCurve();	///< 移動タイプ：カーブ
		public	Vector3				FromZoom		= Vector3.one;			///< ズームタイプ：最初
		public	Vector3				ToZoom			= Vector3.one;			///< ズームタイプ：最後
		public	AnimationCurve		CurveZoom		= new AnimationCurve();	///< ズームタイプ：カーブ
		public	float				FromAlpha		= 1;					///< 透明タイプ：最初
		public	float				ToAlpha			= 1;					///< 透明タイプ：最後
		public	AnimationCurve		CurveAlpha		= new AnimationCurve();	///< 透明タイプ：カーブ
	}

	public	bool			 IgnoreTimescale	 =	false;						// タイムスケールを無効にする

	public	PopAnimation	PopAnimation_Up		= new PopAnimation();		// Popupアニメーション情報
	public	PopAnimation	PopAnimation_Down	= new PopAnimation();		// PopDownアニメーション情報

	// Use this for initialization
	void Awake()
	{
		// ポップアップのスクリプト以外で使用すると、
		// 中央に表示されない
		if (gameObject.GetComponent<SnkpPopWindow>() == null) {
			LanritecDebug.LogError("ポップアップのスクリプトがありません",
							  "PopTween");
			return;
		}

		// 複数指定してたら怒る
		if (gameObject.GetComponents<SnkpPopTween>().Length > 1) {
			LanritecDebug.LogError("SnkpPopTweenを複数設定しないでください",
							  "PopTween");
			return;
		}	
	}
	
	// Use this for initialization
	void Start()
	{
	}
}
