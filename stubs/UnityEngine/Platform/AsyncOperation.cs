// Stands in for Unity's engine (UnityEngine.AsyncOperation): real: a coroutine that yields one waits until it is
// done, at least to the next frame (it is also an enumerator that runs while not done). The engine's loaders call Complete() when the work is over.
using System;
using System.Collections;

namespace UnityEngine
{
	public class AsyncOperation : IEnumerator
	{
		private Action<AsyncOperation> _completed;

		public bool isDone { get; private set; }

		// Raised when done; a handler added afterwards runs at once.
		public event Action<AsyncOperation> completed
		{
			add
			{
				if (isDone)
					value(this);
				else
					_completed += value;
			}
			remove { _completed -= value; }
		}

		internal void Complete()
		{
			isDone = true;
			_completed?.Invoke(this);
		}

		object IEnumerator.Current { get { return null; } }
		bool IEnumerator.MoveNext() { return !isDone; }
		void IEnumerator.Reset() { }
	}
}
