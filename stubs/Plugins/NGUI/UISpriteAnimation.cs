// Stand-in for NGUI's UISpriteAnimation: flips the UISprite on its object through the atlas's sprites whose names
// start with namePrefix, framesPerSecond of them a second (on the unscaled clock), looping or stopping at the end.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
	[HideInInspector] [SerializeField] protected int mFPS = 30;
	[HideInInspector] [SerializeField] protected string mPrefix = "";
	[HideInInspector] [SerializeField] protected bool mLoop = true;
	[HideInInspector] [SerializeField] protected bool mSnap = true;

	protected UISprite mSprite;
	protected float mDelta;
	protected int mIndex;
	protected bool mActive = true;
	protected List<string> mSpriteNames = new List<string>();

	public int frames { get { return mSpriteNames.Count; } }
	public int framesPerSecond { get { return mFPS; } set { mFPS = value; } }
	/// <summary>Setting it rebuilds the frame list.</summary>
	public string namePrefix { get { return mPrefix; } set { if (mPrefix != value) { mPrefix = value; RebuildSpriteList(); } } }
	public bool loop { get { return mLoop; } set { mLoop = value; } }
	public bool isPlaying { get { return mActive; } }

	protected virtual void Start() { RebuildSpriteList(); }

	protected virtual void Update()
	{
		if (!mActive || mSpriteNames.Count <= 1 || mFPS <= 0) return;
		mDelta += RealTime.deltaTime;
		float rate = 1f / mFPS;
		while (rate < mDelta && mActive)
		{
			mDelta = rate > 0f ? mDelta - rate : 0f;
			if (++mIndex >= mSpriteNames.Count)
			{
				mIndex = 0;
				mActive = mLoop;
			}
			if (mActive) ShowFrame();
		}
	}

	void ShowFrame()
	{
		if (mSprite == null || mIndex < 0 || mIndex >= mSpriteNames.Count) return;
		mSprite.spriteName = mSpriteNames[mIndex];
		if (mSnap) mSprite.MakePixelPerfect();
	}

	/// <summary>Collects the atlas's sprite names that start with the prefix, in name order.</summary>
	public void RebuildSpriteList()
	{
		if (mSprite == null) mSprite = NGUITools.Find<UISprite>(gameObject) ?? GetComponent<UISprite>();
		mSpriteNames.Clear();
		if (mSprite == null || mSprite.atlas == null) return;
		foreach (string n in mSprite.atlas.spriteNames)
			if (string.IsNullOrEmpty(mPrefix) || n.StartsWith(mPrefix)) mSpriteNames.Add(n);
		mSpriteNames.Sort(string.CompareOrdinal);
	}

	public void Play() { mActive = true; }
	public void Pause() { mActive = false; }
	/// <summary>Back to the first frame, playing.</summary>
	public void ResetToBeginning()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		if (mSprite == null || mSpriteNames.Count == 0) RebuildSpriteList();
		ShowFrame();
	}
	public void Reset() { ResetToBeginning(); }
}
