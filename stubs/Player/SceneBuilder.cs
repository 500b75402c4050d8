// Stand-in for the Unity player's scene loading: builds scene X as its (unwritten) scene file would hold it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// Builds scene X: an inactive root GameObject X with a UIRoot, SceneRoot (its _sceneId the SceneId member X) and the
	/// MonoBehaviour class named X; every serialized Component/GameObject field left null gets a child object
	/// named after the field (a prefab stand-in; a prefab asset when the field is named so), filled the same way, breadth first, depth- and size-limited.
	/// Serialized arrays, Lists, strings and [Serializable] classes are made empty, as Unity's deserializer does.
	/// </summary>
	public static class SceneBuilder
	{
		public const int MaxDepth = 6;
		public const int MaxObjects = 2000;
		const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static Assembly game;
		static Type[] gameTypes;

		/// <summary>The game's assembly (Game.dll), loaded by name so the Player needs none of its types at compile time.</summary>
		public static Assembly GameAssembly
		{
			get
			{
				if (game == null)
				{
					game = Assembly.Load("Game");
					try { gameTypes = game.GetTypes(); }
					catch (ReflectionTypeLoadException e) { gameTypes = e.Types.Where(t => t != null).ToArray(); }
				}
				return game;
			}
		}

		public static Type[] GameTypes { get { var a = GameAssembly; return gameTypes; } }

		/// <summary>The game's type by full name, or null.</summary>
		public static Type GameType(string fullName) { return GameAssembly.GetType(fullName); }

		/// <summary>Scenes whose file holds a class of another name (what their scene files would say).</summary>
		static readonly Dictionary<string, string> sceneScripts = new Dictionary<string, string>
		{
			{ "AccessoryDetail", "AcceDetail" }, { "AcceSpecialDetail", "AcceDetail" }, { "BattleMulti", "ColosseumEntry" },
			{ "ColosseumFavoriteBattleDelete", "PopupFavoriteBattle" }, { "DarknessLoginBonus", "LoginBonus" },
			{ "Event", "EventQuestArea" }, { "EventQuest", "EventQuestArea" }, { "EventQuestSelect", "EventQuestArea" },
			{ "GuildLinkField", "LinkField.LinkField" }, { "PartyBnEdit", "PartyBn" }, { "PartyPnEdit", "PartyPn" },
			{ "QuestAreaRecoveryQuestPoint", "QuestAreaRecoveryQuestPointPopup" }, { "RankingCommon", "Ranking.CommonRanking" },
			{ "ShopBasic", "ShopBase" },
		};

		/// <summary>The MonoBehaviour class the scene's file holds: the one of the table above, else the class named after the
		/// scene: global namespace first, then namespace X, then any namespace.</summary>
		public static Type SceneClass(string name)
		{
			string script;
			if (sceneScripts.TryGetValue(name, out script)) return GameType(script);
			var candidates = GameTypes.Where(t => t.Name == name && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && !t.IsNested).ToList();
			return candidates.FirstOrDefault(t => string.IsNullOrEmpty(t.Namespace))
				?? candidates.FirstOrDefault(t => t.Namespace == name)
				?? candidates.FirstOrDefault();
		}

		class Pending
		{
			public object target;
			public GameObject host;
			public int depth;
			public Type[] path;
		}

		/// <summary>Builds scene NAME (inactive); the engine activates it.</summary>
		public static GameObject Build(string name)
		{
			var root = new GameObject(name);
			root.SetActive(false);
			// Every NGUI scene's widgets sit under a UI root.
			root.AddComponent<UIRoot>();
			var sceneRootType = GameType("SceneRoot");
			var onRoot = new List<Type>();
			if (sceneRootType != null)
			{
				var sr = root.AddComponent(sceneRootType);
				var idType = GameType("SceneId");
				var idField = sceneRootType.GetField("_sceneId", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (idType != null && idType.IsEnum && idField != null && Enum.GetNames(idType).Contains(name))
					idField.SetValue(sr, Enum.Parse(idType, name));
				onRoot.Add(sceneRootType);
			}
			var sceneType = SceneClass(name);
			if (sceneType != null && sceneType != sceneRootType)
			{
				root.AddComponent(sceneType);
				onRoot.Add(sceneType);
				// The scene's class may derive from another of the game's: fields of that type refer to it too.
				for (var b = sceneType.BaseType; b != null && b.Assembly == GameAssembly; b = b.BaseType) onRoot.Add(b);
			}
			if (sceneType == null) Debug.LogWarning("Scene " + name + ": no MonoBehaviour class of that name");
			Fill(root.GetComponents(typeof(MonoBehaviour)), onRoot.ToArray());
			return root;
		}

		/// <summary>Fills a component made outside a scene (e.g. a singleton standing for a prefab) the same way.</summary>
		public static void Fill(Component c)
		{
			if (c != null) Fill(new[] { c }, new[] { c.GetType() });
		}

		static void Fill(IEnumerable<Component> components, Type[] path)
		{
			var queue = new Queue<Pending>();
			foreach (var c in components) queue.Enqueue(new Pending { target = c, host = c.gameObject, depth = 0, path = path });
			int made = 0;
			var outer = held;
			held = new List<GameObject>();
			try { while (queue.Count > 0) FillFields(queue.Dequeue(), queue, ref made); }
			finally
			{
				// Children made for component fields wait inactive until every field is filled, as a scene file's objects
				// are whole before their Awake; deepest first, so each Awake runs once its parent is activated.
				var mine = held;
				held = outer;
				for (int i = mine.Count - 1; i >= 0; i--) if (mine[i] != null) mine[i].SetActive(true);
			}
		}

		static List<GameObject> held;

		/// <summary>Fills the serialized fields, declared by the game's types, of one component or serializable object.</summary>
		static void FillFields(Pending p, Queue<Pending> queue, ref int made)
		{
			for (var t = p.target.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				if (t.Assembly != GameAssembly) continue;
				foreach (var f in t.GetFields(InstanceFields))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					if (f.GetValue(p.target) != null) continue;
					try
					{
						var v = MakeValue(f, p, queue, ref made);
						if (v != null) f.SetValue(p.target, v);
					}
					catch (Exception e)
					{
						Debug.LogWarning("Scene builder: " + t.Name + "." + f.Name + ": " + (e.InnerException ?? e).Message);
					}
				}
			}
		}

		static object MakeValue(FieldInfo f, Pending p, Queue<Pending> queue, ref int made)
		{
			var ft = f.FieldType;
			if (ft == typeof(string)) return "";
			if (ft.IsArray) return ft.GetArrayRank() == 1 ? Array.CreateInstance(ft.GetElementType(), 0) : null;
			if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
			if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
			{
				if (ft != typeof(GameObject) && p.path.Contains(ft)) return FindUp(p.host, ft, p.target);
				if (p.depth >= MaxDepth || made >= MaxObjects) return null;
				// A prefab's tween is one of NGUI's concrete tweens: an alpha tween stands for the abstract UITweener.
				if (ft == typeof(UITweener)) ft = typeof(TweenAlpha);
				if (ft.IsAbstract || ft.IsInterface || ft.ContainsGenericParameters) return null;
				if (ft == typeof(MonoBehaviour) || ft == typeof(Behaviour)) return null;
				// A field named like a prefab refers to a prefab asset (outside the scene, never awoken); others to a child.
				bool asset = f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
				var child = asset ? EngineHost.CreatePrefab(f.Name) : new GameObject(f.Name);
				if (!asset) child.transform.SetParent(p.host.transform, false);
				child.autoAddComponents = true;
				made++;
				if (ft == typeof(GameObject)) return child;
				if (ft.IsAssignableFrom(typeof(Transform))) return child.transform;
				if (!asset && held != null) { child.SetActive(false); held.Add(child); }
				var comp = child.AddComponent(ft);
				if (comp == null) return null;
				// A prefab's Animation holds its clip (scripts play anim.clip.name).
				if (comp is Animation anim && anim.clip == null) anim.clip = new AnimationClip { name = f.Name };
				queue.Enqueue(new Pending { target = comp, host = child, depth = p.depth + 1, path = p.path.Append(ft).ToArray() });
				return comp;
			}
			if (ft.IsClass && !ft.IsAbstract && !typeof(Delegate).IsAssignableFrom(ft) && !typeof(UnityEngine.Object).IsAssignableFrom(ft)
				&& ft.IsDefined(typeof(SerializableAttribute), false) && !p.path.Contains(ft) && p.depth < MaxDepth
				&& ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				var o = Activator.CreateInstance(ft, true);
				queue.Enqueue(new Pending { target = o, host = p.host, depth = p.depth + 1, path = p.path.Append(ft).ToArray() });
				return o;
			}
			return null;
		}

		/// <summary>A component of the type on the host or its parents (a reference back up the tree), not the field's owner
		/// itself, without auto-adding.</summary>
		static Component FindUp(GameObject host, Type type, object owner)
		{
			for (var t = host.transform; t != null; t = t.parent)
				foreach (var c in t.gameObject.GetComponents(typeof(Component)))
					if (type.IsInstanceOfType(c) && !ReferenceEquals(c, owner)) return c;
			return null;
		}
	}
}
