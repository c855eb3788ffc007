using UnityEngine;

/// <summary>
/// The game's log: messages go to Unity's log at the level of their LogMode.
/// </summary>
public class EvilLogger
{
	public static void log(string message, LogMode mode = LogMode.info)
	{
		switch (mode)
		{
			case LogMode.warning:
				Debug.LogWarning(message);
				break;
			case LogMode.error:
				Debug.LogError(message);
				break;
			default:
				Debug.Log(message);
				break;
		}
	}

	// Writes the machine the game runs on at the head of the log.
	public static void logSystemInfo()
	{
		log("OS: " + SystemInfo.operatingSystem);
		log("CPU: " + SystemInfo.processorCount + " core, " + SystemInfo.processorType);
		log("Mem: " + SystemInfo.systemMemorySize + "Mb");
		log("Gfx: " + SystemInfo.graphicsDeviceName + " " + SystemInfo.graphicsDeviceVersion + " " + SystemInfo.graphicsMemorySize + "Mb");
		log("Res: " + Screen.width + "x" + Screen.height);
	}
}
