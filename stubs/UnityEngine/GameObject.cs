// Stand-in for UnityEngine (Unity engine): GameObject (active flag, components, Find, SendMessage), SendMessageOptions, PrimitiveType.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool active = true;
		internal bool dontDestroy;
		/// <summary>An asset (prefab loaded from Resources or a bundle): never active in a scene.</summary>
		internal bool isAsset;

		/// <summary>Stands for a prefab: GetComponent of a missing MonoBehaviour or Collider type adds it (set by the host's scene builder).</summary>
		public bool autoAddComponents;
		/// <summary>
		/// A plain field in this stub, so any int is kept, while Unity's layer setter rejects
		/// values outside 0 to 31 with an error.
		/// </summary>
		public int layer;
		/// <summary>
		/// A plain field in this stub, so any string can be set, while Unity throws when a tag the
		/// project does not define is assigned.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			base.name = name;
			AttachRaw(new Transform());
			EngineHost.roots.Add(this);
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get
			{
				var t = transform;
				for (; t.parent != null; t = t.parent) if (!t.gameObject.active) return false;
				return t.gameObject.active && !t.gameObject.isAsset;
			}
		}
		public bool isStatic { get; set; }

		/// <summary>
		/// Only compares strings in this stub; Unity also logs an error when asked about a tag the
		/// project does not define.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }

		internal void SetActiveRaw(bool value) { active = value; }
		internal void AttachRaw(Component c)
		{
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour mb) EngineHost.behaviours.Add(mb);
		}

		public void SetActive(bool value)
		{
			if (active == value || destroyed) return;
			bool was = activeInHierarchy;
			active = value;
			bool now = activeInHierarchy;
			if (was == now) return;
			if (now) ActivateTree();
			else DeactivateTree();
		}

		/// <summary>Awake (first time) and OnEnable down the tree, for objects now active in hierarchy.</summary>
		internal void ActivateTree()
		{
			if (destroyed || !active) return;
			foreach (var c in components.ToArray())
			{
				if (c.destroyed || !(c is Behaviour b)) continue;
				if (b is MonoBehaviour mb && !mb.awoken)
				{
					mb.awoken = true;
					mb.CallMessage("Awake");
					if (destroyed || !active) return;
				}
				if (b.enabled && !b.enabledCalled) b.DoEnable();
			}
			foreach (Transform child in transform.Children()) child.gameObject.ActivateTree();
		}

		internal void DeactivateTree()
		{
			foreach (Transform child in transform.Children()) if (child.gameObject.active) child.gameObject.DeactivateTree();
			foreach (var c in components.ToArray())
				if (c is Behaviour b && b.enabledCalled) b.DoDisable();
			Coroutine.StopFor(this);
		}

		internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
		{
			if (!includeInactive && !active) yield break;
			yield return this;
			foreach (Transform child in transform.Children())
				foreach (var g in child.gameObject.SelfAndDescendants(includeInactive)) yield return g;
		}

		internal void DestroyTree(bool detach)
		{
			if (destroyed) return;
			if (activeInHierarchy) DeactivateTree();
			foreach (Transform child in transform.Children()) child.gameObject.DestroyTree(false);
			foreach (var c in components.ToArray())
			{
				if (c is MonoBehaviour mb && mb.awoken) mb.CallMessage("OnDestroy");
				c.MarkDestroyed();
			}
			if (detach)
			{
				var p = transform.parent;
				if (p != null) p.children.Remove(transform);
				EngineHost.roots.Remove(this);
			}
			destroyed = true;
		}

		// ---- Components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) { return AddComponent(type, null); }
		/// <summary>As AddComponent; fill (the host's prefab filler) fills the new component's fields before its Awake.</summary>
		Component AddComponent(Type type, Action<Component> fill)
		{
			if (destroyed) return null;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var rt in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (rt != null && !rt.IsAbstract && GetComponent(rt) == null) AddComponent(rt);
			var c = (Component)Activator.CreateInstance(type, true);
			AttachRaw(c);
			if (fill != null) fill(c);
			if (activeInHierarchy && c is Behaviour b)
			{
				if (b is MonoBehaviour mb && !mb.awoken) { mb.awoken = true; mb.CallMessage("Awake"); }
				if (!c.destroyed && b.enabled && !b.enabledCalled && activeInHierarchy) b.DoEnable();
			}
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			if (destroyed) return null;
			foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			// A collider too: a scene file's tappable widget (button, input) carries one.
			if (autoAddComponents && (typeof(MonoBehaviour).IsAssignableFrom(type) || typeof(Collider).IsAssignableFrom(type)) && !type.IsAbstract && !type.ContainsGenericParameters)
				return AddComponent(type, EngineHost.prefabFiller);
			return null;
		}
		public Component GetComponent(string type)
		{
			return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
		}
		public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			foreach (var g in SelfAndDescendants(includeInactive))
			{
				var c = g.components.FirstOrDefault(x => !x.destroyed && type.IsInstanceOfType(x));
				if (c != null) return c;
			}
			// A prefab stand-in holds what is asked of it, as with GetComponent.
			return autoAddComponents ? GetComponent(type) : null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return new Component[0];
			return SelfAndDescendants(includeInactive).SelectMany(g => g.components.Where(c => !c.destroyed && type.IsInstanceOfType(c))).ToArray();
		}

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public T GetComponentInParent<T>(bool includeInactive) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }
		public Component GetComponentInParent(Type type) { return GetComponentInParent(type, false); }
		public Component GetComponentInParent(Type type, bool includeInactive)
		{
			for (var t = transform; t != null; t = t.parent)
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				var c = t.gameObject.components.FirstOrDefault(x => !x.destroyed && type.IsInstanceOfType(x));
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			var list = new List<T>();
			for (var t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		// ---- Find ----
		/// <summary>Finds an active GameObject by name, or by path ("a/b") from a root.</summary>
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.Contains("/"))
			{
				var path = name.TrimStart('/');
				int i = path.IndexOf('/');
				string first = i < 0 ? path : path.Substring(0, i);
				foreach (var r in EngineHost.roots.ToArray())
				{
					if (!r || !r.activeSelf || r.name != first) continue;
					if (i < 0) return r;
					var t = r.transform.Find(path.Substring(i + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (var r in EngineHost.roots.ToArray())
			{
				if (!r) continue;
				var g = r.SelfAndDescendants(false).FirstOrDefault(x => x.name == name);
				if (g != null) return g;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return EngineHost.roots.ToArray().Where(r => r).SelectMany(r => r.SelfAndDescendants(false)).Where(g => g.tag == tag).ToArray();
		}

		/// <summary>
		/// Gives an empty GameObject named after the type; Unity's primitive also gets a mesh
		/// filter, a mesh renderer and a collider.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type) { return new GameObject(type.ToString()); }

		// ---- Messages ----
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool any = false;
			for (var t = transform; t != null; t = t.parent) any |= t.gameObject.Deliver(methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool any = false;
			foreach (var g in SelfAndDescendants(false).ToArray()) any |= g.Deliver(methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		/// <summary>Calls METHOD on every MonoBehaviour of this object (private ones included); true when one had it.</summary>
		internal bool Deliver(string methodName, object value)
		{
			if (destroyed || !activeInHierarchy) return false;
			bool any = false;
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) any |= mb.CallByName(methodName, value, true);
			return any;
		}
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
