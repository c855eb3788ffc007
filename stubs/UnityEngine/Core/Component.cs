// Stands in for Unity's engine (UnityEngine.Component): skeleton, filled in by the core part of the stand-in.
namespace UnityEngine
{
	public partial class Component : Object
	{
		public GameObject gameObject;
	}
}
