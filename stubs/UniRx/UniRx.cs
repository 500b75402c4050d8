// Stand-in for UniRx (Reactive Extensions for Unity): Observable (NextFrame, FrameCountType, WhenAll, Concat, FromCoroutine), ScheduledNotifier, Subscribe/First/Take/CatchIgnore.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UniRx
{
	[Serializable]
	public struct Unit : IEquatable<Unit>
	{
		public static readonly Unit Default = new Unit();
		public bool Equals(Unit other) { return true; }
		public override string ToString() { return "()"; }
	}

	/// <summary>An observable made from a subscribe function.</summary>
	internal class AnonymousObservable<T> : IObservable<T>
	{
		readonly Func<IObserver<T>, IDisposable> subscribe;
		public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }
		public IDisposable Subscribe(IObserver<T> observer) { return subscribe(observer); }
	}

	/// <summary>An observer made from callbacks; it stops after the first error or completion.</summary>
	internal class AnonymousObserver<T> : IObserver<T>
	{
		readonly Action<T> onNext; readonly Action<Exception> onError; readonly Action onCompleted;
		public bool stopped;
		public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			this.onNext = onNext; this.onError = onError; this.onCompleted = onCompleted;
		}
		public void OnNext(T value) { if (!stopped && onNext != null) onNext(value); }
		public void OnError(Exception error)
		{
			if (stopped) return;
			stopped = true;
			if (onError != null) onError(error); else throw error;
		}
		public void OnCompleted() { if (stopped) return; stopped = true; if (onCompleted != null) onCompleted(); }
	}

	internal class ActionDisposable : IDisposable
	{
		Action action;
		public ActionDisposable(Action action) { this.action = action; }
		public void Dispose() { var a = action; action = null; if (a != null) a(); }
	}

	/// <summary>Runs the coroutines that the observables need, on a hidden object that survives scene loads.</summary>
	public class MainThreadDispatcher : MonoBehaviour
	{
		static MainThreadDispatcher instance;
		/// <summary>
		/// Runs the routine as an ordinary Unity coroutine on the dispatcher object and returns its
		/// handle for StopRoutine, unlike UniRx, whose method of this name returns nothing and
		/// steps the routine in its own micro-coroutine loop.
		/// </summary>
		public static Coroutine StartUpdateMicroCoroutine(IEnumerator routine)
		{
			if (instance == null)
			{
				var go = new GameObject("MainThreadDispatcher");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<MainThreadDispatcher>();
			}
			return instance.StartCoroutine(routine);
		}
		public static void StopRoutine(Coroutine c) { if (instance != null && c != null) instance.StopCoroutine(c); }
	}

	/// <summary>Reports progress to its subscribers.</summary>
	public class ScheduledNotifier<T> : IObservable<T>, IProgress<T>
	{
		readonly List<IObserver<T>> observers = new List<IObserver<T>>();
		public void Report(T value) { foreach (var o in observers.ToArray()) o.OnNext(value); }
		public IDisposable Subscribe(IObserver<T> observer)
		{
			observers.Add(observer);
			return new ActionDisposable(() => observers.Remove(observer));
		}
	}

	/// <summary>Which frame phase NextFrame counts.</summary>
	public enum FrameCountType { Update }

	public static class Observable
	{
		public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) { return new AnonymousObservable<T>(subscribe); }

		/// <summary>Runs the coroutine when subscribed; it reports through the observer it is given.</summary>
		public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine)
		{
			return Create<T>(o =>
			{
				var c = MainThreadDispatcher.StartUpdateMicroCoroutine(coroutine(o));
				return new ActionDisposable(() => MainThreadDispatcher.StopRoutine(c));
			});
		}

		/// <summary>One Unit on the next frame, then completion (the frame loop has one update phase).</summary>
		public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update)
		{
			// The frameCountType argument is ignored, and this stub's enum has only Update,
			// whereas UniRx also offers FixedUpdate and EndOfFrame and waits for the phase that is
			// named.
			return FromCoroutine<Unit>(o => NextFrameCore(o));
		}

		static IEnumerator NextFrameCore(IObserver<Unit> o)
		{
			yield return null;
			o.OnNext(Unit.Default);
			o.OnCompleted();
		}

		/// <summary>The last value of each source, in source order, once all have completed.</summary>
		public static IObservable<T[]> WhenAll<T>(IEnumerable<IObservable<T>> sources)
		{
			var list = sources.ToArray();
			return Create<T[]>(o =>
			{
				var values = new T[list.Length];
				int left = list.Length;
				bool failed = false;
				if (left == 0) { o.OnNext(values); o.OnCompleted(); return new ActionDisposable(null); }
				var subs = new List<IDisposable>();
				for (int i = 0; i < list.Length; i++)
				{
					int index = i;
					subs.Add(list[i].Subscribe(new AnonymousObserver<T>(v => values[index] = v,
						e => { if (!failed) { failed = true; o.OnError(e); } },
						() => { if (!failed && --left == 0) { o.OnNext(values); o.OnCompleted(); } })));
				}
				return new ActionDisposable(() => subs.ForEach(s => s.Dispose()));
			});
		}

		public static IObservable<T[]> WhenAll<T>(params IObservable<T>[] sources) { return WhenAll((IEnumerable<IObservable<T>>)sources); }

		/// <summary>The sources one after another: each is subscribed when the previous one completes.</summary>
		public static IObservable<T> Concat<T>(IEnumerable<IObservable<T>> sources)
		{
			var list = sources.ToArray();
			return Create<T>(o =>
			{
				int index = 0;
				IDisposable current = null;
				bool disposed = false;
				Action next = null;
				next = () =>
				{
					if (disposed) return;
					if (index >= list.Length) { o.OnCompleted(); return; }
					current = list[index++].Subscribe(new AnonymousObserver<T>(o.OnNext, o.OnError, () => next()));
				};
				next();
				return new ActionDisposable(() => { disposed = true; if (current != null) current.Dispose(); });
			});
		}
	}

	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
		{
			return source.Subscribe(new AnonymousObserver<T>(onNext, null, null));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
		{
			return source.Subscribe(new AnonymousObserver<T>(onNext, null, onCompleted));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			return source.Subscribe(new AnonymousObserver<T>(onNext, onError, onCompleted));
		}

		/// <summary>At most count values, then completion.</summary>
		public static IObservable<T> Take<T>(this IObservable<T> source, int count)
		{
			return Observable.Create<T>(o =>
			{
				int left = count;
				IDisposable sub = null;
				bool done = false;
				if (left <= 0) { o.OnCompleted(); return new ActionDisposable(null); }
				sub = source.Subscribe(new AnonymousObserver<T>(v =>
				{
					if (done) return;
					o.OnNext(v);
					if (--left == 0) { done = true; o.OnCompleted(); if (sub != null) sub.Dispose(); }
				}, e => { if (!done) o.OnError(e); }, () => { if (!done) o.OnCompleted(); }));
				if (done) sub.Dispose();
				return new ActionDisposable(() => { done = true; sub.Dispose(); });
			});
		}

		/// <summary>The first value that matches, then completion.</summary>
		public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Observable.Create<T>(o =>
			{
				bool done = false;
				return source.Subscribe(new AnonymousObserver<T>(v =>
				{
					if (done || !predicate(v)) return;
					done = true;
					o.OnNext(v);
					o.OnCompleted();
				}, e => { if (!done) o.OnError(e); }, () => { if (!done) o.OnError(new InvalidOperationException("sequence contains no matching element")); }));
			});
		}

		/// <summary>An error of type TException is handed to errorAction and ends the sequence quietly.</summary>
		public static IObservable<T> CatchIgnore<T, TException>(this IObservable<T> source, Action<TException> errorAction) where TException : Exception
		{
			return Observable.Create<T>(o => source.Subscribe(new AnonymousObserver<T>(o.OnNext, e =>
			{
				var ex = e as TException;
				if (ex == null) { o.OnError(e); return; }
				errorAction(ex);
				o.OnCompleted();
			}, o.OnCompleted)));
		}
	}
}
