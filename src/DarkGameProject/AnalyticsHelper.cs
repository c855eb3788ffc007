/// <summary>
/// Static methods that take an arena or challenge outcome string, or a level with an elapsed time.
/// </summary>
public static class AnalyticsHelper
{

	public static void ArenaComplete(string outcome)
	{
	}

	public static void ChallengeComplete(string outcome)
	{
	}


	public static void LevelUp(int level, int elapsedTime)
	{
	}

	

}
