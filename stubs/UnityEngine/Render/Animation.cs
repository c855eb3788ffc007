// Stands in for Unity's engine (UnityEngine.Animation, Animator and their clips and states): plain: keeps the
// parameters, the state names and the play state it is given and animates nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class AnimationClip : Object
	{
		public float length;
	}

	public partial class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public bool enabled;
		public float time;
		public float speed = 1f;

		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}
	}

	public partial class Animation : Behaviour
	{
		public AnimationClip clip;
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s))
					states[name] = s = new AnimationState { name = name };
				return s;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in states.Values)
					if (s.enabled)
						return true;
				return false;
			}
		}

		public bool Play()
		{
			return Play(clip != null ? clip.name : "");
		}

		public bool Play(string animation)
		{
			Stop();
			AnimationState s = this[animation];
			s.enabled = true;
			s.time = 0f;
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState s in states.Values)
				s.enabled = false;
		}

		public void Stop(string name)
		{
			this[name].enabled = false;
		}
	}

	public partial class RuntimeAnimatorController : Object
	{
	}

	public struct AnimatorStateInfo
	{
		internal string state;
		public float normalizedTime;
		public float length;
	}

	public partial class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1f;
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		readonly Dictionary<int, string> layerStates = new Dictionary<int, string>();

		public bool isInitialized
		{
			get { return gameObject.activeInHierarchy; }
		}

		object get(string name)
		{
			object v;
			return parameters.TryGetValue(name, out v) ? v : null;
		}

		public void SetTrigger(string name) { parameters[name] = true; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { return get(name) is bool b && b; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { return get(name) is float f ? f : 0f; }

		public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
		{
			layerStates[layer < 0 ? 0 : layer] = stateName;
		}
	}
}
