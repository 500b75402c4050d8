// Stand-in for UnityEngine (Unity engine): Coroutine and the yield instructions (WaitForSeconds, WaitForEndOfFrame, WaitUntil, ...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	/// <summary>A running coroutine: a stack of IEnumerators (nested ones run inside), resumed by the frame loop.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Phase { Fixed, Update, EndOfFrame }

		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		internal string methodName;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingOn;
		int yieldFrame;
		double resumeAt;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			this.owner = owner;
			root = routine;
			methodName = method;
			stack.Push(routine);
		}

		internal void Begin()
		{
			EngineHost.coroutines.Add(this);
			Step();
		}

		internal void Stop()
		{
			done = true;
			EngineHost.coroutines.Remove(this);
		}

		internal static void StopFor(object ownerOrGameObject)
		{
			foreach (var c in EngineHost.coroutines.ToArray())
				if (c.owner == ownerOrGameObject || c.owner.go == ownerOrGameObject) c.Stop();
		}

		/// <summary>Runs the coroutine until its next wait.</summary>
		void Step()
		{
			while (!done)
			{
				var top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Stop(); return; }
				if (done) return;
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) { Stop(); return; }
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction) && !(y is IWaitable))
				{
					stack.Push(nested);
					continue;
				}
				waitingOn = y;
				yieldFrame = Time.frameCount;
				if (y is WaitForSeconds ws) resumeAt = EngineHost.time + ws.seconds;
				else if (y is WaitForSecondsRealtime wr) resumeAt = EngineHost.unscaledTime + wr.waitTime;
				return;
			}
		}

		bool Ready(Phase phase)
		{
			var w = waitingOn;
			if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
			if (w is WaitForFixedUpdate) return phase == Phase.Fixed && Time.frameCount > yieldFrame;
			if (phase != Phase.Update) return false;
			if (w is WaitForSeconds) return EngineHost.time + 1e-6 >= resumeAt;
			if (w is WaitForSecondsRealtime) return EngineHost.unscaledTime + 1e-6 >= resumeAt;
			if (w is Coroutine c) return c.done;
			if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
			if (w is IWaitable wt) return wt.IsReady;
			return Time.frameCount > yieldFrame;
		}

		internal static void ResumeAll(Phase phase)
		{
			foreach (var c in EngineHost.coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.Stop(); continue; }
				if (c.Ready(phase)) c.Step();
			}
		}
	}

	/// <summary>Something a coroutine may wait on (AsyncOperation, requests).</summary>
	internal interface IWaitable
	{
		bool IsReady { get; }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		/// <summary>
		/// Always false here, unlike Unity, where it stays true until the time has passed; the wait
		/// works only because Coroutine.Step and Ready handle this type through resumeAt before
		/// asking keepWaiting.
		/// </summary>
		public override bool keepWaiting { get { return false; } }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}
}
