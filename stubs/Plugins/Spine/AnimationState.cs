// Stand-in for the Spine runtime's AnimationState and TrackEntry (namespace Spine): keeps the animation set on each
// track (SetAnimation/AddAnimation/ClearTrack/GetCurrent) and, as Update advances time, raises Start, Event (the
// animation's event keys), Complete (each loop for a looping one) and End, on the entry and then on the state.
// An animation that the skeleton data does not know lasts 1 s. Poses nothing.
using System.Collections.Generic;

namespace Spine
{
	public enum EventType { Start, End, Complete, Event }

	public delegate void StartEndDelegate(AnimationState state, int trackIndex);
	public delegate void EventDelegate(AnimationState state, int trackIndex, Spine.Event e);
	public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

	public class TrackEntry
	{
		public Animation Animation { get; internal set; }
		public bool Loop { get; set; }
		public float Time { get; set; }
		public float Delay { get; set; }
		internal TrackEntry _next;
		internal bool _completed;

		public event StartEndDelegate Start;
		public event StartEndDelegate End;
		public event EventDelegate Event;
		public event CompleteDelegate Complete;

		internal void OnStart(AnimationState s, int i) { Start?.Invoke(s, i); }
		internal void OnEnd(AnimationState s, int i) { End?.Invoke(s, i); }
		internal void OnEvent(AnimationState s, int i, Spine.Event e) { Event?.Invoke(s, i, e); }
		internal void OnComplete(AnimationState s, int i, int n) { Complete?.Invoke(s, i, n); }

		public override string ToString() { return Animation == null ? "<none>" : Animation.name; }
	}

	public class AnimationState
	{
		public const float UnknownDuration = 1f;
		readonly AnimationStateData _data;
		readonly List<TrackEntry> _tracks = new List<TrackEntry>();

		public event StartEndDelegate Start;
		public event StartEndDelegate End;
		public event EventDelegate Event;
		public event CompleteDelegate Complete;

		public AnimationState(AnimationStateData data) { _data = data; }

		public AnimationStateData Data { get { return _data; } }

		public TrackEntry GetCurrent(int trackIndex) { return trackIndex >= 0 && trackIndex < _tracks.Count ? _tracks[trackIndex] : null; }

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			var entry = NewEntry(animationName, loop);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		// Queues an animation after the last one on the track; delay <= 0 means "when the one before ends" (plus delay).
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			var entry = NewEntry(animationName, loop);
			var last = GetCurrent(trackIndex);
			if (last == null) { SetCurrent(trackIndex, entry); return entry; }
			while (last._next != null) last = last._next;
			entry.Delay = delay <= 0f ? System.Math.Max(0f, last.Animation.duration + delay) : delay;
			last._next = entry;
			return entry;
		}

		public void ClearTrack(int trackIndex)
		{
			var old = GetCurrent(trackIndex);
			if (old == null) return;
			_tracks[trackIndex] = null;
			old.OnEnd(this, trackIndex); End?.Invoke(this, trackIndex);
		}


		TrackEntry NewEntry(string animationName, bool loop)
		{
			var anim = _data != null && _data.skeletonData != null ? _data.skeletonData.FindAnimation(animationName) : null;
			return new TrackEntry { Animation = anim ?? new Animation(animationName, UnknownDuration), Loop = loop };
		}

		void SetCurrent(int index, TrackEntry entry)
		{
			while (_tracks.Count <= index) _tracks.Add(null);
			var old = _tracks[index];
			_tracks[index] = entry;
			if (old != null) { old.OnEnd(this, index); End?.Invoke(this, index); }
			if (_tracks[index] != entry) return;
			entry.OnStart(this, index); Start?.Invoke(this, index);
		}

		// Advances every track by delta seconds and raises what happens in that time.
		public void Update(float delta)
		{
			for (int i = 0; i < _tracks.Count; i++) {
				var e = _tracks[i];
				if (e == null) continue;
				float last = e.Time, now = last + delta, dur = e.Animation.duration;
				e.Time = now;
				if (!RaiseEvents(i, e, last, now)) continue;
				if (e.Loop) {
					int loopsBefore = dur > 0f ? (int)(last / dur) : 0, loopsNow = dur > 0f ? (int)(now / dur) : loopsBefore + 1;
					if (loopsNow > loopsBefore) { if (!RaiseComplete(i, e, loopsNow)) continue; }
				} else if (!e._completed && now >= dur) {
					e._completed = true;
					if (!RaiseComplete(i, e, 1)) continue;
				}
				if (e._next != null && e.Time >= e._next.Delay) SetCurrent(i, e._next);
			}
		}

		bool RaiseComplete(int i, TrackEntry e, int loopCount)
		{
			e.OnComplete(this, i, loopCount);
			if (_tracks[i] != e) return false;
			Complete?.Invoke(this, i, loopCount);
			return _tracks[i] == e;
		}

		// Raises the event keys passed between two track times (wrapping round for a looping entry).
		bool RaiseEvents(int i, TrackEntry e, float last, float now)
		{
			var keys = e.Animation._events;
			if (keys.Count == 0) return true;
			float dur = e.Animation.duration;
			if (!e.Loop || dur <= 0f) return RaiseRange(i, e, last, now, last == 0f);
			int wraps = (int)(now / dur) - (int)(last / dur);
			float from = last % dur, to = now % dur;
			if (wraps == 0) return RaiseRange(i, e, from, to, last == 0f);
			if (!RaiseRange(i, e, from, dur, last == 0f)) return false;
			for (int w = 1; w < wraps; w++) if (!RaiseRange(i, e, 0f, dur, true)) return false;
			return RaiseRange(i, e, 0f, to, true);
		}

		bool RaiseRange(int i, TrackEntry e, float from, float to, bool includeFrom)
		{
			foreach (var ev in e.Animation._events.ToArray()) {
				if (ev.Time > to || ev.Time < from || (ev.Time == from && !includeFrom)) continue;
				e.OnEvent(this, i, ev);
				if (_tracks[i] != e) return false;
				Event?.Invoke(this, i, ev);
				if (_tracks[i] != e) return false;
			}
			return true;
		}

		// The names of the animations now on the tracks, comma separated.
		public override string ToString()
		{
			var names = new List<string>();
			foreach (var e in _tracks) if (e != null) names.Add(e.ToString());
			return string.Join(", ", names);
		}
	}
}
