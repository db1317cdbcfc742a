// Stand-in for NGUI's UICamera: the touch dispatcher. Nothing is rendered or ray-cast; the start (or a test)
// names the touched object, and UICamera sends it OnPress/OnClick/OnDrag... by SendMessage as NGUI does, keeping
// the current touch, the hovered and the selected object. fallThrough receives the touches that hit nothing.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>One finger (or the mouse) on the screen.</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;
		public float pressTime;
		public float clickTime;
		public bool dragStarted;
		public bool isOverUI { get { return current != null && current != fallThrough; } }
	}

	public static readonly List<UICamera> list = new List<UICamera>();
	/// <summary>Receives every event whose touch hit no object.</summary>
	public static GameObject fallThrough;
	/// <summary>Receives a copy of every event.</summary>
	public static GameObject genericEventHandler;
	public static UICamera current;
	public static MouseOrTouch currentTouch;
	public static int currentTouchID = -100;
	public static Vector2 lastTouchPosition;
	public static GameObject hoveredObject;
	public static bool isDragging;
	public static int touchCount { get { return currentTouch != null ? 1 : 0; } }
	static GameObject _selected;

	public bool useTouch = true;
	public bool useMouse = true;
	public float clickDragThreshold = 40f;

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }

	/// <summary>The object that has the focus (for keys and inputs); changing it sends OnSelect(false/true).</summary>
	public static GameObject selectedObject
	{
		get { return _selected; }
		set
		{
			if (_selected == value) return;
			GameObject before = _selected;
			_selected = value;
			if (before != null) Notify(before, "OnSelect", false);
			if (value != null) Notify(value, "OnSelect", true);
		}
	}

	/// <summary>Sends funcName to go (active ones only) and to the generic handler, as NGUI's events travel.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy)
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		if (genericEventHandler != null && genericEventHandler != go && genericEventHandler.activeInHierarchy)
			genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>The object a touch on go reaches: go itself, or fallThrough when go is null or hidden, or its collider is off
	/// (the ray passes over it).</summary>
	public static GameObject Hit(GameObject go)
	{
		bool reached = go != null && go.activeInHierarchy && (go.GetComponents<Collider>().Length == 0 || go.GetComponents<Collider>().Any(c => c.enabled));
		return reached ? go : fallThrough != null && fallThrough.activeInHierarchy ? fallThrough : null;
	}

	static void Begin(GameObject go, Vector2 pos)
	{
		current = list.Count > 0 ? list[0] : null;
		currentTouchID = -1;
		currentTouch = new MouseOrTouch { pos = pos, lastPos = pos, current = go, pressed = go, pressTime = RealTime.time };
		lastTouchPosition = pos;
		hoveredObject = go;
	}
	static void End()
	{
		currentTouch = null;
		currentTouchID = -100;
		isDragging = false;
	}

	/// <summary>Presses (or releases) go as a finger would: OnPress(state), and on press the object becomes selected.</summary>
	public static bool Press(GameObject go, bool state)
	{
		GameObject target = Hit(go);
		if (target == null) return false;
		bool own = currentTouch == null;
		if (own) Begin(target, lastTouchPosition);
		if (state) selectedObject = target;
		Notify(target, "OnPress", state);
		if (own) End();
		return true;
	}

	/// <summary>A tap on go as NGUI's camera would see it: OnPress(true), OnPress(false), OnClick.
	/// UIButton, UIToggle, UIEventTrigger, UIEventListener and UIPlayTween run their delegates from these messages.
	/// A null or hidden go is a tap on nothing (fallThrough gets it). False when nothing received the tap.</summary>
	public static bool Tap(GameObject go)
	{
		GameObject target = Hit(go);
		if (target == null) return false;
		Begin(target, lastTouchPosition);
		try
		{
			selectedObject = target;
			Notify(target, "OnPress", true);
			Notify(target, "OnPress", false);
			currentTouch.clickTime = RealTime.time;
			Notify(target, "OnClick", null);
		}
		finally { End(); }
		return true;
	}

	/// <summary>A drag that starts on go and moves by delta: OnPress(true), OnDragStart, OnDrag(delta), then on
	/// release OnDragEnd and OnPress(false); the object under the finger at the end (dropOn) gets OnDrop(go).</summary>
	public static bool Drag(GameObject go, Vector2 delta, GameObject dropOn = null)
	{
		GameObject target = Hit(go);
		if (target == null) return false;
		Begin(target, lastTouchPosition);
		try
		{
			selectedObject = target;
			Notify(target, "OnPress", true);
			isDragging = true;
			currentTouch.dragged = target;
			currentTouch.dragStarted = true;
			Notify(target, "OnDragStart", null);
			currentTouch.delta = delta;
			currentTouch.totalDelta = delta;
			currentTouch.pos += delta;
			lastTouchPosition = currentTouch.pos;
			Notify(target, "OnDrag", delta);
			hoveredObject = currentTouch.current = dropOn;
			if (dropOn != null && dropOn != target) Notify(dropOn, "OnDrop", target);
			Notify(target, "OnDragEnd", null);
			isDragging = false;
			Notify(target, "OnPress", false);
		}
		finally { End(); }
		return true;
	}
}
