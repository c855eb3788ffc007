// Stands in for Unity's engine (UnityEngine.Coroutine and the yield instructions): real: a coroutine runs to its
// first yield at once, then resumes in the player loop when what it yielded is done (Host.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Phase
		{
			Update,
			EndOfFrame
		}

		internal static readonly List<Coroutine> all = new List<Coroutine>();

		internal MonoBehaviour owner;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitFor;
		float resumeAt;
		int yieldFrame;

		Coroutine()
		{
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			// A null routine gives null here; Unity's StartCoroutine throws a
			// NullReferenceException instead.
			if (routine == null)
			{
				return null;
			}
			if (!owner.gameObject.activeInHierarchy)
			{
				Host.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			all.Add(c);
			c.Step();
			return c;
		}

		internal static void Stop(MonoBehaviour owner)
		{
			foreach (Coroutine c in all)
			{
				if (c.owner == (object)owner)
				{
					c.stack.Clear();
				}
			}
			all.RemoveAll(c => c.stack.Count == 0);
		}

		// Resumes every coroutine that waits for this phase and whose wait is over.
		internal static void Run(Phase phase)
		{
			foreach (Coroutine c in all.ToArray())
			{
				if (c.stack.Count > 0 && c.Ready(phase))
				{
					c.Step();
				}
			}
			all.RemoveAll(c => c.stack.Count == 0);
		}

		bool Ready(Phase phase)
		{
			if (waitFor is WaitForEndOfFrame)
			{
				return phase == Phase.EndOfFrame;
			}
			if (phase != Phase.Update || Time.frameCount <= yieldFrame)
			{
				return false;
			}
			if (waitFor is WaitForSeconds)
			{
				return Time.time >= resumeAt;
			}
			Coroutine inner = waitFor as Coroutine;
			AsyncOperation operation = waitFor as AsyncOperation;
			return (inner == null || inner.done) && (operation == null || operation.isDone);
		}

		void Step()
		{
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Host.LogException(e);
					stack.Clear();
					break;
				}
				if (stack.Count == 0)
				{
					return;
				}
				if (!more)
				{
					stack.Pop();
					continue;
				}
				object value = top.Current;
				IEnumerator nested = value as IEnumerator;
				if (nested != null)
				{
					stack.Push(nested);
					continue;
				}
				Coroutine inner = value as Coroutine;
				if (inner != null && inner.done)
				{
					continue;
				}
				waitFor = value;
				yieldFrame = Time.frameCount;
				WaitForSeconds wait = value as WaitForSeconds;
				if (wait != null)
				{
					resumeAt = Time.time + wait.seconds;
				}
				return;
			}
			done = true;
		}
	}
}
