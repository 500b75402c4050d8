/*
 * Runs a WWWEx bundle download as a UniRx coroutine observable. CoLoad polls it once a frame,
 * reporting progress, then either raises WWWExErrorException or emits the bundle once and
 * completes.
 */
using System;
using System.Collections;
using UnityEngine;
using UniRx;

namespace Runtime.SmartPhone.Model
{
	/// <summary>Asset bundle downloads (WWWEx) as observables: one bundle, or a WWWExErrorException.</summary>
	public static class ObservableWWWEx
	{
		public class Progress
		{
			public string name;
			public float progress;

			public Progress(string name, float progress)
			{
				this.name = name;
				this.progress = progress;
			}
		}

		public static IObservable<AssetBundle> LoadFromCacheOrDownload(string url, string name, Hash128 hash, IProgress<Progress> progress = null)
		{
			// The coroutine starts on subscription, so each subscriber runs its own download.
			return Observable.FromCoroutine<AssetBundle>(o => CoLoad(o, url, name, hash, progress));
		}

		private static IEnumerator CoLoad(IObserver<AssetBundle> observer, string url, string name, Hash128 hash, IProgress<Progress> progress)
		{
			using (var www = new WWWEx(url, name, hash.ToString()))
			{
				while (!www.isDone)
				{
					if (progress != null) progress.Report(new Progress(name, www.progress));
					yield return null;
				}
				// On error, no bundle and no final 1f progress are sent.
				if (www.error != null)
				{
					observer.OnError(new WWWExErrorException(url, www.error));
					yield break;
				}
				// The polling loop ends before reporting completion, so 1f is sent here.
				if (progress != null) progress.Report(new Progress(name, 1f));
				observer.OnNext(www.assetBundle);
				observer.OnCompleted();
			}
		}
	}
}
