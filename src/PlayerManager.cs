using UnityEngine;

/// <summary>
/// The player's body in a scene being edited: the editor moves it to its camera when it closes, and takes the
/// controls from it while it is open (every other script on the object and below stops).
/// </summary>
public class PlayerManager : MonoBehaviour
{
	private static PlayerManager self;

	public static PlayerManager Self
	{
		get
		{
			if (self == null)
				self = FindObjectOfType(typeof(PlayerManager)) as PlayerManager;
			return self;
		}
	}

	public void disableController(bool disable)
	{
		foreach (MonoBehaviour script in GetComponentsInChildren<MonoBehaviour>(true))
		{
			if (script != this)
				script.enabled = !disable;
		}
	}
}
