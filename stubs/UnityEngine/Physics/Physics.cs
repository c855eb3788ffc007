// Stands in for Unity's engine (UnityEngine.Physics): skeleton, filled in by the physics part of the stand-in.
namespace UnityEngine
{
	public static partial class Physics
	{
		// Called by the player loop once each fixed step: moves rigidbodies and raises trigger/collision messages.
		internal static void FixedStep(float dt)
		{
		}
	}
}
