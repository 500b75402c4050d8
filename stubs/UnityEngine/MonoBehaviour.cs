// Stand-in for UnityEngine (Unity engine): MonoBehaviour (messages by reflection, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		public bool useGUILayout { get; set; } = true;

		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

		/// <summary>Instance methods named NAME with 0 or 1 parameter, private ones and those of base classes included.</summary>
		internal static MethodInfo[] FindMethods(Type type, string name)
		{
			lock (methodCache)
			{
				if (methodCache.TryGetValue((type, name), out var ms)) return ms;
				var list = new List<MethodInfo>();
				for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
							list.Add(m);
				return methodCache[(type, name)] = list.ToArray();
			}
		}

		/// <summary>Engine message (Awake, Start, Update...): called when declared; Start may be a coroutine.</summary>
		internal void CallMessage(string name)
		{
			var ms = FindMethods(GetType(), name);
			var m = ms.FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m == null) return;
			EngineHost.Call(() =>
			{
				var r = m.Invoke(this, null);
				if (r is IEnumerator e) StartCoroutine(e);
			});
		}

		/// <summary>SendMessage/Invoke: calls METHOD with VALUE (or none); a method returning IEnumerator starts as a coroutine.</summary>
		internal bool CallByName(string name, object value, bool withArg)
		{
			var ms = FindMethods(GetType(), name);
			if (ms.Length == 0) return false;
			MethodInfo m = null;
			object[] args = null;
			if (withArg && value != null)
				m = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsInstanceOfType(value));
			if (m != null) args = new[] { value };
			else
			{
				m = ms.FirstOrDefault(x => x.GetParameters().Length == 0);
				if (m == null)
				{
					m = ms.FirstOrDefault(x => x.GetParameters().Length == 1);
					var pt = m.GetParameters()[0].ParameterType;
					if (value != null && !pt.IsInstanceOfType(value))
					{
						Debug.LogError("Failed to call function " + name + " of class " + GetType().Name + ": argument of type " + value.GetType().Name + " does not fit " + pt.Name);
						return true;
					}
					args = new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
				}
			}
			EngineHost.Call(() =>
			{
				var r = m.Invoke(this, args);
				if (r is IEnumerator e) StartCoroutine(e);
			});
			return true;
		}

		// ---- Coroutines ----
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (destroyed || go == null || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				// On an inactive object this stub returns a Coroutine already marked done, unlike
				// Unity, which logs the same error and returns null.
				return new Coroutine(this, routine, null) { done = true };
			}
			var c = new Coroutine(this, routine, null);
			c.Begin();
			return c;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = FindMethods(GetType(), methodName).FirstOrDefault(x => typeof(IEnumerator).IsAssignableFrom(x.ReturnType));
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
			var c = StartCoroutine(e);
			c.methodName = methodName;
			return c;
		}
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var c in EngineHost.coroutines.ToArray()) if (c.owner == this && c.root == routine) c.Stop();
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Stop(); }
		public void StopCoroutine(string methodName)
		{
			foreach (var c in EngineHost.coroutines.ToArray()) if (c.owner == this && c.methodName == methodName) c.Stop();
		}
		public void StopAllCoroutines() { Coroutine.StopFor(this); }

		// ---- Invoke ----
		public void Invoke(string methodName, float time)
		{
			EngineHost.invokes.Add(new EngineHost.InvokeEntry { target = this, method = methodName, due = EngineHost.time + Math.Max(0f, time) });
		}
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EngineHost.invokes.Add(new EngineHost.InvokeEntry { target = this, method = methodName, due = EngineHost.time + Math.Max(0f, time), repeat = repeatRate });
		}
		public void CancelInvoke() { EngineHost.invokes.RemoveAll(e => e.target == (object)this); }
		public void CancelInvoke(string methodName) { EngineHost.invokes.RemoveAll(e => e.target == (object)this && e.method == methodName); }
		public bool IsInvoking() { return EngineHost.invokes.Any(e => e.target == (object)this); }
		public bool IsInvoking(string methodName) { return EngineHost.invokes.Any(e => e.target == (object)this && e.method == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}
}
