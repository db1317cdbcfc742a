/*
 * Plays sprite frames like the base animation, but can hold on the last frame for a set number of
 * seconds of real time before starting the next cycle.
 */
using UnityEngine;

/// <summary>
/// ユーティリティスクリプト.
/// </summary>
[RequireComponent(typeof(UISprite))]
[AddComponentMenu("LANRITEC/UI/Sprite Animation")]
[ExecuteInEditMode]
public class LanritecUISpriteAnimation : UISpriteAnimation {

	/// <summary>
	/// インターバル
	/// </summary>
	[HideInInspector]
	[SerializeField] float mInterval;

	float waitCnt;
	bool isInterval;

	/// <summary>
	/// プロパティ
	/// </summary>
	public float interval { get { return mInterval; } set { mInterval = value; } }

	/// <summary>
	/// 毎フレーム.
	/// </summary>
	protected override void Update () {
		if(mActive && mSpriteNames.Count > 1 && Application.isPlaying && mFPS > 0f)
		{

			// 周期中はカウント
			if(isInterval) {
				waitCnt -= RealTime.deltaTime;
				if(waitCnt < 0) {
					mIndex = 0;
					mActive = loop;
					isInterval = false;
				}
				return;
			}
			mDelta += RealTime.deltaTime;
			float rate = 1f / mFPS;

			if (rate < mDelta)
			{
				// Leftover time is carried over rather than dropped: at 10 fps (rate 0.1) a delta
				// of 0.13 leaves 0.03 toward the next frame.
				mDelta = (rate > 0f) ? mDelta - rate : 0f;
				
				if (++mIndex >= mSpriteNames.Count)
				{
					if(mInterval <= 0f) { //インターバルなし
						mIndex = 0;
						mActive = loop;
					} else {			//インターバル
						// Returning before the sprite is set leaves the last frame on screen for
						// the whole wait; the countdown above then resets the index and decides
						// whether to loop.
						waitCnt = mInterval;
						isInterval = true;
						return;
					}
				}

				if (mActive)
				{
					mSprite.spriteName = mSpriteNames[mIndex];
					if (mSnap) mSprite.MakePixelPerfect();
				}
			}
		}
	}

}
