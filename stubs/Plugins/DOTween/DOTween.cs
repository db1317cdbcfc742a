// Stand-in for DOTween (DG.Tweening): Tween/Tweener, DOTween.To, Transform.DOShakePosition, SetEase/OnComplete,
// Kill/Complete/IsPlaying. Live tweens are advanced by Time.deltaTime each frame by a hidden runner component
// on a DontDestroyOnLoad GameObject; values really move with the chosen ease. Draws nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease { Linear, OutQuad }

	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T value);
	public delegate void TweenCallback();

	public abstract class Tween
	{
		internal float _duration, _elapsed;
		internal Ease _ease = Ease.OutQuad;	// DOTween's default ease
		internal TweenCallback _onComplete;
		bool _active = true, _started;

		public bool IsPlaying() { return _active; }

		public void Kill(bool complete = false)
		{
			if (!_active) return;
			if (complete) { Complete(); return; }
			_active = false;
			DOTween.Remove(this);
		}

		public void Complete()
		{
			if (!_active) return;
			if (!_started) { _started = true; Begin(); }
			_elapsed = _duration;
			Apply(1f, 1f);
			Finish();
		}

		internal void Step(float dt)
		{
			if (!_active) return;
			if (!_started) { _started = true; Begin(); }
			_elapsed += dt;
			float raw = _duration <= 0f ? 1f : Mathf.Clamp01(_elapsed / _duration);
			Apply(Eased(raw), raw);
			if (raw >= 1f) Finish();
		}

		void Finish()
		{
			_active = false;
			DOTween.Remove(this);
			if (_onComplete != null) _onComplete();
		}

		float Eased(float t)
		{
			switch (_ease) {
			case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
			default: return t;
			}
		}

		protected abstract void Begin();
		protected abstract void Apply(float eased, float raw);
	}

	public abstract class Tweener : Tween { }

	sealed class IntTweener : Tweener
	{
		readonly DOGetter<int> _getter; readonly DOSetter<int> _setter; readonly int _end; int _start;
		public IntTweener(DOGetter<int> getter, DOSetter<int> setter, int end, float duration) { _getter = getter; _setter = setter; _end = end; _duration = duration; }
		protected override void Begin() { _start = _getter(); }
		protected override void Apply(float e, float raw) { _setter((int)Math.Round(_start + (_end - _start) * (double)e)); }
	}

	// Shakes a transform's localPosition around where it was, picking a new direction `vibrato` times a second.
	sealed class ShakeTweener : Tweener
	{
		readonly Transform _target; readonly float _strength, _randomness; readonly int _vibrato; readonly bool _snapping, _fadeOut;
		Vector3 _origin, _dir; int _segment = -1;
		public ShakeTweener(Transform target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
		{ _target = target; _duration = duration; _strength = strength; _vibrato = Math.Max(1, vibrato); _randomness = randomness; _snapping = snapping; _fadeOut = fadeOut; }
		protected override void Begin() { if (_target != null) _origin = _target.localPosition; }
		protected override void Apply(float e, float raw)
		{
			if (_target == null) return;
			if (raw >= 1f) { _target.localPosition = _origin; return; }
			int segment = (int)(_elapsed * _vibrato);
			if (segment != _segment) {
				_segment = segment;
				// each new direction turns away from the last one by up to `randomness` degrees (plain: a random mix)
				var r = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
				float mix = Mathf.Clamp01(_randomness / 180f);
				_dir = (_segment == 0 ? r : (-_dir * (1f - mix) + r * mix)).normalized;
			}
			float amount = _strength * (_fadeOut ? 1f - e : 1f);
			var p = _origin + _dir * amount;
			if (_snapping) p = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
			_target.localPosition = p;
		}
	}

	public static class DOTween
	{
		static readonly List<Tween> _live = new List<Tween>();
		static DOTweenRunner _runner;

		public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			return Add(new IntTweener(getter, setter, endValue, duration));
		}

		internal static T Add<T>(T tween) where T : Tween
		{
			if (_runner == null || _runner.gameObject == null) {	// none yet, or the world was reset: start afresh
				_live.Clear();
				var go = new GameObject("[DOTween]") { hideFlags = HideFlags.HideAndDontSave };
				UnityEngine.Object.DontDestroyOnLoad(go);
				_runner = go.AddComponent<DOTweenRunner>();
			}
			_live.Add(tween);
			return tween;
		}

		internal static void Remove(Tween tween) { _live.Remove(tween); }

		internal static void StepAll(float dt)
		{
			foreach (var t in _live.ToArray()) t.Step(dt);
		}
	}

	// The hidden runner: advances every live tween once a frame.
	sealed class DOTweenRunner : MonoBehaviour
	{
		void Update() { DOTween.StepAll(Time.deltaTime); }
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t._ease = ease; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t._onComplete = action; return t; }
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			return DOTween.Add(new ShakeTweener(target, duration, strength, vibrato, randomness, snapping, fadeOut));
		}
	}
}
