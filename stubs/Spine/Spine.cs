// Stand-in for Spine's runtime (spine-csharp): Skeleton, SkeletonData, SkeletonJson, Animation, AnimationState, TrackEntry, Event, EventData, Slot, Attachment, AtlasPage.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	/// <summary>An animation of a skeleton: its name and length in seconds (timelines are not kept).</summary>
	public class Animation
	{
		public string name;
		public float duration;
		public List<Event> events = new List<Event>();
		public string Name { get { return name; } }
		public float Duration { get { return duration; } }

		public Animation(string name, float duration)
		{
			this.name = name;
			this.duration = duration;
		}
	}

	public class EventData
	{
		public string Name { get; private set; }
		public int Int { get; set; }
		public float Float { get; set; }
		public string String { get; set; }

		public EventData(string name)
		{
			Name = name;
		}

		public override string ToString()
		{
			return Name;
		}
	}

	/// <summary>An event key of an animation: fired when the track's time passes Time.</summary>
	public class Event
	{
		public EventData Data { get; private set; }
		public float Time { get; private set; }
		public int Int { get; set; }
		public float Float { get; set; }
		public string String { get; set; }

		public Event(EventData data) : this(0f, data)
		{
		}

		public Event(float time, EventData data)
		{
			Time = time;
			Data = data;
			Int = data.Int;
			Float = data.Float;
			String = data.String;
		}

		public override string ToString()
		{
			return Data.Name;
		}
	}

	public class AtlasPage
	{
		public string name;
		public object rendererObject;
		public int width, height;
	}

	public class Attachment
	{
		public string Name { get; private set; }

		public Attachment(string name)
		{
			Name = name;
		}
	}

	public class RegionAttachment : Attachment
	{
		public string Path { get; set; }
		public object RendererObject { get; set; }

		public RegionAttachment(string name) : base(name)
		{
		}
	}

	public class Slot
	{
		public string name;
		public Attachment Attachment { get; set; }

		public Slot(string name)
		{
			this.name = name;
		}
	}

	/// <summary>The skeleton's setup: its animations, found by name (an unknown name is added with the default length).</summary>
	public class SkeletonData
	{
		public const float defaultDuration = 1f;
		public string name;
		public List<Animation> animations = new List<Animation>();
		public List<Animation> Animations { get { return animations; } }

		public Animation FindAnimation(string animationName)
		{
			return animations.Find(a => a.name == animationName);
		}

		public Animation GetOrAdd(string animationName)
		{
			var a = FindAnimation(animationName);
			if (a == null) animations.Add(a = new Animation(animationName, defaultDuration));
			return a;
		}
	}

	/// <summary>
	/// Reads a skeleton's Spine JSON: each entry of "animations" becomes an animation as long as its last key's
	/// time (0 with no keys), with the keys of its "events" timeline as its events. Bones, slots and skins are not kept.
	/// </summary>
	public static class SkeletonJson
	{
		public static SkeletonData ReadSkeletonData(string name, string json)
		{
			var data = new SkeletonData { name = name };
			using (var doc = System.Text.Json.JsonDocument.Parse(json))
			{
				System.Text.Json.JsonElement anims;
				if (!doc.RootElement.TryGetProperty("animations", out anims)) return data;
				foreach (var a in anims.EnumerateObject())
				{
					var anim = new Animation(a.Name, LastTime(a.Value));
					System.Text.Json.JsonElement keys;
					if (a.Value.TryGetProperty("events", out keys))
						foreach (var k in keys.EnumerateArray())
						{
							var e = new Event(Number(k, "time"), new EventData(k.GetProperty("name").GetString()));
							System.Text.Json.JsonElement v;
							if (k.TryGetProperty("int", out v)) e.Int = v.GetInt32();
							if (k.TryGetProperty("float", out v)) e.Float = v.GetSingle();
							if (k.TryGetProperty("string", out v)) e.String = v.GetString();
							anim.events.Add(e);
						}
					data.animations.Add(anim);
				}
			}
			return data;
		}

		static float Number(System.Text.Json.JsonElement key, string name)
		{
			System.Text.Json.JsonElement v;
			return key.TryGetProperty(name, out v) ? v.GetSingle() : 0f;
		}

		/// <summary>The greatest "time" of any key under the element.</summary>
		static float LastTime(System.Text.Json.JsonElement e)
		{
			float t = 0f;
			if (e.ValueKind == System.Text.Json.JsonValueKind.Object)
				foreach (var p in e.EnumerateObject())
					t = Math.Max(t, p.Name == "time" && p.Value.ValueKind == System.Text.Json.JsonValueKind.Number ? p.Value.GetSingle() : LastTime(p.Value));
			else if (e.ValueKind == System.Text.Json.JsonValueKind.Array)
				foreach (var v in e.EnumerateArray()) t = Math.Max(t, LastTime(v));
			return t;
		}
	}

	public class Skeleton
	{
		public SkeletonData data;
		public float r = 1f, g = 1f, b = 1f, a = 1f;
		public bool flipX, flipY;
		Dictionary<string, Slot> slots = new Dictionary<string, Slot>();

		public SkeletonData Data { get { return data; } }
		public bool FlipX { get { return flipX; } set { flipX = value; } }

		public Skeleton(SkeletonData data)
		{
			this.data = data;
		}

		/// <summary>The slot of that name (made on first use, as the skeleton's setup is not read).</summary>
		public Slot FindSlot(string slotName)
		{
			Slot slot;
			if (!slots.TryGetValue(slotName, out slot)) slots[slotName] = slot = new Slot(slotName);
			return slot;
		}

		public void SetColor(Color color)
		{
			r = color.r; g = color.g; b = color.b; a = color.a;
		}

		public void SetToSetupPose()
		{
			foreach (var s in slots.Values) s.Attachment = null;
		}
	}

	/// <summary>One animation playing (or queued) on a track.</summary>
	public class TrackEntry
	{
		internal AnimationState state;
		public int trackIndex;
		public Animation animation;
		public bool loop;
		public float time, lastTime = -1f, endTime, delay, timeScale = 1f, mix, mixDuration;
		public TrackEntry next;
		internal int completed;

		public event AnimationState.StartEndDelegate Start;
		public event AnimationState.StartEndDelegate End;
		public event AnimationState.EventDelegate Event;
		public event AnimationState.CompleteDelegate Complete;

		public Animation Animation { get { return animation; } }
		public bool Loop { get { return loop; } set { loop = value; } }
		public float Time { get { return time; } set { time = value; } }
		public float EndTime { get { return endTime; } set { endTime = value; } }
		public float TimeScale { get { return timeScale; } set { timeScale = value; } }
		public TrackEntry Next { get { return next; } }
		public int TrackIndex { get { return trackIndex; } }

		internal void OnStart(int i) { if (Start != null) Start(state, i); }
		internal void OnEnd(int i) { if (End != null) End(state, i); }
		internal void OnEvent(int i, Event e) { if (Event != null) Event(state, i, e); }
		internal void OnComplete(int i, int loopCount) { if (Complete != null) Complete(state, i, loopCount); }

		public override string ToString()
		{
			return animation == null ? "<none>" : animation.name;
		}
	}

	/// <summary>
	/// Plays animations on tracks: Update advances each track's time, fires the animation's events as
	/// their time passes, Complete at each end of the animation (each loop), and moves on to the queued
	/// entry once its delay is reached (End for the old entry, Start for the new one).
	/// </summary>
	public class AnimationState
	{
		public delegate void StartEndDelegate(AnimationState state, int trackIndex);
		public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

		public event StartEndDelegate Start;
		public event StartEndDelegate End;
		public event EventDelegate Event;
		public event CompleteDelegate Complete;

		public SkeletonData data;
		public float timeScale = 1f;
		public float defaultMix;
		List<TrackEntry> tracks = new List<TrackEntry>();

		public SkeletonData Data { get { return data; } }
		public float TimeScale { get { return timeScale; } set { timeScale = value; } }

		public AnimationState(SkeletonData data)
		{
			this.data = data;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		TrackEntry NewEntry(int trackIndex, string animationName, bool loop)
		{
			var anim = data.GetOrAdd(animationName);
			return new TrackEntry { state = this, trackIndex = trackIndex, animation = anim, loop = loop, endTime = anim.duration, mixDuration = defaultMix };
		}

		void SetCurrent(int index, TrackEntry entry)
		{
			while (tracks.Count <= index) tracks.Add(null);
			var old = tracks[index];
			if (old != null)
			{
				old.OnEnd(index);
				if (End != null) End(this, index);
			}
			tracks[index] = entry;
			if (entry != null)
			{
				entry.OnStart(index);
				if (Start != null) Start(this, index);
			}
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			var entry = NewEntry(trackIndex, animationName, loop);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
		{
			return SetAnimation(trackIndex, animation.name, loop);
		}

		/// <summary>Queues after the track's last entry; a delay of 0 or less counts from that entry's end.</summary>
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			var entry = NewEntry(trackIndex, animationName, loop);
			var last = GetCurrent(trackIndex);
			if (last == null)
			{
				entry.delay = Math.Max(0f, delay);
				SetCurrent(trackIndex, entry);
				return entry;
			}
			while (last.next != null) last = last.next;
			if (delay <= 0f) delay = Math.Max(0f, last.endTime + delay);
			entry.delay = delay;
			last.next = entry;
			return entry;
		}

		public void ClearTracks()
		{
			for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
		}

		public void ClearTrack(int trackIndex)
		{
			if (trackIndex >= tracks.Count || tracks[trackIndex] == null) return;
			SetCurrent(trackIndex, null);
		}

		public void Update(float delta)
		{
			delta *= timeScale;
			for (int i = 0; i < tracks.Count; i++)
			{
				var entry = tracks[i];
				if (entry == null) continue;
				float last = entry.time;
				entry.lastTime = last;
				entry.time += delta * entry.timeScale;
				float dur = entry.endTime;
				// Events whose time is passed, within the current loop of the animation.
				foreach (var e in entry.animation.events)
				{
					bool passed = dur > 0 && entry.loop ? Passed(last, entry.time, e.Time, dur) : (e.Time >= last && e.Time < entry.time) || (last == 0f && e.Time == 0f);
					if (passed) { entry.OnEvent(i, e); if (Event != null) Event(this, i, e); if (tracks[i] != entry) break; }
				}
				if (tracks[i] != entry) continue;
				int count = dur <= 0 ? 1 : (int)(entry.time / dur);
				if (!entry.loop) count = Math.Min(count, 1);
				while (entry.completed < count)
				{
					entry.completed++;
					entry.OnComplete(i, entry.completed);
					if (Complete != null) Complete(this, i, entry.completed);
					if (tracks[i] != entry) break;
				}
				if (tracks[i] == entry && entry.next != null && entry.time >= entry.next.delay)
				{
					var next = entry.next;
					next.time = entry.time - next.delay;
					SetCurrent(i, next);
				}
			}
		}

		static bool Passed(float last, float now, float t, float dur)
		{
			for (float k = (float)Math.Floor(last / dur) * dur; k <= now; k += dur)
				if (k + t >= last && k + t < now) return true;
			return false;
		}

		/// <summary>The names of the animations on the tracks, ", " between them.</summary>
		public override string ToString()
		{
			var names = new List<string>();
			foreach (var t in tracks) if (t != null) names.Add(t.ToString());
			return names.Count == 0 ? "<none>" : string.Join(", ", names);
		}
	}
}
