// Stand-in for UnityEngine (Unity engine): built-in components kept as values (AudioSource, Animation, Animator, ParticleSystem, Renderer, Camera, colliders), Input, Physics2D, Graphics, Social, AndroidJava*.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Plays nothing; keeps the clip, volume and play state (playing until the clip's length has passed, unless looping).</summary>
	public class AudioSource : Behaviour
	{
		double startedAt = double.NaN;
		bool paused;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		/// <summary>Clips started with PlayOneShot, in order (nothing is heard; kept so they can be read back).</summary>
		public readonly List<AudioClip> oneShots = new List<AudioClip>();

		public bool isPlaying
		{
			get
			{
				if (double.IsNaN(startedAt) || paused || clip == null) return false;
				if (loop) return true;
				return EngineHost.unscaledTime - startedAt < clip.length / Math.Max(0.01f, Math.Abs(pitch));
			}
		}
		public float time
		{
			get { return double.IsNaN(startedAt) || clip == null ? 0f : (float)((EngineHost.unscaledTime - startedAt) % Math.Max(0.001f, clip.length)); }
			set { if (!double.IsNaN(startedAt)) startedAt = EngineHost.unscaledTime - value; }
		}
		public void Play() { startedAt = EngineHost.unscaledTime; paused = false; }
		/// <summary>
		/// The delay is ignored and playback starts at once, whereas Unity delays the start by that
		/// many samples.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
		public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) oneShots.Add(c); }
		public void Stop() { startedAt = double.NaN; paused = false; }
		public void Pause() { paused = true; }
		public void UnPause() { paused = false; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	/// <summary>A clip keeps its curves (path, component type, property) and its length is the last key's time.</summary>
	public class AnimationClip : Object
	{
		internal readonly List<(string path, Type type, string property, AnimationCurve curve)> curves = new List<(string, Type, string, AnimationCurve)>();
		float explicitLength = -1f;
		public bool legacy { get; set; }
		public float frameRate { get; set; } = 60f;
		public WrapMode wrapMode { get; set; }
		public float length
		{
			get
			{
				if (explicitLength >= 0f) return explicitLength;
				float l = 0f;
				foreach (var c in curves) if (c.curve.length > 0) l = Math.Max(l, c.curve.keys[c.curve.length - 1].time);
				return curves.Count == 0 ? 1f : l;
			}
			set { explicitLength = value; }
		}
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			curves.RemoveAll(c => c.path == relativePath && c.type == type && c.property == propertyName);
			if (curve != null) curves.Add((relativePath, type, propertyName, curve));
		}
		public void ClearCurves() { curves.Clear(); }

		/// <summary>Writes the curves' values at TIME into the objects under ROOT (Transform's localPosition/localScale/localEulerAngles, or a field/property path of the component).</summary>
		internal void SampleAnimation(GameObject root, float time)
		{
			foreach (var c in curves)
			{
				var t = string.IsNullOrEmpty(c.path) ? root.transform : root.transform.Find(c.path);
				if (t == null) continue;
				var comp = t.GetComponent(c.type);
				if (comp == null) continue;
				SetPath(comp, c.property, c.curve.Evaluate(time));
			}
		}

		static void SetPath(object target, string path, float value)
		{
			var parts = path.Split('.');
			if (target is Transform tr && parts.Length == 2 && (parts[0] == "m_LocalPosition" || parts[0] == "localPosition")) { tr.localPosition = SetAxis(tr.localPosition, parts[1], value); return; }
			if (target is Transform ts && parts.Length == 2 && (parts[0] == "m_LocalScale" || parts[0] == "localScale")) { ts.localScale = SetAxis(ts.localScale, parts[1], value); return; }
			if (target is Transform te && parts.Length == 2 && parts[0] == "localEulerAngles") { te.localEulerAngles = SetAxis(te.localEulerAngles, parts[1], value); return; }
			SetMember(target, parts, 0, value);
		}

		static Vector3 SetAxis(Vector3 v, string axis, float value)
		{
			if (axis == "x") v.x = value; else if (axis == "y") v.y = value; else if (axis == "z") v.z = value;
			return v;
		}

		static object SetMember(object target, string[] parts, int i, float value)
		{
			if (target == null) return null;
			const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
			var type = target.GetType();
			if (i == parts.Length - 1 && (target is Vector3 || target is Vector2 || target is Vector4 || target is Color || target is Quaternion))
			{
				var f = type.GetField(parts[i]);
				if (f != null) { var boxed = target; f.SetValue(boxed, Convert.ChangeType(value, f.FieldType)); return boxed; }
				return target;
			}
			for (var tt = type; tt != null; tt = tt.BaseType)
			{
				var fi = tt.GetField(parts[i], F);
				var pi = fi == null ? tt.GetProperty(parts[i], F) : null;
				if (fi == null && (pi == null || !pi.CanRead)) continue;
				object cur = fi != null ? fi.GetValue(target) : pi.GetValue(target);
				object nv = i == parts.Length - 1 ? Convert.ChangeType(value, fi != null ? fi.FieldType : pi.PropertyType) : SetMember(cur, parts, i + 1, value);
				if (fi != null) fi.SetValue(target, nv);
				else if (pi.CanWrite) pi.SetValue(target, nv);
				return target;
			}
			return target;
		}
	}

	/// <summary>Legacy animation: clips by name, played over the frames (curves applied each frame after Update).</summary>
	public class Animation : Behaviour
	{
		internal static readonly List<Animation> playingList = new List<Animation>();
		/// <summary>Called when a non-looping clip reaches its end (NGUI event delegates, as the game's scripts wire it).</summary>
		public List<EventDelegate> onFinished = new List<EventDelegate>();
		/// <summary>Unity's AnimationState, nested so it does not clash with Spine.AnimationState where both namespaces are imported.</summary>
		public class AnimationState
		{
			internal double startedAt;
			internal bool playing;
			public AnimationClip clip { get; internal set; }
			public string name { get; internal set; }
			public float speed { get; set; } = 1f;
			public float weight { get; set; } = 1f;
			public bool enabled { get; set; }
			public WrapMode wrapMode { get; set; }
			public float length { get { return clip != null ? clip.length : 0f; } }
			public float time
			{
				get { return playing ? (float)((EngineHost.time - startedAt) * speed) : 0f; }
				set { startedAt = EngineHost.time - value / (speed == 0f ? 1f : speed); }
			}
			public float normalizedTime { get { return length > 0f ? time / length : 1f; } set { time = value * length; } }
		}

		readonly List<AnimationState> states = new List<AnimationState>();
		AnimationClip defaultClip;
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }

		public AnimationClip clip { get { return defaultClip; } set { defaultClip = value; if (value != null && GetState(value.name) == null) AddClip(value, value.name); } }
		public AnimationState this[string name] { get { return GetState(name); } }
		AnimationState GetState(string n) { return states.FirstOrDefault(s => s.name == n); }
		public AnimationClip GetClip(string n) { return GetState(n)?.clip; }
		public void AddClip(AnimationClip c, string newName)
		{
			var s = GetState(newName);
			if (s == null) states.Add(s = new AnimationState { name = newName });
			s.clip = c;
			if (defaultClip == null) defaultClip = c;
		}

		public bool isPlaying { get { return states.Any(s => s.playing); } }
		public bool IsPlaying(string n) { var s = GetState(n); return s != null && s.playing; }
		public bool Play() { return defaultClip != null && Play(GetState(defaultClip.name)?.name ?? defaultClip.name); }
		public bool Play(PlayMode mode) { return Play(); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			var s = GetState(animation);
			if (s == null) { if (defaultClip != null && defaultClip.name == animation) { AddClip(defaultClip, animation); s = GetState(animation); } else return false; }
			foreach (var o in states) o.playing = false;
			s.playing = true;
			s.enabled = true;
			s.startedAt = EngineHost.time;
			if (!playingList.Contains(this)) playingList.Add(this);
			Sample();
			return true;
		}
		public void Stop() { foreach (var s in states) s.playing = false; }
		public void Stop(string n) { var s = GetState(n); if (s != null) s.playing = false; }
		public void Rewind() { foreach (var s in states) s.startedAt = EngineHost.time; }
		public void Rewind(string n) { var s = GetState(n); if (s != null) s.startedAt = EngineHost.time; }
		public void Sample()
		{
			foreach (var s in states)
				if (s.playing && s.clip != null) s.clip.SampleAnimation(gameObject, Math.Min(s.time, s.length));
		}

		/// <summary>Advances the playing animations: applies their curves; a non-looping one stops at its end.</summary>
		internal static void TickAll()
		{
			foreach (var a in playingList.ToArray())
			{
				if (!a || !a.isPlaying) { playingList.Remove(a); continue; }
				if (!a.isActiveAndEnabled) continue;
				foreach (var s in a.states.ToArray())
				{
					if (!s.playing || s.clip == null) continue;
					var mode = s.wrapMode != WrapMode.Default ? s.wrapMode : a.wrapMode != WrapMode.Default ? a.wrapMode : s.clip.wrapMode;
					float t = s.time, len = s.length;
					if (mode == WrapMode.Loop && len > 0f) t = Mathf.Repeat(t, len);
					else if (mode == WrapMode.PingPong && len > 0f) t = Mathf.PingPong(t, len);
					else if (t >= len && mode != WrapMode.ClampForever) { t = len; s.playing = false; }
					s.clip.SampleAnimation(a.gameObject, Math.Min(t, len));
				}
				if (!a.isPlaying) { playingList.Remove(a); EventDelegate.Execute(a.onFinished); }
			}
		}
	}

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	/// <summary>Mecanim stand-in: parameters kept as values, the state last played by name.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public float speed { get; set; } = 1f;
		public string currentState { get; private set; }
		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		/// <summary>
		/// Only the state name is kept, layer and normalizedTime are ignored, and no state machine
		/// runs, so no transitions or clip playback follow, unlike Unity.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime) { currentState = stateName; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && v is bool b && b; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { return parameters.TryGetValue(name, out var v) && v is int i ? i : 0; }
		/// <summary>
		/// The trigger stays true because nothing consumes it, whereas in Unity a transition that
		/// uses a trigger resets it.
		/// </summary>
		public void SetTrigger(string name) { parameters[name] = true; }
	}

	/// <summary>Particles are not drawn: the play state is kept.</summary>
	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public bool isPaused { get; private set; }
		public void Play() { Play(true); }
		public void Play(bool withChildren) { isPlaying = true; isPaused = false; if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Play(false); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { isPlaying = false; if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) p.Stop(false); }
		public void Pause() { isPaused = true; }
		/// <summary>Advances the particles by t seconds (from 0 when restart) and leaves them paused there, as Unity does.</summary>
		public float time { get; private set; }
		public void Simulate(float t, bool withChildren, bool restart) { time = (restart ? 0f : time) + t; isPaused = true; if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) p.Simulate(t, false, restart); }
	}

	public class Renderer : Component
	{
		Material mat;
		public bool enabled { get; set; } = true;
		/// <summary>
		/// The first read makes a new shaderless material named after the game object, unlike
		/// Unity, which instantiates a copy of the shared material.
		/// </summary>
		public Material material { get { return mat ?? (mat = new Material((Shader)null) { name = name }); } set { mat = value; } }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
	}

	public class MeshRenderer : Renderer { }

	public class Camera : Behaviour
	{
		/// <summary>
		/// Falls back to the first camera found when none is tagged MainCamera, whereas Unity
		/// returns null in that case.
		/// </summary>
		public static Camera main { get { var all = FindObjectsOfType<Camera>(); return Array.Find(all, c => c.CompareTag("MainCamera")) ?? (all.Length > 0 ? all[0] : null); } }
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public float orthographicSize { get; set; } = 5f;
		/// <summary>An orthographic view: the viewport's centre is the camera's position, its half height orthographicSize.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float w = Screen.width * rect.width, h = Screen.height * rect.height;
			if (w <= 0f || h <= 0f) return transform.position;
			float x = (position.x - Screen.width * rect.x) / w * 2f - 1f, y = (position.y - Screen.height * rect.y) / h * 2f - 1f;
			// The camera's rotation is not applied, so the result matches Unity only for an
			// unrotated orthographic camera.
			return transform.position + new Vector3(x * orthographicSize * w / h, y * orthographicSize, position.z);
		}
		/// <summary>The screen point of a world point (ScreenToWorldPoint backwards).</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			float w = Screen.width * rect.width, h = Screen.height * rect.height;
			var d = position - transform.position;
			return new Vector3(Screen.width * rect.x + (d.x / (orthographicSize * w / h) + 1f) / 2f * w, Screen.height * rect.y + (d.y / orthographicSize + 1f) / 2f * h, d.z);
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		/// <summary>Axis-aligned box in world space around the transform (its lossy scale as size).</summary>
		internal virtual bool OverlapPoint(Vector2 p)
		{
			var c = transform.position; var s = transform.lossyScale;
			// Every 2D collider is treated as this box, whatever its shape, size or offset, unlike
			// Unity's colliders, which test their own geometry.
			return Math.Abs(p.x - c.x) <= Math.Abs(s.x) / 2f && Math.Abs(p.y - c.y) <= Math.Abs(s.y) / 2f;
		}
	}

	public static class Physics2D
	{
		/// <summary>The first enabled 2D collider, active in hierarchy, whose box holds the point.</summary>
		public static Collider2D OverlapPoint(Vector2 point)
		{
			return Object.FindObjectsOfType<Collider2D>().FirstOrDefault(c => c.OverlapPoint(point));
		}
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>No touch screen or mouse: the host may set touches for a frame; otherwise nothing is pressed.</summary>
	public static class Input
	{
		public static readonly List<Touch> touches = new List<Touch>();
		public static bool multiTouchEnabled { get; set; } = true;
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static Vector3 mousePosition { get; set; }
		/// <summary>
		/// Always false, even while touches are set, whereas Unity by default reports a touch as
		/// mouse button 0.
		/// </summary>
		public static bool GetMouseButton(int button) { return false; }
	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319 }

	public static class Graphics
	{
		/// <summary>Copies the source's size into the destination (there are no pixels to draw).</summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
			if (source != null && dest != null) { dest.width = source.width; dest.height = source.height; }
		}
		public static void Blit(Texture source, RenderTexture dest) { Blit(source, dest, null); }
	}

	/// <summary>Android's Java bridge: there is no Java VM here, so calls do nothing and return default values.</summary>
	public class AndroidJavaObject : IDisposable
	{
		public string className { get; }
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
		public T Get<T>(string fieldName) { return default(T); }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void Set<T>(string fieldName, T val) { }
		public void SetStatic<T>(string fieldName, T val) { }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ShowAchievementsUI();
	}

	/// <summary>No game service: the user never signs in.</summary>
	internal sealed class LocalPlatform : ISocialPlatform, ILocalUser
	{
		public ILocalUser localUser { get { return this; } }
		public bool authenticated { get { return false; } }
		public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
		public void ShowAchievementsUI() { Debug.Log("Social.ShowAchievementsUI: no game service"); }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static SocialPlatforms.ISocialPlatform active;
		public static SocialPlatforms.ISocialPlatform Active { get { return active ?? (active = new SocialPlatforms.LocalPlatform()); } set { active = value; } }
		public static SocialPlatforms.ILocalUser localUser { get { return Active.localUser; } }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
	}
}
