/*
 * Shows a text popup that hides an optional menu until any system-player button is released. It
 * then calls onClose once, plays the cancel sound and destroys itself; OnDestroy re-enables the
 * overridden menu.
 */
using UnityEngine;

public class DisclamerGui : MonoBehaviour
{
	public static DisclamerGui create(OnClose onClose, string text, SimpleGameMenu menuToOverride = null)
	{
		GameObject g = (GameObject)Instantiate (Resources.Load ("GuiPrefabs/DisclamerGui"));
		DisclamerGui ml = g.GetComponent<DisclamerGui> ();
		// The overridden menu is disabled for as long as the popup exists.
		if(menuToOverride != null)
		{
			ml.menuToOverride = menuToOverride;
			menuToOverride.disable();
		}
		ml.onClose = onClose;
		ml.label.text = text;

		return ml;
	}

	public UILabel label;

	public delegate void OnClose();

	protected SimpleGameMenu menuToOverride;

	private OnClose onClose;
	private bool closed;

	void Update()
	{
		if (Rewired.ReInput.players.SystemPlayer.GetAnyButtonUp())
		{
			// closed keeps onClose from running a second time.
			if(!closed) onClose();

			EvilAudioManager.Self.PlaySFX("GLOBAL", "cancel", EvilAudioManager.LoopType.NoLoop);
			closed = true;
			Destroy (this.gameObject);
		}
	}

	void OnDestroy()
	{
		if(menuToOverride != null)
		{
			menuToOverride.enable ();
		}
	}
}
