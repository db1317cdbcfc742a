// Stand-in for NGUI's controls: UIButton, UIToggle, UIInput, UIPopupList, UIProgressBar, UISlider, UIScrollBar,
// UIEventTrigger, UIEventListener and UIDragDropItem. They keep their values and run their delegates when
// UICamera sends them a touch (OnPress, OnClick, OnDrag...) or when the game sets them; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	/// <summary>The button whose onClick is running.</summary>
	public static UIButton current;
	public GameObject tweenTarget;
	public bool dragHighlight;
	public Color disabledColor = Color.grey;
	public string hoverSprite, pressedSprite, disabledSprite;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	[SerializeField] protected string mNormalSprite;

	/// <summary>Whether a touch runs onClick: the behaviour is enabled and its collider on (a button without one is the behaviour).
	/// Switching it sets the collider (the UI camera passes over an object whose collider is off), else the behaviour.</summary>
	public virtual bool isEnabled
	{
		get { Collider col = GetComponent<Collider>(); return enabled && (col == null || col.enabled); }
		set
		{
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value; else enabled = value;
			UISprite sp = Target;
			if (sp != null && !string.IsNullOrEmpty(value ? mNormalSprite : disabledSprite)) sp.spriteName = value ? mNormalSprite : disabledSprite;
		}
	}
	/// <summary>The sprite shown when the button is idle: set on the target sprite at once.</summary>
	public string normalSprite
	{
		get { if (mNormalSprite == null) { UISprite sp = Target; if (sp != null) mNormalSprite = sp.spriteName; } return mNormalSprite; }
		set { mNormalSprite = value; UISprite sp = Target; if (sp != null && isEnabled) sp.spriteName = value; }
	}
	UISprite Target { get { return NGUITools.Find<UISprite>(tweenTarget != null ? tweenTarget : gameObject); } }

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
	public virtual void SetState(int state, bool immediate) { }
}

public class UIToggle : MonoBehaviour
{
	/// <summary>Every enabled toggle, for groups.</summary>
	public static readonly List<UIToggle> list = new List<UIToggle>();
	/// <summary>The toggle whose onChange is running.</summary>
	public static UIToggle current;
	public int group;
	public UIWidget activeSprite;
	public bool startsActive;
	public bool optionCanBeNone;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] bool mIsActive;
	bool _started;

	/// <summary>The state; set before the toggle's Start, it is the state the toggle starts in (Start sets it and runs onChange).</summary>
	public bool value { get { return _started ? mIsActive : startsActive; } set { if (_started) Set(value); else startsActive = value; } }

	void Awake() { _started = false; }	// a copy of a started toggle starts afresh
	void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	void OnDisable() { list.Remove(this); }
	void Start() { _started = true; if (startsActive && !mIsActive) Set(true); }
	void OnClick() { if (enabled) value = !value; }

	/// <summary>Changes the state: others of the group turn off, and onChange runs.</summary>
	public void Set(bool state, bool notify = true) { Set(state, notify, false); }
	void Set(bool state, bool notify, bool byGroup)
	{
		if (!state && !byGroup && !optionCanBeNone && group != 0 && mIsActive)
		{
			bool otherOn = false;
			foreach (UIToggle t in list) if (t != this && t.group == group && t.mIsActive) otherOn = true;
			if (!otherOn) return;
		}
		if (mIsActive == state) return;
		if (state && group != 0)
			foreach (UIToggle t in list.ToArray()) if (t != this && t.group == group && t.mIsActive) t.Set(false, notify, true);
		mIsActive = state;
		if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
		if (!notify) return;
		UIToggle before = current;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = before; }
	}
	public static UIToggle GetActiveToggle(int group)
	{
		foreach (UIToggle t in list) if (t.group == group && t.mIsActive) return t;
		return null;
	}
}

public class UIInput : MonoBehaviour
{
	public enum InputType { Standard, AutoCorrect, Password }
	public enum Validation { None, Integer, Float, Alphanumeric, Username, Name, Filename }
	/// <summary>The input whose onSubmit/onChange is running.</summary>
	public static UIInput current;
	/// <summary>The input that has the keyboard (touched last).</summary>
	public static UIInput selection;
	public UILabel label;
	public InputType inputType = InputType.Standard;
	public Validation validation = Validation.None;
	public int characterLimit;
	public string defaultText = "";
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] protected string mValue = "";

	/// <summary>The text; setting it cuts it to characterLimit, shows it on the label and runs onChange when it changed.</summary>
	public string value
	{
		get { return mValue; }
		set
		{
			string v = value ?? "";
			if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
			if (v == mValue) { UpdateLabel(); return; }
			mValue = v;
			UpdateLabel();
			UIInput before = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = before; }
		}
	}
	public bool isSelected { get { return selection == this; } set { if (value) selection = this; else if (selection == this) selection = null; } }
	void Start() { UpdateLabel(); }
	void OnClick() { if (enabled) isSelected = true; }
	void UpdateLabel()
	{
		if (label == null) return;
		string shown = string.IsNullOrEmpty(mValue) ? defaultText : inputType == InputType.Password ? new string('*', mValue.Length) : mValue;
		label.text = shown;
	}
	/// <summary>The player pressed return: onSubmit runs.</summary>
	public void Submit()
	{
		UIInput before = current;
		current = this;
		try { EventDelegate.Execute(onSubmit); }
		finally { current = before; }
	}
	public void RemoveFocus() { isSelected = false; }
}

public class UIPopupList : MonoBehaviour
{
	public static UIPopupList current;
	public List<string> items = new List<string>();
	public List<object> itemData = new List<object>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] string mSelectedItem;

	/// <summary>The chosen item; setting it runs onChange when it changed.</summary>
	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			UIPopupList before = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = before; }
		}
	}
	public object data { get { int i = items.IndexOf(mSelectedItem); return i >= 0 && i < itemData.Count ? itemData[i] : null; } }
	public void AddItem(string text) { items.Add(text); itemData.Add(null); }
	public void Clear() { items.Clear(); itemData.Clear(); }
}

public class UIProgressBar : MonoBehaviour
{
	public enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
	public static UIProgressBar current;
	public FillDirection fillDirection = FillDirection.LeftToRight;
	public int numberOfSteps;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] protected UIWidget mFG;
	[SerializeField] protected UIWidget mBG;
	[SerializeField] protected float mValue = 1f;

	/// <summary>The bar's fill, 0 to 1; setting it runs onChange when it changed.</summary>
	public float value
	{
		get { return numberOfSteps > 1 ? Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			float before = this.value;
			mValue = v;
			if (before == this.value) return;
			OnValueChanged();
			UIProgressBar prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}
	public float alpha { get { return mFG != null ? mFG.alpha : 1f; } set { if (mFG != null) mFG.alpha = value; if (mBG != null) mBG.alpha = value; } }
	/// <summary>The filled part (grown blank on a placeholder).</summary>
	public UIWidget foregroundWidget { get { return mFG ?? (mFG = Parts.Blank<UIWidget>(this, "Foreground")); } set { mFG = value; } }
	public UIWidget backgroundWidget { get { return mBG ?? (mBG = Parts.Blank<UIWidget>(this, "Background")); } set { mBG = value; } }
	protected virtual void OnValueChanged() { }
}

public class UISlider : UIProgressBar { }

public class UIScrollBar : UIProgressBar
{
	[SerializeField] protected float mSize = 1f;
	/// <summary>The part of the content that is in view, 0 to 1.</summary>
	public float barSize { get { return mSize; } set { mSize = Mathf.Clamp01(value); } }
}

public class UIEventTrigger : MonoBehaviour
{
	/// <summary>The trigger whose delegates are running.</summary>
	public static UIEventTrigger current;
	public List<EventDelegate> onHoverOver = new List<EventDelegate>();
	public List<EventDelegate> onHoverOut = new List<EventDelegate>();
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
	public List<EventDelegate> onSelect = new List<EventDelegate>();
	public List<EventDelegate> onDeselect = new List<EventDelegate>();
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onDoubleClick = new List<EventDelegate>();
	public List<EventDelegate> onDragStart = new List<EventDelegate>();
	public List<EventDelegate> onDragEnd = new List<EventDelegate>();
	public List<EventDelegate> onDrag = new List<EventDelegate>();

	void Run(List<EventDelegate> list)
	{
		if (current != null || !enabled) return;
		current = this;
		try { EventDelegate.Execute(list); }
		finally { current = null; }
	}
	void OnHover(bool isOver) { Run(isOver ? onHoverOver : onHoverOut); }
	void OnPress(bool pressed) { Run(pressed ? onPress : onRelease); }
	void OnSelect(bool selected) { Run(selected ? onSelect : onDeselect); }
	void OnClick() { Run(onClick); }
	void OnDoubleClick() { Run(onDoubleClick); }
	void OnDragStart() { Run(onDragStart); }
	void OnDragEnd() { Run(onDragEnd); }
	void OnDrag(Vector2 delta) { Run(onDrag); }
}

/// <summary>Plain C# callbacks for the touch events of one object; Get hands back (or adds) the object's listener.</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void FloatDelegate(GameObject go, float delta);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);
	public delegate void ObjectDelegate(GameObject go, GameObject obj);
	public delegate void KeyCodeDelegate(GameObject go, KeyCode key);

	public object parameter;
	public VoidDelegate onSubmit, onClick, onDoubleClick, onDragStart, onDragEnd, onDragOver, onDragOut;
	public BoolDelegate onHover, onPress, onSelect;
	public FloatDelegate onScroll;
	public VectorDelegate onDrag;
	public ObjectDelegate onDrop;
	public KeyCodeDelegate onKey;

	void OnSubmit() { onSubmit?.Invoke(gameObject); }
	void OnClick() { onClick?.Invoke(gameObject); }
	void OnDoubleClick() { onDoubleClick?.Invoke(gameObject); }
	void OnHover(bool isOver) { onHover?.Invoke(gameObject, isOver); }
	void OnPress(bool isPressed) { onPress?.Invoke(gameObject, isPressed); }
	void OnSelect(bool selected) { onSelect?.Invoke(gameObject, selected); }
	void OnScroll(float delta) { onScroll?.Invoke(gameObject, delta); }
	void OnDragStart() { onDragStart?.Invoke(gameObject); }
	void OnDrag(Vector2 delta) { onDrag?.Invoke(gameObject, delta); }
	void OnDragOver() { onDragOver?.Invoke(gameObject); }
	void OnDragOut() { onDragOut?.Invoke(gameObject); }
	void OnDragEnd() { onDragEnd?.Invoke(gameObject); }
	void OnDrop(GameObject go) { onDrop?.Invoke(gameObject, go); }
	void OnKey(KeyCode key) { onKey?.Invoke(gameObject, key); }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = NGUITools.Find<UIEventListener>(go);
		return listener != null ? listener : go.AddComponent<UIEventListener>();
	}
}

/// <summary>An object the player can drag: it follows the drag along its restriction.</summary>
public class UIDragDropItem : MonoBehaviour
{
	public enum Restriction { None, Horizontal, Vertical, PressAndHold }
	public Restriction restriction = Restriction.None;
	public bool cloneOnDrag;
	public float pressAndHoldDelay = 1f;
	public bool interactable = true;
	protected bool mDragging;
	protected Transform mParent;

	protected virtual void OnDragStart()
	{
		if (!interactable || !enabled) return;
		mDragging = true;
		mParent = transform.parent;
		StartDragging();
	}
	protected virtual void StartDragging() { }
	protected virtual void OnDrag(Vector2 delta)
	{
		if (!mDragging) return;
		if (restriction == Restriction.Horizontal) delta.y = 0f;
		else if (restriction == Restriction.Vertical) delta.x = 0f;
		transform.localPosition += new Vector3(delta.x, delta.y, 0f);
	}
	protected virtual void OnDragEnd()
	{
		if (!mDragging) return;
		mDragging = false;
		OnDragDropRelease(UICamera.hoveredObject != gameObject ? UICamera.hoveredObject : null);
	}
	/// <summary>Dropped on surface (null when on nothing; UICamera has sent the surface OnDrop).</summary>
	protected virtual void OnDragDropRelease(GameObject surface) { }
}

/// <summary>The parts that an NGUI control holds: on a placeholder (editor-made art) a missing one is grown blank.</summary>
static class Parts
{
	public static T Blank<T>(Component owner, string name) where T : Component
	{
		if (owner == null || owner.gameObject == null || !owner.gameObject.isPlaceholder) return null;
		var go = new GameObject(name) { isPlaceholder = true, layer = owner.gameObject.layer };
		go.transform.SetParent(owner.transform, false);
		return go.AddComponent<T>();
	}
}
