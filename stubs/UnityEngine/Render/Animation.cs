// Stands in for Unity's engine (UnityEngine.Animation, Animator and their clips and states): plain: keeps the
// parameters, the state names and the play state it is given and animates nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class AnimationClip : Object
	{
	}

	public partial class AnimationState
	{
		public string name;
		public bool enabled;
		public float time;
	}

	public partial class Animation : Behaviour
	{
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

		/// <summary>
		/// Any name plays and returns true, making a state when needed; Unity returns false when
		/// the component has no clip of that name.
		/// </summary>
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
	}

	public partial class RuntimeAnimatorController : Object
	{
	}

	public partial class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1f;
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public bool isInitialized
		{
			get { return gameObject.activeInHierarchy; }
		}

		public void SetTrigger(string name) { parameters[name] = true; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
	}
}
