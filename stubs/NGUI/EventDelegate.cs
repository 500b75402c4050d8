// Stand-in for NGUI (Tasharen's UI kit): EventDelegate, a callback or a (target, method name) pair whose method is found and called by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	/// <summary>An argument of the target method: a fixed value, or an object (or one of its fields/properties).</summary>
	[Serializable]
	public class Parameter
	{
		public UnityEngine.Object obj;
		public string field;
		[NonSerialized] public Type expectedType = typeof(void);
		object mValue;

		public object value
		{
			get
			{
				if (mValue != null) return mValue;
				if (obj == null) return null;
				if (string.IsNullOrEmpty(this.field)) return obj;
				Type t = obj.GetType();
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				PropertyInfo pi = t.GetProperty(this.field, flags);
				if (pi != null) return pi.GetValue(obj, null);
				FieldInfo fi = t.GetField(this.field, flags);
				return fi != null ? fi.GetValue(obj) : null;
			}
			set { mValue = value; }
		}
	}

	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	[SerializeField] Parameter[] mParameters;
	public bool oneShot = false;

	Callback mCachedCallback;
	bool mRawDelegate;
	bool mCached;
	MethodInfo mMethod;

	public EventDelegate() { }
	public EventDelegate(Callback call) { Set(call); }
	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

	public MonoBehaviour target
	{
		get { return mTarget; }
		set { mTarget = value; mCachedCallback = null; mRawDelegate = false; mCached = false; mMethod = null; }
	}

	public string methodName
	{
		get { return mMethodName; }
		set { mMethodName = value; mCachedCallback = null; mRawDelegate = false; mCached = false; mMethod = null; }
	}

	/// <summary>One entry per argument of the target method, made when first asked for.</summary>
	public Parameter[] parameters
	{
		get
		{
			if (!mCached) Cache();
			return mParameters;
		}
	}

	public bool isValid
	{
		get
		{
			if (!mCached) Cache();
			return (mRawDelegate && mCachedCallback != null) || (mTarget != null && !string.IsNullOrEmpty(mMethodName));
		}
	}

	public bool isEnabled
	{
		get
		{
			if (!mCached) Cache();
			if (mRawDelegate && mCachedCallback != null) return true;
			if (mTarget == null) return false;
			return mTarget.enabled;
		}
	}

	void Set(Callback call)
	{
		Clear();
		if (call != null)
		{
			// Every callback is kept as a raw delegate here. NGUI keeps one as a raw delegate only
			// when its target is not a MonoBehaviour; otherwise it stores the target and method
			// name and calls the method by reflection.
			mRawDelegate = true;
			mCachedCallback = call;
			mMethodName = call.Method.Name;
			mTarget = call.Target as MonoBehaviour;
			mCached = true;
		}
	}

	public void Set(MonoBehaviour target, string methodName)
	{
		Clear();
		mTarget = target;
		mMethodName = methodName;
	}

	public void Clear()
	{
		mTarget = null;
		mMethodName = null;
		mRawDelegate = false;
		mCachedCallback = null;
		mParameters = null;
		mCached = false;
		mMethod = null;
	}

	/// <summary>Finds the target's method by name (private ones and base classes' too) and sizes the parameters to it.</summary>
	void Cache()
	{
		mCached = true;
		if (mRawDelegate) return;
		mMethod = null;
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) { if (mParameters == null) mParameters = new Parameter[1] { new Parameter() }; return; }
		for (Type t = mTarget.GetType(); t != null && mMethod == null; t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name == mMethodName && m.ReturnType == typeof(void)) { mMethod = m; break; }
			}
		}
		if (mMethod == null) { Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType()); return; }
		ParameterInfo[] info = mMethod.GetParameters();
		if (mParameters == null || mParameters.Length != info.Length)
		{
			var old = mParameters;
			mParameters = new Parameter[info.Length];
			for (int i = 0; i < info.Length; i++) mParameters[i] = old != null && i < old.Length && old[i] != null ? old[i] : new Parameter();
		}
		for (int i = 0; i < info.Length; i++) mParameters[i].expectedType = info[i].ParameterType;
	}

	/// <summary>Calls the callback or the target's method; false when there is nothing to call.</summary>
	public bool Execute()
	{
		if (!mCached) Cache();
		if (mCachedCallback != null) { mCachedCallback(); return true; }
		if (mMethod == null || mTarget == null) return false;
		object[] args = null;
		if (mParameters != null && mParameters.Length > 0)
		{
			args = new object[mParameters.Length];
			for (int i = 0; i < args.Length; i++)
			{
				object v = mParameters[i].value;
				Type et = mParameters[i].expectedType;
				if (v != null && et != typeof(void) && !et.IsInstanceOfType(v) && v is IConvertible) v = Convert.ChangeType(v, et);
				if (v == null && et.IsValueType && et != typeof(void)) v = Activator.CreateInstance(et);
				args[i] = v;
			}
		}
		mMethod.Invoke(mTarget, args);
		return true;
	}

	public override bool Equals(object obj)
	{
		if (obj == null) return !isValid;
		if (obj is Callback cb) return mRawDelegate ? Equals(mCachedCallback, cb) : (mTarget == cb.Target as MonoBehaviour && mMethodName == cb.Method.Name);
		if (obj is EventDelegate del) return mTarget == del.mTarget && mMethodName == del.mMethodName && (!mRawDelegate || !del.mRawDelegate || Equals(mCachedCallback, del.mCachedCallback));
		return false;
	}

	public override int GetHashCode() { return mMethodName != null ? mMethodName.GetHashCode() : 0; }

	/// <summary>Runs every delegate of the list; one-shot ones are removed after running. An exception is logged, as NGUI does.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count;)
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				try { del.Execute(); }
				catch (Exception ex)
				{
					Exception e = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
					Debug.LogError(e.ToString());
				}
				if (i >= list.Count) break;
				if (list[i] != del) continue;
				if (del.oneShot) { list.RemoveAt(i); continue; }
			}
			++i;
		}
	}

	public static bool IsValid(List<EventDelegate> list)
	{
		if (list == null) return false;
		foreach (EventDelegate del in list) if (del != null && del.isValid) return true;
		return false;
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		var del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return;
		list.Clear();
		list.Add(del);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list) if (d != null && d.Equals(callback)) return d;
		var del = new EventDelegate(callback) { oneShot = oneShot };
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev.oneShot); }

	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null || ev == null) return;
		foreach (EventDelegate d in list) if (d != null && d.Equals(ev)) return;
		if (ev.mRawDelegate) list.Add(new EventDelegate(ev.mCachedCallback) { oneShot = oneShot });
		else
		{
			var copy = new EventDelegate(ev.target, ev.methodName) { oneShot = oneShot };
			if (ev.mParameters != null && ev.mParameters.Length > 0)
			{
				copy.mParameters = new Parameter[ev.mParameters.Length];
				for (int i = 0; i < ev.mParameters.Length; i++) copy.mParameters[i] = ev.mParameters[i];
			}
			list.Add(copy);
		}
	}
}
