// Stands in for Unity's engine (UnityEngine.Transform): skeleton, filled in by the core part of the stand-in.
namespace UnityEngine
{
	public partial class Transform : Component
	{
	}
}
