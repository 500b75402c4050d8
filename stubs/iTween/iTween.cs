// Stand-in for iTween (tweening plug-in): MoveTo, ScaleTo and ValueTo over a time, run by the frame loop.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	bool scale;
	Vector3 from, to;
	float time, elapsed;
	string onupdate;

	/// <summary>A table of the pairs given: key, value, key, value...</summary>
	public static Hashtable Hash(params object[] args)
	{
		var h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	/// <summary>Runs a float from "from" to "to" over "time" seconds, sending "onupdate" (a method of the target) the value each frame.</summary>
	public static void ValueTo(GameObject target, Hashtable args)
	{
		float f = Convert.ToSingle(args["from"] ?? 0f), t = Convert.ToSingle(args["to"] ?? 0f);
		var tw = target.AddComponent<iTween>();
		tw.onupdate = args["onupdate"] as string;
		tw.from = new Vector3(f, 0f, 0f); tw.to = new Vector3(t, 0f, 0f); tw.time = Convert.ToSingle(args["time"] ?? 0f);
		if (tw.time <= 0f) tw.Apply(1f);
	}

	/// <summary>Moves the object's (world) position to the point over time seconds.</summary>
	public static void MoveTo(GameObject target, Vector3 position, float time) { Launch(target, false, target.transform.position, position, time); }

	/// <summary>Scales the object's local scale to the value over time seconds.</summary>
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { Launch(target, true, target.transform.localScale, scale, time); }

	static void Launch(GameObject target, bool scale, Vector3 from, Vector3 to, float time)
	{
		var t = target.AddComponent<iTween>();
		t.scale = scale; t.from = from; t.to = to; t.time = time;
		if (time <= 0f) t.Apply(1f);
	}

	void Apply(float k)
	{
		var v = Vector3.Lerp(from, to, k);
		if (onupdate != null) gameObject.SendMessage(onupdate, v.x);
		else if (scale) transform.localScale = v; else transform.position = v;
		if (k >= 1f) Destroy(this);
	}

	void Update()
	{
		if (time <= 0f) return;
		elapsed += Time.deltaTime;
		Apply(Mathf.Clamp01(elapsed / time));
	}
}
