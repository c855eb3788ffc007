// Stands in for Unity's engine (UnityEngine.Events): real: runtime invocation lists of UnityActions.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	public abstract class UnityEventBase<TAction> where TAction : Delegate
	{
		private readonly List<TAction> calls = new List<TAction>();

		public void AddListener(TAction call) { calls.Add(call); }
		public void RemoveListener(TAction call) { calls.Remove(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public int GetPersistentEventCount() { return 0; }

		// A copy, so that a listener may add or remove listeners while the event runs.
		protected TAction[] Calls { get { return calls.ToArray(); } }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase<UnityAction>
	{
		public void Invoke()
		{
			foreach (UnityAction call in Calls)
				call();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
	{
		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in Calls)
				call(arg0);
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
	{
		public void Invoke(T0 arg0, T1 arg1)
		{
			foreach (UnityAction<T0, T1> call in Calls)
				call(arg0, arg1);
		}
	}
}
