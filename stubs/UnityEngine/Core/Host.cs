// Stands in for Unity's engine: the player loop. Host.RunFrame() runs one frame (messages, coroutines,
// invokes, physics, destroys, time) for the start and the tests to drive. Skeleton, filled in by the core part.
namespace UnityEngine
{
	public static partial class Host
	{
		public static void RunFrame()
		{
			Input.BeginFrame();
			Physics.FixedStep(0.02f);
		}
	}
}
