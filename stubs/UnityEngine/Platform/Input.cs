// Stands in for Unity's engine (UnityEngine.Input): skeleton, filled in by the platform part of the stand-in.
namespace UnityEngine
{
	public static partial class Input
	{
		// Called by the player loop at the start of each frame: takes the state the driver fed in for this frame.
		internal static void BeginFrame()
		{
		}
	}
}
