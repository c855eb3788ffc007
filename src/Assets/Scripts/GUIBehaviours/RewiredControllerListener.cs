using System.Collections.Generic;
using UnityEngine;
using Rewired;

/// <summary>
/// Listens to every controller (through Rewired's system player) for the given actions and tells
/// which controller did them: used where a device joins the game by pressing a button.
/// </summary>
public class RewiredControllerListener : MonoBehaviour
{
	public delegate void OnActionListened(Controller sourceController, string actionListened);

	public bool listenerActivated = false;

	private List<string> actionsToListen;
	private OnActionListened onActionListened;

	public static RewiredControllerListener create(GameObject host, List<string> actions, OnActionListened callback)
	{
		RewiredControllerListener listener = host.AddComponent<RewiredControllerListener>();
		listener.actionsToListen = actions;
		listener.onActionListened = callback;
		return listener;
	}

	void Update()
	{
		if (!listenerActivated || onActionListened == null)
			return;

		Player systemPlayer = ReInput.players.SystemPlayer;
		foreach (string action in actionsToListen)
		{
			if (systemPlayer.GetButtonDown(action))
			{
				Controller source = systemPlayer.controllers.GetLastActiveController();
				if (source != null)
					onActionListened(source, action);
				return;
			}
		}
	}
}
