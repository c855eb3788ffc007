// Stands in for Unity's engine (UnityEngine.Time): real: simulated time, advanced by the player loop (Host.cs)
// one frame of Host.frameLength seconds at a time; realtimeSinceStartup follows the frames too.
namespace UnityEngine
{
	public static class Time
	{
		static float frameDelta;
		internal static bool inFixedStep;
		internal static float frameTime;

		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;

		public static int frameCount { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float fixedTime { get; internal set; }

		public static float time
		{
			get { return inFixedStep ? fixedTime : frameTime; }
		}

		public static float deltaTime
		{
			get { return inFixedStep ? fixedDeltaTime : frameDelta; }
		}

		public static float realtimeSinceStartup
		{
			get { return unscaledTime; }
		}

		// The length of the coming frame in game time.
		internal static void BeginFrame()
		{
			frameDelta = Host.frameLength * timeScale;
		}

		internal static void EndFrame()
		{
			frameTime += frameDelta;
			unscaledTime += Host.frameLength;
			frameCount++;
		}

		internal static void Reset()
		{
			frameTime = unscaledTime = fixedTime = 0f;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
