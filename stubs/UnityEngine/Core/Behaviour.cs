// Stands in for Unity's engine (UnityEngine.Behaviour): real: enabled, with OnEnable/OnDisable when toggled.
namespace UnityEngine
{
	public partial class Behaviour : Component
	{
		internal bool enabledFlag = true;
		// OnEnable was called and OnDisable not since: the behaviour takes part in the player loop
		internal bool running;
		internal bool started;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value)
				{
					return;
				}
				enabledFlag = value;
				if (value && owner != null && owner.activeInHierarchy && awoken)
				{
					Host.Enable(this);
				}
				else if (!value && running)
				{
					Host.Disable(this);
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return running; }
		}
	}
}
