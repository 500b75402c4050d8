// Stand-in for UnityEngine (Unity engine): the player loop's host side (frame loop, scene loading hooks, object registry).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Hooks and the frame loop that the Player (host) drives.</summary>
	public static class EngineHost
	{
		/// <summary>Builds scene NAME and returns its root GameObject, built inactive (set by the Player).</summary>
		public static Func<string, GameObject> sceneBuilder;
		/// <summary>Fills a component's null serialized fields as the scene builder does (set by the Player); the game's singletons, prefabs in Unity, get it.</summary>
		public static Action<Component> prefabFiller;
		/// <summary>Folder for PlayerPrefs and files (Application.persistentDataPath).</summary>
		public static string persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity_persistent");
		/// <summary>Fixed time step of one frame, in seconds.</summary>
		public const float frameStep = 1f / 30f;
		/// <summary>Set by Application.Quit.</summary>
		public static bool quitRequested;

		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(Object obj, double at)> pendingDestroy = new List<(Object, double)>();
		internal static readonly List<Action> nextFrame = new List<Action>();
		internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		internal static double time, unscaledTime;

		internal class InvokeEntry
		{
			public MonoBehaviour target;
			public string method;
			public double due;
			public float repeat;
		}

		/// <summary>Every root GameObject (active or not), in creation order.</summary>
		public static IEnumerable<GameObject> rootObjects => roots.Where(g => g).ToArray();

		/// <summary>A GameObject standing for a prefab asset: outside every scene (never active there, no Awake), GetComponent adds missing MonoBehaviours; Instantiate makes live copies.</summary>
		public static GameObject CreatePrefab(string name)
		{
			var go = new GameObject(name) { autoAddComponents = true, isAsset = true };
			roots.Remove(go);
			return go;
		}

		/// <summary>Runs the static methods marked [RuntimeInitializeOnLoadMethod] of the given load type found in the assembly.</summary>
		public static void RunInitializeOnLoadMethods(Assembly assembly, RuntimeInitializeLoadType loadType)
		{
			Type[] types;
			try { types = assembly.GetTypes(); }
			catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
			foreach (var t in types)
			{
				foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
					if (a == null || a.loadType != loadType || m.GetParameters().Length != 0) continue;
					Call(() => m.Invoke(null, null));
				}
			}
		}

		/// <summary>Loads a scene: non-additive loads destroy every root not kept by DontDestroyOnLoad first.</summary>
		public static GameObject LoadScene(string name, bool additive)
		{
			if (!additive)
			{
				foreach (var r in roots.ToArray())
					if (r && !r.dontDestroy) Object.DestroyImmediate(r);
			}
			if (sceneBuilder == null)
			{
				Debug.LogError("EngineHost.sceneBuilder is not set: cannot load scene " + name);
				return null;
			}
			var root = sceneBuilder(name);
			Application.loadedLevelName = name;
			if (!additive) Time.levelLoadTime = time;
			if (root != null) root.SetActive(true);
			return root;
		}

		/// <summary>One frame: time advances, Start, Update, coroutines, Invoke, LateUpdate, end-of-frame coroutines, pending Destroy.</summary>
		public static void RunFrame()
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = frameStep;
			Time.deltaTime = frameStep * Time.timeScale;
			time += Time.deltaTime;
			unscaledTime += frameStep;

			if (nextFrame.Count > 0)
			{
				var acts = nextFrame.ToArray();
				nextFrame.Clear();
				foreach (var a in acts) Call(a);
			}
			var list = behaviours.ToArray();
			foreach (var b in list)
			{
				if (!b.destroyed && !b.started && b.isActiveAndEnabled)
				{
					b.started = true;
					b.CallMessage("Start");
				}
			}
			foreach (var b in behaviours.ToArray()) if (b.started && !b.destroyed && b.isActiveAndEnabled) b.CallMessage("FixedUpdate");
			Coroutine.ResumeAll(Coroutine.Phase.Fixed);
			foreach (var b in behaviours.ToArray()) if (b.started && !b.destroyed && b.isActiveAndEnabled) b.CallMessage("Update");
			Coroutine.ResumeAll(Coroutine.Phase.Update);
			RunInvokes();
			Animation.TickAll();
			foreach (var b in behaviours.ToArray()) if (b.started && !b.destroyed && b.isActiveAndEnabled) b.CallMessage("LateUpdate");
			Coroutine.ResumeAll(Coroutine.Phase.EndOfFrame);
			RunPendingDestroy();
		}

		/// <summary>Runs frames until the given seconds of game time have passed.</summary>
		public static void RunSeconds(float seconds)
		{
			int n = Math.Max(1, (int)Math.Ceiling(seconds / frameStep - 1e-6));
			for (int i = 0; i < n; i++) RunFrame();
		}

		/// <summary>Destroys every object (DontDestroyOnLoad ones too) and clears time, for tests.</summary>
		public static void ResetAll()
		{
			foreach (var r in roots.ToArray()) if (r) Object.DestroyImmediate(r);
			roots.Clear();
			behaviours.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			nextFrame.Clear();
			invokes.Clear();
			Animation.playingList.Clear();
			Input.touches.Clear();
			Application.openedUrls.Clear();
			time = unscaledTime = 0;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			Time.deltaTime = Time.unscaledDeltaTime = 0f;
			Time.levelLoadTime = 0;
			quitRequested = false;
			Application.loadedLevelName = "";
		}

		static void RunInvokes()
		{
			foreach (var e in invokes.ToArray())
			{
				if (!invokes.Contains(e)) continue;
				if (e.target == null) { invokes.Remove(e); continue; }
				if (time + 1e-6 < e.due) continue;
				if (e.repeat > 0f) e.due += Math.Max(e.repeat, 1e-4);
				else invokes.Remove(e);
				if (e.target.isActiveAndEnabled || e.repeat <= 0f) e.target.CallByName(e.method, null, false);
			}
		}

		static void RunPendingDestroy()
		{
			foreach (var p in pendingDestroy.ToArray())
			{
				if (time + 1e-6 < p.at) continue;
				pendingDestroy.Remove(p);
				if (!p.obj.destroyed) Object.DestroyImmediate(p.obj);
			}
		}

		/// <summary>Runs an engine callback; an exception is logged as Unity does, and the loop goes on.</summary>
		internal static void Call(Action a)
		{
			try { a(); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}
}
