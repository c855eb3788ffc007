// Stands in for Unity's engine (UnityEngine.AsyncOperation): real: a coroutine that yields one waits until it is
// done, at least to the next frame (Coroutine.cs). The engine's loaders call Complete() when the work is over.
namespace UnityEngine
{
	/// <summary>
	/// Only isDone here; Unity's also reports progress.
	/// </summary>
	public class AsyncOperation
	{
		public bool isDone { get; private set; }

		internal void Complete()
		{
			isDone = true;
		}
	}
}
