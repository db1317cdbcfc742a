// Stand-in for the Spine runtime's data side (namespace Spine): SkeletonData with its bones, animations and events,
// read from a Spine JSON export when one is given (names, setup positions, each animation's length = its last key
// time, and its event keys); Animation, EventData, Event, AnimationStateData, ExposedList. Draws nothing.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Spine
{
	public class ExposedList<T>
	{
		public T[] Items = new T[0];
		public int Count;
		public void Add(T item) { Array.Resize(ref Items, Count + 1); Items[Count++] = item; }
	}

	public class BoneData
	{
		public string name; public BoneData parent; public float x, y;
		public BoneData(string name, BoneData parent) { this.name = name; this.parent = parent; }
	}

	public class EventData
	{
		public string name;
		public EventData(string name) { this.name = name; }
		public override string ToString() { return name; }
	}

	public class Event
	{
		public EventData Data { get; private set; }
		public float Time { get; private set; }
		public Event(float time, EventData data) { Time = time; Data = data; }
		public override string ToString() { return Data.name; }
	}

	public class Animation
	{
		public string name;
		public float duration;
		internal readonly List<Event> _events = new List<Event>();	// sorted by time
		public Animation(string name, float duration) { this.name = name; this.duration = duration; }
		public override string ToString() { return name; }
	}

	public class SkeletonData
	{
		public string name;
		public ExposedList<BoneData> Bones { get; } = new ExposedList<BoneData>();
		public ExposedList<Animation> Animations { get; } = new ExposedList<Animation>();
		public ExposedList<EventData> Events { get; } = new ExposedList<EventData>();

		public Animation FindAnimation(string animationName)
		{
			foreach (var a in Animations.Items) if (a.name == animationName) return a;
			return null;
		}

		public BoneData FindBone(string boneName)
		{
			foreach (var b in Bones.Items) if (b.name == boneName) return b;
			return null;
		}

		public EventData FindEvent(string eventName)
		{
			foreach (var e in Events.Items) if (e.name == eventName) return e;
			return null;
		}

		// Reads the parts of a Spine JSON export that the stand-in uses; empty data for null or empty text.
		public static SkeletonData FromJson(string json, string name = null)
		{
			var data = new SkeletonData { name = name };
			if (string.IsNullOrWhiteSpace(json)) return data;
			using var doc = JsonDocument.Parse(json);
			var root = doc.RootElement;
			if (root.TryGetProperty("bones", out var bones) && bones.ValueKind == JsonValueKind.Array)
				foreach (var b in bones.EnumerateArray()) {
					var parent = b.TryGetProperty("parent", out var p) ? data.FindBone(p.GetString()) : null;
					var bd = new BoneData(b.GetProperty("name").GetString(), parent) { x = Num(b, "x"), y = Num(b, "y") };
					data.Bones.Add(bd);
				}
			if (root.TryGetProperty("events", out var events) && events.ValueKind == JsonValueKind.Object)
				foreach (var e in events.EnumerateObject()) {
					data.Events.Add(new EventData(e.Name));
				}
			if (root.TryGetProperty("animations", out var anims) && anims.ValueKind == JsonValueKind.Object)
				foreach (var a in anims.EnumerateObject()) {
					var anim = new Animation(a.Name, LastTime(a.Value));
					if (a.Value.TryGetProperty("events", out var keys) && keys.ValueKind == JsonValueKind.Array)
						foreach (var k in keys.EnumerateArray()) {
							string en = k.GetProperty("name").GetString();
							var ed = data.FindEvent(en);
							if (ed == null) { ed = new EventData(en); data.Events.Add(ed); }
							anim._events.Add(new Event(Num(k, "time"), ed));
						}
					anim._events.Sort((l, r) => l.Time.CompareTo(r.Time));
					data.Animations.Add(anim);
				}
			return data;
		}

		static float Num(JsonElement e, string key)
		{
			return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : 0f;
		}

		static float LastTime(JsonElement e)
		{
			float max = 0f;
			if (e.ValueKind == JsonValueKind.Object) {
				foreach (var p in e.EnumerateObject())
					max = Math.Max(max, p.Name == "time" && p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetSingle() : LastTime(p.Value));
			} else if (e.ValueKind == JsonValueKind.Array) {
				foreach (var i in e.EnumerateArray()) max = Math.Max(max, LastTime(i));
			}
			return max;
		}
	}

	public class AnimationStateData
	{
		public SkeletonData skeletonData;
		public AnimationStateData(SkeletonData skeletonData) { this.skeletonData = skeletonData; }
	}
}
