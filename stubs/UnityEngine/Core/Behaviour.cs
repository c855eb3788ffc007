// Stands in for Unity's engine (UnityEngine.Behaviour): skeleton, filled in by the core part of the stand-in.
namespace UnityEngine
{
	public partial class Behaviour : Component
	{
		public bool enabled = true;
	}
}
