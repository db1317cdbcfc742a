// Stand-in for NGUI's layout parts: UIGrid and UITable (place their active children in cells when Reposition is
// called), UIScrollView (moves its content, keeps the scroll bars' values), UIDragScrollView, UICenterOnChild and
// UIWrapContent. Positions are real local positions; nothing is drawn or clipped.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }
	public delegate void OnReposition();

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool animateSmoothly;
	public bool hideInactive = true;
	public bool keepWithinPanel;
	public OnReposition onReposition;
	/// <summary>Orders the children before they are placed (used whenever it is set).</summary>
	public Comparison<Transform> onCustomSort;
	[NonSerialized] bool _reposition;

	/// <summary>Set to lay the grid out on its next Update.</summary>
	public bool repositionNow { set { if (value) { _reposition = true; enabled = true; } } }

	protected virtual void Start() { Reposition(); }
	protected virtual void Update() { if (_reposition) Reposition(); }

	/// <summary>The children that take a cell, in the grid's order.</summary>
	public List<Transform> GetChildList() { return ChildList(transform, hideInactive, onCustomSort, sorting); }
	/// <summary>A layout's children that take a place, sorted (UITable's Sorting has the same values).</summary>
	internal static List<Transform> ChildList(Transform parent, bool hideInactive, Comparison<Transform> onCustomSort, Sorting sorting)
	{
		var list = new List<Transform>();
		foreach (Transform t in parent) if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		if (onCustomSort != null) list.Sort(onCustomSort);
		else if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		return list;
	}
	public Transform GetChild(int index)
	{
		List<Transform> list = GetChildList();
		return index >= 0 && index < list.Count ? list[index] : null;
	}
	public int GetIndex(Transform t) { return GetChildList().IndexOf(t); }
	public void AddChild(Transform t) { if (t != null) { t.SetParent(transform, false); Reposition(); } }
	public bool RemoveChild(Transform t)
	{
		if (t == null || t.parent != transform) return false;
		t.SetParent(null);
		Reposition();
		return true;
	}

	/// <summary>Places the children row by row (or column by column), maxPerLine to a line, one cell apart.</summary>
	public virtual void Reposition()
	{
		_reposition = false;
		List<Transform> list = GetChildList();
		int x = 0, y = 0;
		foreach (Transform t in list)
		{
			Vector3 p = t.localPosition;
			p = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, p.z) : new Vector3(cellWidth * y, -cellHeight * x, p.z);
			t.localPosition = p;
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
		if (pivot != UIWidget.Pivot.TopLeft && list.Count > 0)
		{
			int lines = maxPerLine > 0 ? (list.Count + maxPerLine - 1) / maxPerLine : 1;
			int perLine = maxPerLine > 0 ? Math.Min(maxPerLine, list.Count) : list.Count;
			float w = (arrangement == Arrangement.Horizontal ? perLine - 1 : lines - 1) * cellWidth;
			float h = (arrangement == Arrangement.Horizontal ? lines - 1 : perLine - 1) * cellHeight;
			Vector2 po = PivotOffset(pivot);
			Vector3 shift = new Vector3(-w * po.x, h * (1f - po.y), 0f);
			foreach (Transform t in list) t.localPosition += shift;
		}
		onReposition?.Invoke();
	}
	/// <summary>Where the pivot sits in a box: (0,1) top left to (1,0) bottom right.</summary>
	internal static Vector2 PivotOffset(UIWidget.Pivot p)
	{
		int i = (int)p;
		return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
	}
}

public class UITable : MonoBehaviour
{
	public enum Direction { Down, Up }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }
	public delegate void OnReposition();

	public int columns;
	public Direction direction = Direction.Down;
	public Sorting sorting = Sorting.None;
	public bool hideInactive = true;
	public Vector2 padding = Vector2.zero;
	public OnReposition onReposition;
	public Comparison<Transform> onCustomSort;
	[NonSerialized] bool _reposition;

	public bool repositionNow { set { if (value) { _reposition = true; enabled = true; } } }

	protected virtual void Start() { Reposition(); }
	protected virtual void LateUpdate() { if (_reposition) Reposition(); }

	public List<Transform> GetChildList() { return UIGrid.ChildList(transform, hideInactive, onCustomSort, (UIGrid.Sorting)sorting); }

	/// <summary>Places the children in rows of 'columns' (one row when 0), each column as wide and each row as tall
	/// as its biggest child widget, padding around each.</summary>
	public virtual void Reposition()
	{
		_reposition = false;
		List<Transform> list = GetChildList();
		int cols = columns > 0 ? columns : Math.Max(list.Count, 1);
		int rows = (list.Count + cols - 1) / cols;
		var widths = new float[cols];
		var heights = new float[Math.Max(rows, 1)];
		for (int i = 0; i < list.Count; i++)
		{
			Vector2 s = Size(list[i]);
			widths[i % cols] = Math.Max(widths[i % cols], s.x);
			heights[i / cols] = Math.Max(heights[i / cols], s.y);
		}
		float y = 0f;
		for (int r = 0; r < rows; r++)
		{
			float x = 0f;
			for (int c = 0; c < cols && r * cols + c < list.Count; c++)
			{
				Transform t = list[r * cols + c];
				Vector3 p = t.localPosition;
				float cy = y + padding.y + heights[r] * 0.5f;
				t.localPosition = new Vector3(x + padding.x + widths[c] * 0.5f, direction == Direction.Down ? -cy : cy, p.z);
				x += widths[c] + padding.x * 2f;
			}
			y += heights[r] + padding.y * 2f;
		}
		onReposition?.Invoke();
	}
	static Vector2 Size(Transform t)
	{
		UIWidget w = NGUITools.Find<UIWidget>(t.gameObject);
		if (w == null) foreach (UIWidget c in t.GetComponentsInChildren<UIWidget>()) { w = c; break; }
		return w != null ? new Vector2(w.width * t.localScale.x, w.height * t.localScale.y) : Vector2.zero;
	}
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
	public enum DragEffect { None, Momentum, MomentumAndSpring }
	public enum ShowCondition { Always, OnlyIfNeeded, WhenDragging }
	public delegate void OnDragNotification();

	public static readonly List<UIScrollView> list = new List<UIScrollView>();
	public Movement movement = Movement.Horizontal;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public bool restrictWithinPanel = true;
	public bool disableDragIfFits;
	public float scrollWheelFactor = 0.25f;
	public float momentumAmount = 35f;
	public Vector2 customMovement = new Vector2(1f, 0f);
	public ShowCondition showScrollBars = ShowCondition.OnlyIfNeeded;
	public OnDragNotification onDragStarted, onDragFinished, onStoppedMoving;
	[SerializeField] UIProgressBar mHorizontal;
	[SerializeField] UIProgressBar mVertical;
	[NonSerialized] bool _hasStart;
	[NonSerialized] Vector3 _startPos;
	[NonSerialized] bool _fromBars;

	public UIProgressBar horizontalScrollBar { get { return mHorizontal ?? (mHorizontal = Parts.Blank<UIScrollBar>(this, "Horizontal Scroll Bar")); } set { mHorizontal = value; } }
	public UIProgressBar verticalScrollBar { get { return mVertical ?? (mVertical = Parts.Blank<UIScrollBar>(this, "Vertical Scroll Bar")); } set { mVertical = value; } }
	public UIPanel panel { get { return NGUITools.Find<UIPanel>(gameObject); } }
	public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); } }
	public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); } }
	/// <summary>The content is wider than the view (so it can be scrolled sideways).</summary>
	public bool shouldMoveHorizontally { get { return canMoveHorizontally && ContentSize().x > ViewSize().x; } }
	/// <summary>The content is taller than the view.</summary>
	public bool shouldMoveVertically { get { return canMoveVertically && ContentSize().y > ViewSize().y; } }

	void Awake() { Remember(); }
	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
	void Remember() { if (!_hasStart) { _hasStart = true; _startPos = transform.localPosition; } }

	Vector2 ViewSize()
	{
		UIPanel p = panel;
		if (p != null && p.clipping != UIPanel.Clipping.None) return new Vector2(p.baseClipRegion.z, p.baseClipRegion.w);
		UIWidget w = NGUITools.Find<UIWidget>(gameObject);
		return w != null ? new Vector2(w.width, w.height) : new Vector2(float.MaxValue, float.MaxValue);
	}
	/// <summary>The size of the box around the active widgets under the view.</summary>
	Vector2 ContentSize()
	{
		bool any = false;
		Vector2 min = Vector2.zero, max = Vector2.zero;
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
		{
			if (w.gameObject == gameObject) continue;
			Vector3 c = transform.InverseTransformPoint(w.transform.position);
			Vector2 half = new Vector2(w.width * 0.5f, w.height * 0.5f);
			Vector2 lo = new Vector2(c.x - half.x, c.y - half.y), hi = new Vector2(c.x + half.x, c.y + half.y);
			if (!any) { min = lo; max = hi; any = true; }
			else { min = Vector2.Min(min, lo); max = Vector2.Max(max, hi); }
		}
		return any ? max - min : Vector2.zero;
	}

	/// <summary>Back to the start (top left) of the content; the scroll bars read 0.</summary>
	public void ResetPosition()
	{
		Remember();
		transform.localPosition = _startPos;
		SyncPanel();
		UpdateScrollbars(false);
	}
	/// <summary>Moves the content by relative (along the axes it may move on) and updates the scroll bars.</summary>
	public void MoveRelative(Vector3 relative)
	{
		Remember();
		if (!canMoveHorizontally) relative.x = 0f;
		if (!canMoveVertically) relative.y = 0f;
		transform.localPosition += new Vector3(relative.x, relative.y, 0f);
		SyncPanel();
		UpdateScrollbars(false);
	}
	/// <summary>The mouse wheel or a scroll button: delta is in wheel steps (positive scrolls back towards the start).</summary>
	public void Scroll(float delta)
	{
		if (!enabled || delta == 0f) return;
		float amount = delta * scrollWheelFactor * 100f;
		MoveRelative(new Vector3(canMoveHorizontally && !canMoveVertically ? amount : 0f, canMoveVertically ? -amount : 0f, 0f));
	}
	/// <summary>A finger dragging the content by delta.</summary>
	public void Drag(Vector2 delta) { if (enabled) MoveRelative(new Vector3(delta.x, delta.y, 0f)); }
	public void Press(bool pressed)
	{
		if (!enabled) return;
		if (pressed) onDragStarted?.Invoke();
		else { onDragFinished?.Invoke(); onStoppedMoving?.Invoke(); }
	}

	/// <summary>Where the view is between the start (0) and end (1) of the content, per axis.</summary>
	Vector2 DragAmount()
	{
		Remember();
		Vector2 range = ContentSize() - ViewSize();
		Vector3 moved = transform.localPosition - _startPos;
		return new Vector2(range.x > 0f ? Mathf.Clamp01(-moved.x / range.x) : 0f, range.y > 0f ? Mathf.Clamp01(moved.y / range.y) : 0f);
	}
	/// <summary>Puts the view at x, y (0 = start, 1 = end of the content).</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Remember();
		Vector2 range = Vector2.Max(ContentSize() - ViewSize(), Vector2.zero);
		Vector3 p = _startPos;
		if (canMoveHorizontally) p.x -= range.x * Mathf.Clamp01(x);
		if (canMoveVertically) p.y += range.y * Mathf.Clamp01(y);
		transform.localPosition = p;
		SyncPanel();
		if (updateScrollbars) UpdateScrollbars(false);
	}
	/// <summary>Writes the view's place into the scroll bars' values.</summary>
	public void UpdateScrollbars() { UpdateScrollbars(true); }
	public virtual void UpdateScrollbars(bool recalculateBounds)
	{
		if (_fromBars) return;
		Vector2 amount = DragAmount();
		Vector2 content = ContentSize(), view = ViewSize();
		_fromBars = true;
		try
		{
			if (mHorizontal != null) { mHorizontal.value = amount.x; if (mHorizontal is UIScrollBar hs) hs.barSize = content.x > 0f ? Mathf.Clamp01(view.x / content.x) : 1f; }
			if (mVertical != null) { mVertical.value = amount.y; if (mVertical is UIScrollBar vs) vs.barSize = content.y > 0f ? Mathf.Clamp01(view.y / content.y) : 1f; }
		}
		finally { _fromBars = false; }
	}
	/// <summary>A scroll bar moved: the view follows the bars' values.</summary>
	public void OnScrollBar()
	{
		if (_fromBars) return;
		_fromBars = true;
		try
		{
			Vector2 amount = DragAmount();
			float x = mHorizontal != null ? mHorizontal.value : amount.x;
			float y = mVertical != null ? mVertical.value : amount.y;
			SetDragAmount(x, y, false);
		}
		finally { _fromBars = false; }
	}
	/// <summary>Keeps the panel's clip offset opposite to its move, as NGUI does, so that the clip area stays in place.</summary>
	void SyncPanel()
	{
		UIPanel p = panel;
		if (p != null) { Vector3 d = transform.localPosition - _startPos; p.clipOffset = new Vector2(-d.x, -d.y); }
	}
}

/// <summary>Drags on this object scroll the given scroll view (or the one above it).</summary>
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
	UIScrollView View { get { return scrollView != null ? scrollView : (scrollView = NGUITools.FindInParents<UIScrollView>(gameObject)); } }
	void OnPress(bool pressed) { if (enabled && View != null) View.Press(pressed); }
	void OnDrag(Vector2 delta) { if (enabled && View != null) View.Drag(delta); }
	void OnScroll(float delta) { if (enabled && View != null) View.Scroll(delta); }
}

/// <summary>Centres the scroll view (on its parents) on one of this object's children.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);
	public float springStrength = 8f;
	public float nextPageThreshold;
	public OnCenterCallback onCenter;
	public GameObject centeredObject { get; private set; }

	/// <summary>Centres on the child nearest to the middle of the view.</summary>
	public void Recenter()
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		Vector2 centre = Centre(sv);
		Transform best = null;
		float bestDist = float.MaxValue;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeInHierarchy) continue;
			Vector3 o = sv != null ? sv.transform.InverseTransformPoint(t.position) : t.localPosition;
			float d = (new Vector2(o.x, o.y) - centre).sqrMagnitude;
			if (d < bestDist) { bestDist = d; best = t; }
		}
		if (best != null) CenterOn(best);
	}
	/// <summary>Moves the scroll view so that target sits at the middle of its view, and reports it.</summary>
	public void CenterOn(Transform target)
	{
		if (target == null) return;
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (sv != null)
		{
			Vector3 o = sv.transform.InverseTransformPoint(target.position);
			Vector2 centre = Centre(sv);
			sv.MoveRelative(new Vector3(centre.x - o.x, centre.y - o.y, 0f));
		}
		centeredObject = target.gameObject;
		onCenter?.Invoke(centeredObject);
	}
	/// <summary>The middle of the view, in the scroll view's own space (the clip area plus how far the content moved).</summary>
	static Vector2 Centre(UIScrollView sv)
	{
		UIPanel p = sv != null ? sv.panel : null;
		if (p == null) return Vector2.zero;
		Vector2 c = p.clipping != UIPanel.Clipping.None ? new Vector2(p.baseClipRegion.x, p.baseClipRegion.y) : Vector2.zero;
		return c + p.clipOffset;
	}
}

/// <summary>Lays its children one itemSize apart along the scroll view's axis.</summary>
public class UIWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);
	public int itemSize = 100;
	public bool cullContent = true;
	public int minIndex;
	public int maxIndex;
	public OnInitializeItem onInitializeItem;

	protected virtual void Start() { SortBasedOnScrollMovement(); }
	public void SortBasedOnScrollMovement()
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		bool horizontal = sv == null || sv.movement == UIScrollView.Movement.Horizontal;
		var list = new List<Transform>();
		foreach (Transform t in transform) list.Add(t);
		list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		for (int i = 0; i < list.Count; i++)
		{
			list[i].localPosition = horizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
			onInitializeItem?.Invoke(list[i].gameObject, i, i);
		}
	}
}
