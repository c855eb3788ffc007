using UnityEngine;

/// <summary>
/// The game's own clocks, beside Unity's (RenderTimerType.UnityUpdate).
/// timers[0] is the gameplay clock (RenderTimerType.EvilGameplay): GamePlayManager sets its scale to 0 while the game
/// is paused. timers[1] is the interface clock (RenderTimerType.EvilInterface): it goes on in pause.
/// Each clock runs on Unity's frame time times its own scale.
/// </summary>
public static class EvilTimer
{
	public class Timer
	{
		float _scale = 1f;
		float _time;
		float lastUnityTime;

		public float scale
		{
			get { return _scale; }
			set
			{
				// the time run so far counts at the old scale
				update();
				_scale = value;
			}
		}

		public float time
		{
			get
			{
				update();
				return _time;
			}
		}

		public float deltaTime
		{
			get { return Time.deltaTime * _scale; }
		}

		public float fixedDeltaTime
		{
			get { return Time.fixedDeltaTime * _scale; }
		}

		void update()
		{
			float now = Time.unscaledTime;
			_time += Mathf.Max(0f, now - lastUnityTime) * _scale;
			lastUnityTime = now;
		}
	}

	public static Timer[] timers = new Timer[] { new Timer(), new Timer() };

	public static float time(int timer = 0)
	{
		return timers[timer].time;
	}

	public static float deltaTime(int timer = 0)
	{
		return timers[timer].deltaTime;
	}

	public static float fixedDeltaTime(int timer = 0)
	{
		return timers[timer].fixedDeltaTime;
	}
}
