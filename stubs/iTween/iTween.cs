// Stand-in for iTween (tweening plug-in): MoveTo and ScaleTo over a time, run by the frame loop.
using UnityEngine;

public class iTween : MonoBehaviour
{
	bool scale;
	Vector3 from, to;
	float time, elapsed;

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
		if (scale) transform.localScale = v; else transform.position = v;
		if (k >= 1f) Destroy(this);
	}

	void Update()
	{
		if (time <= 0f) return;
		elapsed += Time.deltaTime;
		Apply(Mathf.Clamp01(elapsed / time));
	}
}
