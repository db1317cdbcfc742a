// Stand-in for Unity's Animation, Animator, AnimationClip/State, AnimationCurve/Keyframe and ParticleSystem:
// they keep their state (what plays, parameters, since when) and nothing is drawn; a clip or state ends after its length,
// a particle system after its duration unless it loops. AnimationCurve.Evaluate really interpolates (Hermite, as Unity).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	[Serializable]
	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
		public int tangentMode { get; set; }
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; tangentMode = 0; }
	}

	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> _keys = new List<Keyframe>();
		public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
		public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;
		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public Keyframe[] keys { get => _keys.ToArray(); set { _keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToList(); } }
		public int length => _keys.Count;
		public Keyframe this[int index] => _keys[index];
		public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
		public int AddKey(Keyframe key)
		{
			if (_keys.Any(k => k.time == key.time)) return -1;
			int i = _keys.FindIndex(k => k.time > key.time); if (i < 0) i = _keys.Count;
			_keys.Insert(i, key); return i;
		}
		public int MoveKey(int index, Keyframe key) { _keys.RemoveAt(index); return AddKey(key); }
		public void RemoveKey(int index) { _keys.RemoveAt(index); }
		public void SmoothTangents(int index, float weight) { }

		public float Evaluate(float time)
		{
			int n = _keys.Count;
			if (n == 0) return 0f;
			if (n == 1) return _keys[0].value;
			float t0 = _keys[0].time, t1 = _keys[n - 1].time, len = t1 - t0;
			if (time < t0) time = Wrap(preWrapMode, time, t0, len);
			else if (time > t1) time = Wrap(postWrapMode, time, t0, len);
			if (time <= t0) return _keys[0].value;
			if (time >= t1) return _keys[n - 1].value;
			int i = 0; while (i < n - 2 && time > _keys[i + 1].time) i++;
			var a = _keys[i]; var b = _keys[i + 1];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * a.outTangent * dt + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * b.inTangent * dt;
		}
		static float Wrap(WrapMode mode, float time, float start, float len)
		{
			if (len <= 0f) return start;
			if (mode == WrapMode.Loop) return start + Mathf.Repeat(time - start, len);
			if (mode == WrapMode.PingPong) return start + Mathf.PingPong(time - start, len);
			return time;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tan = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tan), new Keyframe(timeEnd, valueEnd, tan, 0f));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) => new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => new AnimationCurve(new Keyframe(timeStart, value, 0f, 0f), new Keyframe(timeEnd, value, 0f, 0f));
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
		public float frameRate { get; set; } = 60f;
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; } = true;
		public bool empty => length <= 0f;
		public void SampleAnimation(GameObject go, float time) { }
	}

	public class AnimationState
	{
		internal float _startTime;
		internal bool _playing;
		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public bool enabled { get => _playing; set => _playing = value; }
		public float weight { get; set; } = 1f;
		public float speed { get; set; } = 1f;
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length => clip != null ? clip.length : 0f;
		public float time { get => _playing ? (Time.time - _startTime) * speed : 0f; set => _startTime = Time.time - (speed != 0f ? value / speed : 0f); }
		public float normalizedTime { get => length > 0f ? time / length : 1f; set => time = value * length; }
		internal bool Running => _playing && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever || (clip != null && (clip.wrapMode == WrapMode.Loop || clip.wrapMode == WrapMode.PingPong)) || (Time.time - _startTime) * Mathf.Abs(speed) < length);
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> _states = new List<AnimationState>();
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public bool animatePhysics { get; set; }

		public AnimationState this[string name] => State(name);
		AnimationState State(string name)
		{
			var s = _states.FirstOrDefault(x => x.name == name);
			if (s == null)
			{
				var c = clip != null && (clip.name == name || string.IsNullOrEmpty(name)) ? clip : new AnimationClip { name = name };
				s = new AnimationState { name = name, clip = c, wrapMode = wrapMode };
				_states.Add(s);
			}
			return s;
		}
		public void AddClip(AnimationClip clip, string newName) { var s = State(newName); s.clip = clip; }
		public void RemoveClip(string clipName) { _states.RemoveAll(s => s.name == clipName); }
		public void RemoveClip(AnimationClip clip) { _states.RemoveAll(s => s.clip == clip); }
		public int GetClipCount() => _states.Count;
		public AnimationClip GetClip(string name) => _states.FirstOrDefault(s => s.name == name)?.clip;

		public bool isPlaying => _states.Any(s => s.Running);
		public bool IsPlaying(string name) => _states.Any(s => s.name == name && s.Running);
		public bool Play() => Play(clip != null ? clip.name : (_states.Count > 0 ? _states[0].name : ""));
		public bool Play(PlayMode mode) => Play();
		public bool Play(string animation) { foreach (var s in _states) s._playing = false; var st = State(animation); st._playing = true; st._startTime = Time.time; return true; }
		public bool Play(string animation, PlayMode mode) => Play(animation);
		public void CrossFade(string animation) => Play(animation);
		public void CrossFade(string animation, float fadeLength) => Play(animation);
		public void CrossFade(string animation, float fadeLength, PlayMode mode) => Play(animation);
		public AnimationState PlayQueued(string animation) { Play(animation); return State(animation); }
		public AnimationState PlayQueued(string animation, QueueMode queue) => PlayQueued(animation);
		public void Stop() { foreach (var s in _states) s._playing = false; }
		public void Stop(string name) { foreach (var s in _states) if (s.name == name) s._playing = false; }
		public void Rewind() { foreach (var s in _states) s._startTime = Time.time; }
		public void Rewind(string name) { foreach (var s in _states) if (s.name == name) s._startTime = Time.time; }
		public void Sample() { }
		public IEnumerator GetEnumerator() => _states.ToList().GetEnumerator();
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public struct AnimatorStateInfo
	{
		internal int _fullPathHash, _shortNameHash, _tagHash;
		internal float _normalizedTime, _length, _speed;
		internal bool _loop;
		public int fullPathHash => _fullPathHash;
		public int shortNameHash => _shortNameHash;
		public int nameHash => _fullPathHash;
		public float normalizedTime => _normalizedTime;
		public float length => _length;
		public float speed => _speed;
		public float speedMultiplier => 1f;
		public bool loop => _loop;
		public int tagHash => _tagHash;
		public bool IsName(string name) { int h = Animator.StringToHash(name); return h == _fullPathHash || h == _shortNameHash; }
		public bool IsTag(string tag) => Animator.StringToHash(tag) == _tagHash;
	}

	public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
	public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

	public class Animator : Behaviour
	{
		class LayerState { public int hash, fullHash; public float start; public float length = 1f; }
		readonly Dictionary<int, object> _params = new Dictionary<int, object>();
		readonly Dictionary<int, LayerState> _layers = new Dictionary<int, LayerState>();
		/// <summary>How long a state lasts (the controller's clips are not loaded); normalizedTime reaches 1 after it.</summary>
		public static float DefaultStateLength = 1f;
		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public int layerCount => 1;
		public bool isInitialized => true;
		public bool hasBoundPlayables => runtimeAnimatorController != null;
		/// <summary>The name given to the last Play/CrossFade per layer (for the start's display).</summary>
		public string currentStateName { get; private set; }

		static uint[] _crc;
		public static int StringToHash(string name)
		{
			if (_crc == null)
			{
				var t = new uint[256];
				for (uint i = 0; i < 256; i++) { uint c = i; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[i] = c; }
				_crc = t;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) crc = _crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return (int)(crc ^ 0xFFFFFFFFu);
		}

		float Now => updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time;
		LayerState Layer(int layer) { if (layer < 0) layer = 0; if (!_layers.TryGetValue(layer, out var s)) _layers[layer] = s = new LayerState { start = Now, length = DefaultStateLength }; return s; }

		public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
		public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
		public void Play(string stateName, int layer, float normalizedTime)
		{
			currentStateName = stateName;
			string shortName = stateName != null && stateName.Contains('.') ? stateName.Substring(stateName.LastIndexOf('.') + 1) : stateName;
			var s = Layer(layer);
			s.hash = StringToHash(shortName); s.fullHash = StringToHash("Base Layer." + shortName);
			s.start = Now - (float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * s.length);
		}
		public void Play(int stateNameHash) => Play(stateNameHash, -1, float.NegativeInfinity);
		public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, float.NegativeInfinity);
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			var s = Layer(layer); s.hash = stateNameHash; s.fullHash = stateNameHash;
			s.start = Now - (float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * s.length);
		}
		public void CrossFade(string stateName, float transitionDuration) => Play(stateName);
		public void CrossFade(string stateName, float transitionDuration, int layer) => Play(stateName, layer);
		public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) => Play(stateName, layer, normalizedTime);
		public void CrossFade(int stateNameHash, float transitionDuration) => Play(stateNameHash);
		public void CrossFadeInFixedTime(string stateName, float transitionDuration) => Play(stateName);
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			var s = Layer(layerIndex);
			return new AnimatorStateInfo { _fullPathHash = s.fullHash, _shortNameHash = s.hash, _length = s.length, _speed = speed, _normalizedTime = s.length > 0f ? (Now - s.start) * speed / s.length : 1f };
		}
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
		public bool IsInTransition(int layerIndex) => false;
		public bool HasState(int layerIndex, int stateID) => true;
		public void Rebind() { _layers.Clear(); _params.Clear(); }
		public void Update(float deltaTime) { foreach (var s in _layers.Values) s.start -= deltaTime; }
		public void StopPlayback() { }
		public void StartPlayback() { }

		T Get<T>(int id) => _params.TryGetValue(id, out var v) && v is T t ? t : default;
		public void SetTrigger(string name) => _params[StringToHash(name)] = true;
		public void SetTrigger(int id) => _params[id] = true;
		public void ResetTrigger(string name) => _params[StringToHash(name)] = false;
		public void ResetTrigger(int id) => _params[id] = false;
		public void SetBool(string name, bool value) => _params[StringToHash(name)] = value;
		public void SetBool(int id, bool value) => _params[id] = value;
		public bool GetBool(string name) => Get<bool>(StringToHash(name));
		public bool GetBool(int id) => Get<bool>(id);
		public void SetInteger(string name, int value) => _params[StringToHash(name)] = value;
		public void SetInteger(int id, int value) => _params[id] = value;
		public int GetInteger(string name) => Get<int>(StringToHash(name));
		public int GetInteger(int id) => Get<int>(id);
		public void SetFloat(string name, float value) => _params[StringToHash(name)] = value;
		public void SetFloat(int id, float value) => _params[id] = value;
		public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
		public float GetFloat(string name) => Get<float>(StringToHash(name));
		public float GetFloat(int id) => Get<float>(id);
	}

	public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
	public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }

	public class ParticleSystem : Component
	{
		bool _playing = true, _paused;
		float _start, _pausedAt, _simulated;
		int _emitted;
		public ParticleSystem() { _start = Time.time; }

		public bool loop { get; set; } = true;
		public float duration { get; set; } = 5f;
		public float startDelay { get; set; }
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public float playbackSpeed { get; set; } = 1f;
		public bool playOnAwake { get; set; } = true;
		public int maxParticles { get; set; } = 1000;
		public float emissionRate { get; set; } = 10f;
		public ParticleSystemSimulationSpace simulationSpace { get; set; }
		public float time { get => _paused ? _pausedAt : _simulated + (Time.time - _start) * playbackSpeed; set { _simulated = value; _start = Time.time; } }
		public bool isPlaying => _playing && !_paused && (loop || time < duration + startDelay + startLifetime);
		public bool isEmitting => _playing && !_paused && (loop || time < duration + startDelay);
		public bool isPaused => _paused;
		public bool isStopped => !isPlaying && !_paused;
		public int particleCount => isPlaying ? Math.Min(maxParticles, _emitted + (int)(emissionRate * Mathf.Min(time, startLifetime))) : 0;
		public bool IsAlive() => IsAlive(true);
		public bool IsAlive(bool withChildren) => isPlaying || (withChildren && Children().Any(c => c != this && c.isPlaying));

		IEnumerable<ParticleSystem> Children() => gameObject != null ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[0];
		void Each(bool withChildren, Action<ParticleSystem> a) { if (withChildren) foreach (var p in Children()) a(p); else a(this); }

		public void Play() => Play(true);
		public void Play(bool withChildren) => Each(withChildren, p => { if (!p._paused || !p._playing) { p._simulated = 0f; p._emitted = 0; } p._playing = true; p._paused = false; p._start = Time.time; });
		public void Stop() => Stop(true);
		public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => Each(withChildren, p => { p._playing = false; p._paused = false; if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) p._emitted = 0; });
		public void Pause() => Pause(true);
		public void Pause(bool withChildren) => Each(withChildren, p => { if (!p._paused) { p._pausedAt = p.time; p._paused = true; } });
		public void Clear() => Clear(true);
		public void Clear(bool withChildren) => Each(withChildren, p => p._emitted = 0);
		public void Emit(int count) { _emitted += count; }
		public void Simulate(float t) => Simulate(t, true, true, true);
		public void Simulate(float t, bool withChildren) => Simulate(t, withChildren, true, true);
		public void Simulate(float t, bool withChildren, bool restart) => Simulate(t, withChildren, restart, true);
		public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
			=> Each(withChildren, p => { float baseTime = restart ? 0f : p.time; p._playing = true; p._paused = true; p._pausedAt = baseTime + t; p._simulated = baseTime + t; });
	}
}
