// Stands in for Unity's engine (UnityEngine.AudioSource, AudioClip, AudioListener, UnityEngine.Audio's mixer):
// plain: keeps the state it is given and sounds nothing. A source plays from Play until Stop, or until its
// clip's length has passed when it does not loop.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public partial class AudioMixer : Object
	{
		readonly Dictionary<string, float> values = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			values[name] = value;
			return true;
		}
	}

	public partial class AudioMixerGroup : Object
	{
	}
}

namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic, Linear
	}

	public partial class AudioClip : Object
	{
		public float length;
	}

	public partial class AudioListener : Behaviour
	{
	}

	public partial class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public bool bypassReverbZones;
		public int priority = 128;
		public float spatialBlend;
		public float spread;
		public float dopplerLevel = 1f;
		public float reverbZoneMix = 1f;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public AudioRolloffMode rolloffMode;
		public Audio.AudioMixerGroup outputAudioMixerGroup;
		bool playing;
		float startedAt;

		// Seconds into the clip.
		public float time
		{
			get
			{
				if (!playing)
					return 0f;
				float t = (Time.unscaledTime - startedAt) * Mathf.Abs(pitch);
				return clip != null && clip.length > 0f && loop ? t % clip.length : t;
			}
			set { startedAt = Time.unscaledTime - value / Mathf.Max(Mathf.Abs(pitch), 0.0001f); }
		}

		public bool isPlaying
		{
			get { return playing && (loop || clip == null || time < clip.length); }
		}

		public void Play()
		{
			startedAt = Time.unscaledTime;
			playing = true;
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
		{
		}

		public void Stop()
		{
			playing = false;
		}
	}
}
