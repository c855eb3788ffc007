// Stands in for Unity's engine (UnityEngine.GameObject): skeleton, filled in by the core part of the stand-in.
namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		public Transform transform;
	}
}
