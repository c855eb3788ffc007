// Time that builds up while a condition lasts (a player out of the camera's bounds, a walk on water): the caller
// feeds it each frame with iterateEvent, which says when the required time is reached, and cancels it as soon
// as the condition stops.
public class TimeBuildupEvent
{
	private float elapsed;

	// Adds deltaTime; true once the built-up time reaches requiredTime
	public bool iterateEvent(float deltaTime, float requiredTime)
	{
		elapsed += deltaTime;
		return elapsed >= requiredTime;
	}

	public void CancelEvent()
	{
		elapsed = 0f;
	}
}
