// Stand-in for the Lobi SDK's recording and account bridges (Kayac.Lobi.SDK: LobiCoreBridge, LobiRecBridge): a recorded
// video is kept as its title; posting shares it (kept in `posts`) and closes the post view, which calls back the object and method registered.
using System.Collections.Generic;
using UnityEngine;

namespace Kayac.Lobi.SDK
{
	public static class LobiCoreBridge
	{
		/// <summary>Signed in to Lobi; no account service is here, so it starts signed out.</summary>
		public static bool signedIn;

		public static bool IsSignedIn()
		{
			return signedIn;
		}
	}

	public static class LobiRecBridge
	{
		/// <summary>The recorded video not yet shared or removed (the host or a test records one); null when there is none.</summary>
		public static string recordedMovie;
		/// <summary>Videos shared so far: title, description, score, category.</summary>
		public static readonly List<string[]> posts = new List<string[]>();
		static string dismissObject, dismissMethod;

		public static void RegisterDismissingPostVideoViewNotification(string gameObjectName, string methodName)
		{
			dismissObject = gameObjectName;
			dismissMethod = methodName;
		}

		public static bool HasMovie()
		{
			return recordedMovie != null;
		}

		public static void PresentLobiPost(string title, string description, long score, string category)
		{
			if (recordedMovie == null) return;
			posts.Add(new[] { title, description, score.ToString(), category });
			Debug.Log("Lobi: video posted: " + title);
			recordedMovie = null;
			// The post view closes at once: the registered object hears of it.
			GameObject go = dismissObject == null ? null : GameObject.Find(dismissObject);
			if (go != null) go.SendMessage(dismissMethod, "posted");
		}

		public static void RemoveUnretainedVideo()
		{
			recordedMovie = null;
		}
	}
}
