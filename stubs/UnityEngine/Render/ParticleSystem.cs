// Stands in for Unity's engine (UnityEngine.ParticleSystem): plain: keeps its settings and its play state and
// simulates no particle. A system that does not loop stops by itself once its duration and its particles'
// lifetime have passed, as Unity's does.
namespace UnityEngine
{
	public partial class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public float constant;

			public MinMaxCurve(float constant)
			{
				this.constant = constant;
			}

			public static implicit operator MinMaxCurve(float constant)
			{
				return new MinMaxCurve(constant);
			}
		}

		public struct EmissionModule
		{
			readonly ParticleSystem ps;

			internal EmissionModule(ParticleSystem ps)
			{
				this.ps = ps;
			}

			public MinMaxCurve rate { get { return ps.emissionRate; } set { ps.emissionRate = value.constant; } }
		}

		public bool loop = true;
		public float duration = 5f;
		public bool playOnAwake = true;
		public float startLifetime = 5f;
		public float emissionRate = 10f;
		bool started, paused, playing;
		float startedAt, pausedAt;

		public EmissionModule emission
		{
			get { return new EmissionModule(this); }
		}

		// Playing time since the last Play, held while paused.
		public float time
		{
			get { return (paused ? pausedAt : Time.time) - startedAt; }
		}

		// Until it is first told or asked anything, it plays if it plays on awake.
		void wake()
		{
			if (!started)
			{
				started = true;
				playing = playOnAwake;
				startedAt = Time.time;
			}
		}

		public bool isPlaying
		{
			get
			{
				wake();
				return playing && !paused && (loop || time < duration + startLifetime);
			}
		}

		public bool isPaused
		{
			get { return paused; }
		}

		public bool isStopped
		{
			get { return !isPlaying && !paused; }
		}

		public void Play(bool withChildren = true)
		{
			wake();
			if (paused)
				startedAt += Time.time - pausedAt;
			else if (!isPlaying)
				startedAt = Time.time;
			playing = true;
			paused = false;
		}

		public void Pause(bool withChildren = true)
		{
			if (isPlaying)
			{
				pausedAt = Time.time;
				paused = true;
			}
		}

		public void Stop(bool withChildren = true)
		{
			wake();
			playing = false;
			paused = false;
		}
	}
}
