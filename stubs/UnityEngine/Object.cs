// Stand-in for UnityEngine (Unity engine): Object (identity, destroyed-as-null, Instantiate, Destroy, Find), HideFlags.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int lastId;
		readonly int instanceId = ++lastId;
		internal bool destroyed;
		string objName = "";

		public virtual string name { get { return objName; } set { objName = value ?? ""; } }
		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return instanceId; }
		public override int GetHashCode() { return instanceId; }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		// ---- Destroy ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			EngineHost.pendingDestroy.Add((obj, EngineHost.time + Math.Max(0f, t)));
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// allowDestroyingAssets is ignored and any object is destroyed. Unity refuses to destroy
		/// assets unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			if (obj is GameObject go) go.DestroyTree(true);
			else if (obj is Transform tr) tr.gameObject.DestroyTree(true);
			else if (obj is Component c) c.DestroyComponent();
			else obj.destroyed = true;
		}
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			// For a child object, the whole tree is marked through its root. Unity applies
			// DontDestroyOnLoad only to root objects and logs a warning for others.
			go.transform.root.gameObject.dontDestroy = true;
		}

		// ---- Find ----
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var result = new List<Object>();
			foreach (var r in EngineHost.roots.ToArray())
			{
				if (!r || !r.activeSelf) continue;
				foreach (var go in r.SelfAndDescendants(false))
				{
					if (type.IsAssignableFrom(typeof(GameObject))) result.Add(go);
					foreach (var c in go.components)
						if (type.IsInstanceOfType(c) && !c.destroyed) result.Add(c);
				}
			}
			return result.ToArray();
		}

		// ---- Instantiate ----
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }
		public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
		public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null, null); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, position, rotation); }

		static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				// Objects outside a GameObject tree get a shallow member copy, so their reference
				// fields are shared with the original. Unity copies their serialized data instead.
				var copy = (Object)original.MemberwiseClone();
				typeof(Object).GetField("instanceId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, ++lastId);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var clone = CopyTree(srcGo, map);
			clone.name = srcGo.name + "(Clone)";
			EngineHost.roots.Remove(clone);
			var t = clone.transform;
			t.localPosition = srcGo.transform.localPosition;
			t.localRotation = srcGo.transform.localRotation;
			t.localScale = srcGo.transform.localScale;
			if (parent != null)
			{
				t.SetParentRaw(parent);
				if (worldStays && !pos.HasValue) { t.position = srcGo.transform.position; t.rotation = srcGo.transform.rotation; }
			}
			else EngineHost.roots.Add(clone);
			if (pos.HasValue) t.position = pos.Value;
			if (rot.HasValue) t.rotation = rot.Value;
			// Field values, with references into the copied tree remapped.
			foreach (var kv in map.ToArray())
				if (kv.Key is Component sc && !(sc is Transform)) Serializer.CopyFields(sc, (Component)kv.Value, map);
			if (clone.activeInHierarchy) clone.ActivateTree();
			return original is GameObject ? clone : (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name);
			go.SetActiveRaw(src.activeSelf);
			go.layer = src.layer;
			go.tag = src.tag;
			go.autoAddComponents = src.autoAddComponents;
			go.hideFlags = src.hideFlags;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (var c in src.components)
			{
				if (c is Transform) continue;
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				go.AttachRaw(cc);
				map[c] = cc;
			}
			foreach (Transform child in src.transform)
			{
				var cg = CopyTree(child.gameObject, map);
				EngineHost.roots.Remove(cg);
				cg.transform.localPosition = child.localPosition;
				cg.transform.localRotation = child.localRotation;
				cg.transform.localScale = child.localScale;
				cg.transform.SetParentRaw(go.transform);
			}
			return go;
		}

		/// <summary>Unity's serialization rules for copying a component's fields (Instantiate).</summary>
		internal static class Serializer
		{
			static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

			internal static FieldInfo[] SerializedFields(Type t)
			{
				lock (fieldCache)
				{
					if (fieldCache.TryGetValue(t, out var fs)) return fs;
					var list = new List<FieldInfo>();
					for (var tt = t; tt != null && tt != typeof(Object) && tt != typeof(object); tt = tt.BaseType)
					{
						foreach (var f in tt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							if (f.IsInitOnly || f.IsNotSerialized || f.IsLiteral) continue;
							if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
							list.Add(f);
						}
					}
					return fieldCache[t] = list.ToArray();
				}
			}

			internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
			{
				if (src is Behaviour sb) ((Behaviour)dst).enabled = sb.enabled;
				foreach (var f in SerializedFields(src.GetType()))
				{
					var v = f.GetValue(src);
					if (TryCopy(v, f.FieldType, map, 0, out var nv)) f.SetValue(dst, nv);
				}
			}

			static bool TryCopy(object v, Type declared, Dictionary<object, object> map, int depth, out object result)
			{
				result = v;
				// A null field stays null on the copy. Unity gives a null field of a serializable
				// class a fresh instance.
				if (v == null) return true;
				var t = v.GetType();
				if (v is Object uo) { if (map.TryGetValue(uo, out var m)) result = m; return true; }
				if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return true;
				if (depth > 7) return false;
				if (v is Delegate || v is IDictionary) return false;
				if (t.IsArray)
				{
					var a = (Array)v;
					var na = Array.CreateInstance(t.GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) { TryCopy(a.GetValue(i), t.GetElementType(), map, depth + 1, out var e); na.SetValue(e, i); }
					result = na;
					return true;
				}
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				{
					var l = (IList)v;
					var nl = (IList)Activator.CreateInstance(t);
					var et = t.GetGenericArguments()[0];
					foreach (var e in l) { TryCopy(e, et, map, depth + 1, out var ne); nl.Add(ne); }
					result = nl;
					return true;
				}
				// Structs are copied as they are, with no [Serializable] check and no remapping of
				// object references held inside them, unlike Unity.
				if (t.IsValueType) return true;
				if (!t.IsSerializable || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return false;
				// A plain object reached twice maps to one shared copy. Unity serializes such
				// classes by value, so each field would get its own copy.
				if (map.TryGetValue(v, out var done)) { result = done; return true; }
				var copy = Activator.CreateInstance(t, true);
				map[v] = copy;
				foreach (var f in SerializedFields(t))
				{
					if (TryCopy(f.GetValue(v), f.FieldType, map, depth + 1, out var fv)) f.SetValue(copy, fv);
				}
				result = copy;
				return true;
			}
		}
	}
}
