// Stands in for Unity's engine (UnityEngine.MonoBehaviour): real: the player loop finds its messages by name
// (Host.cs) and its coroutines (Coroutine.cs).
using System.Collections;

namespace UnityEngine
{
	public partial class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutine.Start(this, routine);
		}

		public void StopAllCoroutines()
		{
			Coroutine.Stop(this);
		}
	}
}
