// Stand-in for NGUI's tweens: UITweener (a behaviour that moves a value from 'from' to 'to' over the stand-in's time,
// once, looping or ping-ponging, then runs onFinished), TweenAlpha, TweenScale, TweenPosition, TweenColor, and
// UIPlayTween (plays the tweens of one group on a target and runs its onFinished when they are all done).
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop, PingPong }

	/// <summary>The tweener whose onFinished is running.</summary>
	public static UITweener current;

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public bool steeperCurves;
	public int tweenGroup;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool _started;
	float _startTime;
	float _factor;
	float _step = 1f;   // +1 forward, -1 reverse

	float amountPerDelta { get { return (duration > 0f ? 1f / duration : 1000f) * _step; } }
	public float tweenFactor { get { return _factor; } set { _factor = Mathf.Clamp01(value); } }
	public Direction direction { get { return _step < 0f ? Direction.Reverse : Direction.Forward; } }

	protected virtual void OnDisable() { _started = false; }

	protected virtual void Update()
	{
		float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? RealTime.time : Time.time;
		if (!_started) { _started = true; _startTime = time + delay; delta = 0f; }
		if (time < _startTime) return;
		_factor += amountPerDelta * delta;
		if (style == Style.Loop)
		{
			if (_factor > 1f || _factor < 0f) _factor -= Mathf.Floor(_factor);
		}
		else if (style == Style.PingPong)
		{
			if (_factor > 1f) { _factor = 1f - (_factor - Mathf.Floor(_factor)); _step = -_step; }
			else if (_factor < 0f) { _factor = -_factor; _factor -= Mathf.Floor(_factor); _step = -_step; }
		}
		if (style == Style.Once && (duration == 0f || _factor > 1f || _factor < 0f))
		{
			_factor = Mathf.Clamp01(_factor);
			Sample(_factor, true);
			enabled = false;
			Finish();
		}
		else Sample(_factor, false);
	}

	void Finish()
	{
		if (current == this) return;
		UITweener before = current;
		current = this;
		EventDelegate.Execute(onFinished);
		current = before;
	}

	/// <summary>Puts the tween at factor (0 = from, 1 = to) through its easing and curve.</summary>
	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		const float pi2 = Mathf.PI * 2f;
		switch (method)
		{
			case Method.EaseIn:
				val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
				if (steeperCurves) val *= val;
				break;
			case Method.EaseOut:
				val = Mathf.Sin(0.5f * Mathf.PI * val);
				if (steeperCurves) { val = 1f - val; val = 1f - val * val; }
				break;
			case Method.EaseInOut:
				val = val - Mathf.Sin(val * pi2) / pi2;
				if (steeperCurves) { val = val * 2f - 1f; float sign = Mathf.Sign(val); val = 1f - Mathf.Abs(val); val = 1f - val * val; val = sign * val * 0.5f + 0.5f; }
				break;
			case Method.BounceIn: val = 1f - Bounce(1f - val); break;
			case Method.BounceOut: val = Bounce(val); break;
		}
		if (animationCurve != null && animationCurve.length > 0) val = animationCurve.Evaluate(val);
		OnUpdate(val, isFinished);
	}
	/// <summary>A ball dropped on the floor: four arcs of falling height.</summary>
	static float Bounce(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }
	public void Toggle() { Play(_step < 0f); }
	/// <summary>Plays from where the tween is, towards 'to' (forward) or 'from'.</summary>
	public void Play(bool forward)
	{
		_step = forward ? 1f : -1f;
		if (!enabled) _started = false;
		enabled = true;
	}
	/// <summary>Back to the start of the current direction, showing that value.</summary>
	public void ResetToBeginning()
	{
		_started = false;
		_factor = _step < 0f ? 1f : 0f;
		Sample(_factor, false);
	}

	public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }
	public void SetOnFinished(EventDelegate del) { EventDelegate.Set(onFinished, del); }
	public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }
	public void AddOnFinished(EventDelegate del) { EventDelegate.Add(onFinished, del); }
	public void RemoveOnFinished(EventDelegate del) { EventDelegate.Remove(onFinished, del); }

	/// <summary>Starts (or restarts) a tween of type T on go, of group 0, running forward once over duration.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = null;
		foreach (T t in go.GetComponents<T>()) if (t.tweenGroup == 0) { comp = t; break; }
		if (comp == null) comp = go.AddComponent<T>();
		comp._started = false;
		comp.duration = duration;
		comp._factor = 0f;
		comp._step = 1f;
		comp.style = Style.Once;
		comp.method = Method.Linear;
		comp.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
		comp.onFinished.Clear();
		comp.enabled = true;
		return comp;
	}
	/// <summary>A tween begun with no duration jumps to its end at once.</summary>
	protected static T EndIfInstant<T>(T comp) where T : UITweener
	{
		if (comp.duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}

/// <summary>Fades the UIRect (widget or panel) on its object; without one it keeps the value itself.</summary>
public class TweenAlpha : UITweener
{
	[Range(0f, 1f)] public float from = 1f;
	[Range(0f, 1f)] public float to = 1f;
	float _own = 1f;
	UIRect Rect { get { return NGUITools.Find<UIRect>(gameObject); } }
	public float value
	{
		get { UIRect r = Rect; return r != null ? r.alpha : _own; }
		set { UIRect r = Rect; if (r != null) r.alpha = value; _own = value; }
	}
	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		return EndIfInstant(comp);
	}
}

/// <summary>Moves its object's local (or world) position.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace;
	public Vector3 value
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
	}
	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }
	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos) { return Begin(go, duration, pos, false); }
	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.worldSpace = worldSpace;
		comp.from = comp.value;
		comp.to = pos;
		return EndIfInstant(comp);
	}
}

/// <summary>Scales its object.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }
	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }
	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		return EndIfInstant(comp);
	}
}

/// <summary>Tints the widget on its object; without one it keeps the value itself.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;
	Color _own = Color.white;
	public Color value
	{
		get { UIWidget w = NGUITools.Find<UIWidget>(gameObject); return w != null ? w.color : _own; }
		set { UIWidget w = NGUITools.Find<UIWidget>(gameObject); if (w != null) w.color = value; _own = value; }
	}
	protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }
	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		return EndIfInstant(comp);
	}
}

/// <summary>Plays the tweens of one group on a target (on click, or when the game calls Play) and runs
/// onFinished once all of them have finished.</summary>
public class UIPlayTween : MonoBehaviour
{
	public static UIPlayTween current;
	public GameObject tweenTarget;
	public int tweenGroup;
	public Trigger trigger = Trigger.OnClick;
	public Direction playDirection = Direction.Forward;
	public bool resetOnPlay;
	public bool resetIfDisabled;
	public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
	public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;
	public bool includeChildren;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	readonly List<UITweener> _running = new List<UITweener>();
	bool _forward;

	void OnClick() { if (enabled && trigger == Trigger.OnClick) Play(true); }
	void OnDoubleClick() { if (enabled && trigger == Trigger.OnDoubleClick) Play(true); }
	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		if (trigger == Trigger.OnPress) Play(isPressed);
		else if (isPressed ? trigger == Trigger.OnPressTrue : trigger == Trigger.OnPressFalse) Play(true);
	}

	/// <summary>Plays the group's tweens; false when the target had none to play.</summary>
	public bool Play(bool forward)
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		if (!go.activeInHierarchy)
		{
			if (ifDisabledOnPlay != EnableCondition.EnableThenPlay) return false;
			for (Transform t = go.transform; t != null; t = t.parent) t.gameObject.SetActive(true);
		}
		UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>(true) : go.GetComponents<UITweener>();
		Direction dir = forward ? playDirection : (Direction)(-(int)playDirection);
		_running.Clear();
		_forward = forward;
		foreach (UITweener tw in tweens)
		{
			if (tw.tweenGroup != tweenGroup) continue;
			bool playForward = dir == Direction.Toggle ? tw.direction != Direction.Forward : dir == Direction.Forward;
			bool reset = resetOnPlay || (resetIfDisabled && !tw.enabled);
			tw.Play(playForward);
			if (reset) tw.ResetToBeginning();
			_running.Add(tw);
			EventDelegate.Add(tw.onFinished, OnTweenFinished, true);
		}
		return _running.Count > 0;
	}

	void OnTweenFinished()
	{
		UITweener tw = UITweener.current;
		if (tw == null || !_running.Remove(tw) || _running.Count > 0) return;
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		UIPlayTween before = current;
		current = this;
		EventDelegate.Execute(onFinished);
		current = before;
		if ((disableWhenFinished == DisableCondition.DisableAfterForward && _forward) || (disableWhenFinished == DisableCondition.DisableAfterReverse && !_forward))
			go.SetActive(false);
	}
}
