// Stand-in for the Unity player (host side): starts the game, steps frames and plays typed input (taps, presses, drags, text).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Player
{
	/// <summary>What the Player does, as a library: Program drives it from standard input, tests call it directly.</summary>
	public static class PlayerHost
	{
		/// <summary>Frames run after each command.</summary>
		public static int framesPerCommand = 5;
		/// <summary>Real time slept per frame in Wait, so that real HTTP requests (WWW) can finish.</summary>
		public static int sleepMsPerFrame = 5;

		/// <summary>Resets the engine, sets the data folder and the scene builder, runs [RuntimeInitializeOnLoadMethod]
		/// methods and loads the first scene (none when firstScene is null).</summary>
		public static void Start(string dataDir, string firstScene = "Boot")
		{
			EngineHost.ResetAll();
			if (!string.IsNullOrEmpty(dataDir))
			{
				System.IO.Directory.CreateDirectory(dataDir);
				EngineHost.persistentDataPath = System.IO.Path.GetFullPath(dataDir);
			}
			EngineHost.sceneBuilder = SceneBuilder.Build;
			// Singletons made by the game (MonoSingleton) stand for prefabs: the engine hands them to this filler.
			EngineHost.prefabFiller = SceneBuilder.Fill;
			// The store's catalog, as the store console holds the game's products (id -> price in yen).
			UnityEngine.Purchasing.UnityPurchasing.catalog["stone_10"] = 120m;
			UnityEngine.Purchasing.UnityPurchasing.catalog["stone_50"] = 600m;
			var game = SceneBuilder.GameAssembly;
			foreach (var n in new[] { "SubsystemRegistration", "AfterAssembliesLoaded", "BeforeSplashScreen", "BeforeSceneLoad" })
				if (Enum.TryParse(n, out RuntimeInitializeLoadType t)) EngineHost.RunInitializeOnLoadMethods(game, t);
			if (firstScene != null) Protect(() => EngineHost.LoadScene(firstScene, false));
			EngineHost.RunInitializeOnLoadMethods(game, RuntimeInitializeLoadType.AfterSceneLoad);
		}

		/// <summary>The link the app is opened with, as the phone hands it: a campaign link's cid and code wait in
		/// DataManager.campaignData (redeemed by My Page after the login), e.g. http://app.gameserver.example/game/campaign?cid=c7&amp;code=SPRING.</summary>
		public static void OpenLink(string url)
		{
			var q = new Uri(url).Query.TrimStart('?').Split('&').Select(p => p.Split('=')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1]));
			var dm = SceneBuilder.GameType("MonoSingleton`1").MakeGenericType(SceneBuilder.GameType("DataManager")).GetProperty("instance").GetValue(null);
			var data = Activator.CreateInstance(SceneBuilder.GameType("DataManager+CampaignData"));
			foreach (var k in new[] { "cid", "code" }) data.GetType().GetField(k).SetValue(data, q.TryGetValue(k, out var v) ? v : "");
			dm.GetType().GetField("campaignData").SetValue(dm, data);
		}

		/// <summary>Runs n frames at once (no real time passes).</summary>
		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++) Protect(EngineHost.RunFrame);
		}

		/// <summary>Runs the frames of SECONDS of game time, sleeping a little real time per frame so HTTP can complete.</summary>
		public static void Wait(float seconds)
		{
			int n = Math.Max(1, (int)Math.Ceiling(seconds / EngineHost.frameStep - 1e-6));
			for (int i = 0; i < n; i++)
			{
				Protect(EngineHost.RunFrame);
				if (sleepMsPerFrame > 0) Thread.Sleep(sleepMsPerFrame);
			}
		}

		/// <summary>The object at PATH from a scene root (first segment = a root's name), active or not; null when absent.
		/// A segment NAME#N takes the Nth child named NAME.</summary>
		public static GameObject Find(string path)
		{
			var parts = path.Trim().Trim('/').Split('/');
			var roots = EngineHost.rootObjects.Where(r => r.name == parts[0]).ToList();
			foreach (var root in roots.OrderByDescending(r => r.activeInHierarchy))
			{
				var t = root.transform;
				for (int i = 1; i < parts.Length && t != null; i++) t = Child(t, parts[i]);
				if (t != null) return t.gameObject;
			}
			return null;
		}

		/// <summary>The child of that name (an active one first); "NAME#N" the Nth child of that name (from 1).</summary>
		internal static Transform Child(Transform t, string name)
		{
			// "NAME#N": the Nth child of that name (from 1), for rows made from one prefab.
			int hash = name.LastIndexOf('#'), nth;
			if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth))
			{
				string n = name.Substring(0, hash);
				for (int i = 0; i < t.childCount; i++) if (t.GetChild(i).name == n && --nth == 0) return t.GetChild(i);
				return null;
			}
			Transform inactive = null;
			for (int i = 0; i < t.childCount; i++)
			{
				var c = t.GetChild(i);
				if (c.name != name) continue;
				if (c.gameObject.activeSelf) return c;
				if (inactive == null) inactive = c;
			}
			return inactive;
		}

		/// <summary>The object's path from its scene root.</summary>
		public static string PathOf(GameObject go)
		{
			var s = go.name;
			for (var t = go.transform.parent; t != null; t = t.parent) s = t.name + "/" + s;
			return s;
		}

		/// <summary>The active hierarchy, indented, with each UILabel's text, each UIToggle's value, what a skeleton plays and a
		/// disabled button.</summary>
		public static string Dump()
		{
			var sb = new StringBuilder();
			foreach (var r in EngineHost.rootObjects) if (r.activeSelf) DumpTree(r, 0, sb);
			return sb.ToString();
		}

		static void DumpTree(GameObject go, int depth, StringBuilder sb)
		{
			sb.Append(' ', depth * 2).Append(go.name);
			foreach (var c in go.GetComponents(typeof(Component)))
			{
				if (Is(c, "UILabel")) sb.Append(" [label \"").Append(Get(c, "text")).Append("\"]");
				else if (Is(c, "UIToggle")) sb.Append(" [toggle ").Append(Get(c, "value")).Append(']');
				else if (Is(c, "SkeletonAnimation")) sb.Append(" [spine \"").Append(Get(c, "state")).Append("\"]");
				else if (Is(c, "UIButton") && Equals(Get(c, "isEnabled"), false)) sb.Append(" [disabled]");
				else if (HasStringValue(c)) sb.Append(" [input \"").Append(Get(c, "value")).Append("\"]");
				else if (Is(c, "UISlider")) sb.Append(" [slider ").Append(Get(c, "value")).Append(']');
			}
			sb.Append('\n');
			for (int i = 0; i < go.transform.childCount; i++)
			{
				var child = go.transform.GetChild(i).gameObject;
				if (child.activeSelf) DumpTree(child, depth + 1, sb);
			}
		}

		static bool Is(object o, string typeName)
		{
			for (var t = o.GetType(); t != null; t = t.BaseType) if (t.Name == typeName) return true;
			return false;
		}

		static object Get(object o, string member)
		{
			try
			{
				var p = o.GetType().GetProperty(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (p != null) return p.GetValue(o);
				return o.GetType().GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(o);
			}
			catch (Exception e) { return "<" + (e.InnerException ?? e).GetType().Name + ">"; }
		}

		static bool HasStringValue(Component c)
		{
			if (c is Transform) return false;
			var p = c.GetType().GetProperty("value", BindingFlags.Instance | BindingFlags.Public);
			if (p != null) return p.PropertyType == typeof(string) && p.CanWrite && p.CanRead;
			var f = c.GetType().GetField("value", BindingFlags.Instance | BindingFlags.Public);
			return f != null && f.FieldType == typeof(string);
		}

		/// <summary>Runs one typed command (click, press, drag, send, type, wait, dump, frames) and returns what it printed.
		/// Commands other than wait/dump are followed by framesPerCommand frames.</summary>
		public static string Execute(string line)
		{
			var toks = Tokenize(line ?? "", out var rests);
			if (toks.Count == 0) return "";
			string cmd = toks[0].ToLowerInvariant();
			try
			{
				switch (cmd)
				{
					case "wait":
					{
						if (toks.Count < 2 || !float.TryParse(toks[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var s)) return "error: wait SECONDS";
						Wait(s);
						return "waited " + s.ToString(CultureInfo.InvariantCulture) + "s (time " + Time.time.ToString("0.###", CultureInfo.InvariantCulture) + ")";
					}
					case "frames":
					{
						if (toks.Count < 2 || !int.TryParse(toks[1], out var n)) return "error: frames N";
						Frames(n);
						return "ran " + n + " frames";
					}
					case "dump":
						return Dump().TrimEnd('\n');
					case "click":
					case "press":
					{
						if (toks.Count < 2) return "error: " + cmd + " PATH";
						var go = Find(toks[1]);
						if (go == null) return "error: no object " + toks[1];
						if (!go.activeInHierarchy) return "error: " + toks[1] + " is not active";
						string r = Protect(() =>
						{
							if (cmd == "click") go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
							else
							{
								go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
								go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
							}
						});
						Frames(framesPerCommand);
						return r ?? (cmd == "click" ? "clicked " : "pressed ") + PathOf(go);
					}
					case "send":
					{
						if (toks.Count < 3) return "error: send PATH METHOD [ARG...]";
						var go = Find(toks[1]);
						if (go == null) return "error: no object " + toks[1];
						string r = Send(go, toks[2], toks.Skip(3).ToList(), toks.Count > 3 ? Unquote(rests[3]) : null);
						Frames(framesPerCommand);
						return r;
					}
					case "drag":
					{
						if (toks.Count < 3) return "error: drag PATH TARGET_PATH";
						GameObject go = Find(toks[1]), over = Find(toks[2]);
						if (go == null || over == null) return "error: no object " + (go == null ? toks[1] : toks[2]);
						if (!go.activeInHierarchy) return "error: " + toks[1] + " is not active";
						string r = Protect(() => Drag(go, over));
						Frames(framesPerCommand);
						return r ?? "dragged " + PathOf(go) + " to " + PathOf(over);
					}
					case "type":
					{
						if (toks.Count < 2) return "error: type PATH TEXT";
						var go = Find(toks[1]);
						if (go == null) return "error: no object " + toks[1];
						string text = toks.Count > 2 ? Unquote(rests[2]) : "";
						// A slider (scroll bar) takes a number from 0 to 1, as a drag of its thumb would leave it.
						var c = go.GetComponents(typeof(Component)).FirstOrDefault(x => HasStringValue(x) || Is(x, "UISlider"));
						if (c == null) return "error: " + toks[1] + " has no input field";
						string r = Protect(() =>
						{
							var p = c.GetType().GetProperty("value", BindingFlags.Instance | BindingFlags.Public);
							if (p != null) p.SetValue(c, p.PropertyType == typeof(float) ? (object)float.Parse(text, CultureInfo.InvariantCulture) : text);
							else c.GetType().GetField("value", BindingFlags.Instance | BindingFlags.Public).SetValue(c, text);
						});
						Frames(framesPerCommand);
						return r ?? "typed \"" + text + "\" into " + PathOf(go);
					}
					default:
						return "error: unknown command " + toks[0] + " (click, press, drag, send, type, wait, frames, dump, quit)";
				}
			}
			catch (Exception e)
			{
				return "error: " + (e.InnerException ?? e).Message;
			}
		}

		/// <summary>
		/// One finger, as NGUI's UICamera delivers it: OnPress(true) to the object; a pull of 120 upwards (out of a list, as a
		/// list's icon is pulled onto the party), then a move over the target: the first move makes the pressed object the
		/// dragged one (OnDragStart), each move sends OnDrag to the dragged one (a handler may hand the touch on); the release
		/// sends OnDragEnd to the dragged object, OnPress(false) to the pressed one and OnDrop to the target.
		/// </summary>
		static void Drag(GameObject from, GameObject over)
		{
			var touch = new UICamera.MouseOrTouch { current = from, pressed = from };
			Action<Vector3> at = w => { UICamera.currentTouch = touch; UICamera.lastEventPosition = touch.pos = UICamera.currentCamera.WorldToScreenPoint(w); };
			UICamera.hoveredObject = from;
			at(from.transform.position);
			from.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			Frames(1);
			foreach (var w in new[] { from.transform.position + new Vector3(0, 120, 0), over.transform.position })
			{
				at(w);
				UICamera.hoveredObject = over;
				if (touch.dragged == null)
				{
					touch.dragged = touch.pressed;
					touch.dragged.SendMessage("OnDragStart", SendMessageOptions.DontRequireReceiver);
				}
				touch.dragged.SendMessage("OnDrag", Vector2.zero, SendMessageOptions.DontRequireReceiver);
				Frames(1);
			}
			touch.current = over;
			touch.dragged.SendMessage("OnDragEnd", SendMessageOptions.DontRequireReceiver);
			touch.pressed.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			over.SendMessage("OnDrop", touch.dragged, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>Calls METHOD on the first of the object's components that has it (private included), as a button's
		/// EventDelegate would; an IEnumerator result is started as a coroutine of that component. args are the words
		/// after METHOD ("null" for no object); a one-parameter method takes the whole rest of the line (rest) as its argument;
		/// parameters left over get their default.</summary>
		static string Send(GameObject go, string method, List<string> args, string rest)
		{
			int n = args.Count;
			foreach (var c in go.GetComponents(typeof(MonoBehaviour)))
			{
				var ms = new List<MethodInfo>();
				for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					ms.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == method && !m.ContainsGenericParameters));
				var mi = ms.FirstOrDefault(m => m.GetParameters().Length == n)
					?? (n > 1 ? ms.FirstOrDefault(m => m.GetParameters().Length == 1) : null)
					?? ms.Where(m => m.GetParameters().Length > n).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
				if (mi == null) continue;
				var ps = mi.GetParameters();
				var words = ps.Length == 1 && n >= 1 ? new List<string> { rest } : args;
				var vals = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++)
				{
					if (i >= words.Count) { vals[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue : ParseArg(ps[i].ParameterType, null, out _); continue; }
					vals[i] = ParseArg(ps[i].ParameterType, words[i], out var err);
					if (err != null) return "error: " + err;
				}
				string r = Protect(() =>
				{
					var res = mi.Invoke(c, vals);
					if (res is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
				});
				return r ?? "sent " + method + " to " + c.GetType().Name + " on " + PathOf(go);
			}
			return "error: no component on " + PathOf(go) + " has a method " + method + " taking " + n + " argument(s)";
		}

		static object ParseArg(Type t, string arg, out string err)
		{
			err = null;
			if (arg == null || (arg == "null" && !t.IsValueType && t != typeof(string))) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				var go = Find(arg);
				// A plain name that is no object stands for the scene file's button of that name, for handlers that
				// read which button was tapped by its name (e.g. MypageSubMenu.OnPressSubMenu "Config"); outside the
				// scene, it lasts while the game holds it (a popup hands it back later).
				if (go == null && t == typeof(GameObject) && arg.IndexOf('/') < 0) { go = EngineHost.CreatePrefab(arg); go.autoAddComponents = false; }
				if (go == null) { err = "no object " + arg; return null; }
				if (t == typeof(GameObject)) return go;
				var c = go.GetComponents(typeof(Component)).FirstOrDefault(t.IsInstanceOfType);
				if (c == null) err = arg + " has no " + t.Name;
				return c;
			}
			try
			{
				if (t == typeof(string) || t == typeof(object)) return arg;
				if (t.IsEnum) return Enum.Parse(t, arg, true);
				return Convert.ChangeType(arg, Nullable.GetUnderlyingType(t) ?? t, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				err = "cannot read \"" + arg + "\" as " + t.Name;
				return null;
			}
		}

		/// <summary>Splits a command line into words ("quoted words" allowed); rests[i] is the raw text from word i to the end.</summary>
		static List<string> Tokenize(string line, out List<string> rests)
		{
			var toks = new List<string>();
			rests = new List<string>();
			int i = 0;
			while (true)
			{
				while (i < line.Length && char.IsWhiteSpace(line[i])) i++;
				if (i >= line.Length) break;
				rests.Add(line.Substring(i).TrimEnd());
				var sb = new StringBuilder();
				if (line[i] == '"')
				{
					i++;
					while (i < line.Length && line[i] != '"') sb.Append(line[i++]);
					i++;
				}
				else while (i < line.Length && !char.IsWhiteSpace(line[i])) sb.Append(line[i++]);
				toks.Add(sb.ToString());
			}
			return toks;
		}

		static string Unquote(string s)
		{
			return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
		}

		/// <summary>Runs game code; an exception is printed (as Unity logs it) and returned as an error line, the player goes on.</summary>
		static string Protect(Action a)
		{
			try { a(); return null; }
			catch (Exception e)
			{
				var inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				Debug.LogException(inner);
				return "error: " + inner.GetType().Name + ": " + inner.Message;
			}
		}
	}
}
