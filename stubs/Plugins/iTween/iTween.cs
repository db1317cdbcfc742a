// Stand-in for iTween: MoveTo/MoveBy/ScaleTo/ValueTo/ShakePosition/Stop/Hash with the hashtable arguments the game
// passes (x/y/z, position/scale, path, islocal, movetopath, time, delay, easetype, looptype, oncomplete(target/params),
// onupdate(target/params); keys in any case). Each tween is an iTween component added to the target GameObject whose
// Update moves it by Time.deltaTime; callbacks go out by SendMessage. Draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInQuad, easeOutQuad, easeOutCubic, spring }
	public enum LoopType { none, loop, pingPong }

	// The argument tables of the tweens now running.
	public static List<Hashtable> tweens = new List<Hashtable>();

	public bool isRunning;
	public string type, method;

	Hashtable _args;
	float _time = 1f, _delay, _elapsed;
	EaseType _ease = EaseType.easeOutQuad;
	LoopType _loop;
	bool _local, _started, _reverse, _disposed;
	Vector3 _from, _to;
	Vector3[] _path;
	float _fromValue, _toValue, _value;

	public static Hashtable Hash(params object[] args)
	{
		var h = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "move", "by"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value", "to"); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, "shake", "position"); }

	public static void Stop(GameObject target) { Stop(target, ""); }

	// Stops the target's tweens whose type (or type+method, e.g. "move", "moveto") begins with `type`.
	public static void Stop(GameObject target, string type)
	{
		if (target == null) return;
		string want = (type ?? "").ToLowerInvariant();
		foreach (var t in target.GetComponents<iTween>())
			if (!t._disposed && (t.type + t.method).StartsWith(want, StringComparison.Ordinal)) t.Dispose();
	}

	static void Launch(GameObject target, Hashtable args, string type, string method)
	{
		if (target == null) return;
		var a = new Hashtable();
		foreach (DictionaryEntry e in args) a[e.Key.ToString().ToLowerInvariant()] = e.Value;
		if (type != "value") Stop(target, type);	// a new move/scale/shake replaces the running one
		var t = target.AddComponent<iTween>();
		t.type = type; t.method = method; t._args = a;
		if (a.ContainsKey("time")) t._time = Convert.ToSingle(a["time"]);
		if (a.ContainsKey("delay")) t._delay = Convert.ToSingle(a["delay"]);
		if (a.ContainsKey("easetype")) t._ease = ToEnum<EaseType>(a["easetype"]);
		if (a.ContainsKey("looptype")) t._loop = ToEnum<LoopType>(a["looptype"]);
		if (a.ContainsKey("islocal")) t._local = Convert.ToBoolean(a["islocal"]);
		t.isRunning = true;
		tweens.Add(a);
	}

	static T ToEnum<T>(object v) where T : struct
	{
		if (v is T e) return e;
		return (T)Enum.Parse(typeof(T), v.ToString(), true);
	}

	float Arg(string key, float fallback) { return _args.ContainsKey(key) ? Convert.ToSingle(_args[key]) : fallback; }

	Vector3 Position { get { return _local ? transform.localPosition : transform.position; } set { if (_local) transform.localPosition = value; else transform.position = value; } }

	void Begin()
	{
		switch (type) {
		case "move":
			_from = Position;
			if (method == "by") {
				var by = new Vector3(Arg("x", 0f), Arg("y", 0f), Arg("z", 0f));
				if (_args["amount"] is Vector3 amount) by = amount;
				_local = false;
				_from = transform.position;
				_to = _from + transform.rotation * by;	// moves along the object's own axes
			} else if (_args.ContainsKey("path")) {
				var nodes = new List<Vector3>();
				if (_args["path"] is Vector3[] vs) nodes.AddRange(vs);
				else if (_args["path"] is Transform[] ts) foreach (var tr in ts) nodes.Add(_local ? tr.localPosition : tr.position);
				bool moveToPath = !_args.ContainsKey("movetopath") || Convert.ToBoolean(_args["movetopath"]);
				if (moveToPath && nodes.Count > 0 && nodes[0] != _from) nodes.Insert(0, _from);
				_path = nodes.ToArray();
			} else {
				_to = _args["position"] is Vector3 p ? p : _args["position"] is Transform pt ? (_local ? pt.localPosition : pt.position) : _from;
				_to = new Vector3(Arg("x", _to.x), Arg("y", _to.y), Arg("z", _to.z));
			}
			break;
		case "scale":
			_from = transform.localScale;
			_to = _args["scale"] is Vector3 s ? s : _args["scale"] is Transform st ? st.localScale : _from;
			_to = new Vector3(Arg("x", _to.x), Arg("y", _to.y), Arg("z", _to.z));
			break;
		case "shake":
			_from = Position;
			_to = _args["amount"] is Vector3 sa ? sa : new Vector3(Arg("x", 0f), Arg("y", 0f), Arg("z", 0f));
			break;
		case "value":
			_fromValue = Arg("from", 0f); _toValue = Arg("to", 0f);
			break;
		}
	}

	void Update()
	{
		if (!isRunning) return;
		float dt = Time.deltaTime;
		if (_delay > 0f) { _delay -= dt; if (_delay > 0f) return; dt = -_delay; _delay = 0f; }
		if (!_started) { _started = true; Begin(); }
		_elapsed += dt;
		float raw = _time <= 0f ? 1f : Mathf.Clamp01(_elapsed / _time);
		Apply(raw);
		Callback("onupdate", type == "value" ? (object)_value : _args["onupdateparams"]);
		if (raw < 1f) return;
		switch (_loop) {
		case LoopType.loop: _elapsed = 0f; break;
		case LoopType.pingPong: _elapsed = 0f; _reverse = !_reverse; break;
		default:
			Dispose();
			Callback("oncomplete", _args["oncompleteparams"]);
			break;
		}
	}

	void Apply(float raw)
	{
		float t = _reverse ? 1f - raw : raw;
		float e = Ease(_ease, t);
		switch (type) {
		case "move":
			if (_path != null) { if (_path.Length > 0) Position = OnPath(_path, e); }
			else Position = _from + (_to - _from) * e;
			break;
		case "scale": transform.localScale = _from + (_to - _from) * e; break;
		case "shake":
			if (raw >= 1f) { Position = _from; break; }
			float fade = 1f - raw;
			Position = _from + new Vector3(UnityEngine.Random.Range(-_to.x, _to.x), UnityEngine.Random.Range(-_to.y, _to.y), UnityEngine.Random.Range(-_to.z, _to.z)) * fade;
			break;
		case "value": _value = _fromValue + (_toValue - _fromValue) * e; break;
		}
	}

	// A point on the Catmull-Rom curve through the nodes (t from 0 to 1, each span the same share of t).
	static Vector3 OnPath(Vector3[] p, float t)
	{
		int n = p.Length;
		if (n == 1) return p[0];
		float f = Mathf.Clamp(t, 0f, 1f) * (n - 1);
		int i = Mathf.Min((int)f, n - 2);
		float u = f - i;
		Vector3 p0 = p[Mathf.Max(i - 1, 0)], p1 = p[i], p2 = p[i + 1], p3 = p[Mathf.Min(i + 2, n - 1)];
		return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
	}

	static float Ease(EaseType ease, float t)
	{
		switch (ease) {
		case EaseType.easeInQuad: return t * t;
		case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
		case EaseType.easeOutCubic: { float r = 1f - t; return 1f - r * r * r; }
		case EaseType.spring: return 1f - Mathf.Cos(3f * Mathf.PI * t) * Mathf.Exp(-5f * t) * (1f - t);	// overshoots, then settles on 1
		default: return t;
		}
	}

	void Callback(string key, object param)
	{
		if (!(_args[key] is string name) || name.Length == 0) return;
		var target = _args[key + "target"] as GameObject;
		if (target == null) target = gameObject;
		target.SendMessage(name, param, SendMessageOptions.DontRequireReceiver);
	}

	void Dispose()
	{
		_disposed = true;
		isRunning = false;
		tweens.Remove(_args);
		Destroy(this);
	}
}
