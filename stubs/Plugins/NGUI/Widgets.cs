// Stand-in for NGUI's drawable parts: UIRect, UIWidget, UIBasicSprite, UISprite, UITexture, UILabel, UIPanel,
// UIAtlas and UIRoot. They keep what is set on them (text, colours, sprite and atlas, texture, size, depth, alpha);
// nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	bool _anchored;
	public abstract float alpha { get; set; }
	/// <summary>This rect's alpha times the alphas of the rects above it.</summary>
	public virtual float finalAlpha
	{
		get
		{
			float a = alpha;
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				UIRect r = NGUITools.Find<UIRect>(t.gameObject);
				if (r != null) return a * r.finalAlpha;
			}
			return a;
		}
	}
	public bool isAnchored { get { return _anchored; } }
	public UIRoot root { get { return NGUITools.FindInParents<UIRoot>(gameObject); } }
	public void SetAnchor(GameObject go) { _anchored = go != null; }
	public void SetAnchor(Transform t) { _anchored = t != null; }
	public void RemoveAnchors() { _anchored = false; }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;
	[SerializeField] protected Pivot mPivot = Pivot.Center;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = Mathf.Clamp01(value); } }
	public int width { get { return mWidth; } set { mWidth = Mathf.Max(value, 2); } }
	public int height { get { return mHeight; } set { mHeight = Mathf.Max(value, 2); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }
	public bool isVisible { get { return isActiveAndEnabled && finalAlpha > 0.001f; } }
	public void SetDimensions(int w, int h) { width = w; height = h; }
	/// <summary>Snaps the widget to whole pixels; a sprite keeps its size (no art is loaded), a texture takes the texture's.</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
		Vector3 s = transform.localScale;
		transform.localScale = new Vector3(Mathf.Sign(s.x), Mathf.Sign(s.y), 1f);
	}
}

public abstract class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
	public enum Flip { Nothing, Horizontally, Vertically, Both }
	public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }
	[SerializeField] protected Type mType = Type.Simple;
	[SerializeField] protected Flip mFlip = Flip.Nothing;
	[SerializeField] protected float mFillAmount = 1f;
	public Type type { get { return mType; } set { mType = value; } }
	public Flip flip { get { return mFlip; } set { mFlip = value; } }
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;
	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
	public bool isValid { get { return !string.IsNullOrEmpty(mSpriteName); } }
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	[SerializeField] Material mMat;
	[SerializeField] Shader mShader;
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);
	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
	public Material material { get { return mMat; } set { mMat = value; } }
	public Shader shader { get { return mShader; } set { mShader = value; } }
	/// <summary>The game's own addition to its copy of UITexture: the shader to draw with.</summary>
	public Shader LanritecShader { get { return mShader; } set { mShader = value; } }
	public Rect uvRect { get { return mRect; } set { mRect = value; } }
	/// <summary>Takes the texture's size (times the part of it that uvRect shows).</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mTexture == null || mTexture.width <= 0 || mTexture.height <= 0) return;
		width = Mathf.RoundToInt(mTexture.width * mRect.width);
		height = Mathf.RoundToInt(mTexture.height * mRect.height);
	}
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline, Outline8 }
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }
	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Effect mEffectStyle = Effect.None;
	[SerializeField] Color mEffectColor = Color.black;
	[SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	[SerializeField] bool mApplyGradient;
	[SerializeField] Color mGradientTop = Color.white;
	[SerializeField] Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] int mMaxLineCount;
	[SerializeField] bool mEncoding = true;

	/// <summary>The text as set, NGUI markup included.</summary>
	public string text { get { return mText; } set { mText = value ?? ""; } }
	/// <summary>The text a player reads: markup removed when the label reads markup (supportEncoding).</summary>
	public string printedText { get { return mEncoding ? NGUIText.StripSymbols(mText) : mText; } }
	public bool supportEncoding { get { return mEncoding; } set { mEncoding = value; } }
	public int fontSize { get { return mFontSize; } set { mFontSize = Mathf.Clamp(value, 0, 256); } }
	public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; } }
	public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }
	public NGUIText.Alignment alignment { get { return mAlignment; } set { mAlignment = value; } }
	public bool applyGradient { get { return mApplyGradient; } set { mApplyGradient = value; } }
	public Color gradientTop { get { return mGradientTop; } set { mGradientTop = value; } }
	public Color gradientBottom { get { return mGradientBottom; } set { mGradientBottom = value; } }
	public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; } }
	public int maxLineCount { get { return mMaxLineCount; } set { mMaxLineCount = value; } }
	public override string ToString() { return printedText; }
}

public class UIPanel : UIRect
{
	public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth;
	[SerializeField] int mSortingOrder;
	[SerializeField] Clipping mClipping = Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipOffset;
	int _changes;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public int sortingOrder { get { return mSortingOrder; } set { mSortingOrder = value; } }
	public Clipping clipping { get { return mClipping; } set { mClipping = value; } }
	/// <summary>Centre (x, y) and size (z, w) of the clipped area.</summary>
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
	/// <summary>How many times the panel was asked to rebuild (nothing is drawn).</summary>
	public int changeCount { get { return _changes; } }
	public void SetDirty() { _changes++; }
	public void Refresh() { _changes++; }
}

/// <summary>A sprite sheet; of the editor's data it keeps the sprite names.</summary>
public class UIAtlas : MonoBehaviour
{
	[SerializeField] List<string> mSpriteNames = new List<string>();
	[SerializeField] Texture mTexture;
	public Texture texture { get { return mTexture; } set { mTexture = value; } }
	public List<string> spriteNames { get { return mSpriteNames; } }
	/// <summary>The sprite names that contain match (all when match is empty), in order.</summary>
	public List<string> GetListOfSprites(string match = null)
	{
		var list = new List<string>();
		foreach (string n in mSpriteNames) if (string.IsNullOrEmpty(match) || n.Contains(match)) list.Add(n);
		return list;
	}
}

/// <summary>The top of an NGUI hierarchy.</summary>
public class UIRoot : MonoBehaviour
{
	public static readonly List<UIRoot> list = new List<UIRoot>();
	public int manualWidth = 1280;
	public int manualHeight = 720;
	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
}
