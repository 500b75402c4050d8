using System.Collections.Generic;
using UnityEngine;

namespace GuildBattle
{
	/// <summary>
	/// A point particle flying along a path of timed positions (local space), moved in a straight line between
	/// them; at the last point it calls back and removes itself.
	/// </summary>
	public class ParticleAnimation : MonoBehaviour
	{
		public class Data
		{
			public Vector3 position;
			public float time;

			public Data(Vector3 position, float time)
			{
				this.position = position;
				this.time = time;
			}
		}

		List<Data> path;
		System.Action onFinished;
		float startTime;

		public void Play(List<Data> path, System.Action onFinished)
		{
			this.path = path;
			this.onFinished = onFinished;
			startTime = Time.time;
			if (path.Count > 0) transform.localPosition = path[0].position;
		}

		void Update()
		{
			if (path == null) return;
			float t = Time.time - startTime;
			for (int i = 1; i < path.Count; i++)
			{
				if (t < path[i].time)
				{
					Data a = path[i - 1], b = path[i];
					transform.localPosition = Vector3.Lerp(a.position, b.position, (t - a.time) / (b.time - a.time));
					return;
				}
			}
			if (path.Count > 0) transform.localPosition = path[path.Count - 1].position;
			path = null;
			if (onFinished != null) onFinished();
			Destroy(gameObject);
		}
	}
}
