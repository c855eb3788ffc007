/*
 * A confirmation box whose button selector objects are hidden for keyboard users and shown
 * otherwise. Accept and cancel only forward the sender to the stored callbacks when those are set.
 */
using UnityEngine;

public class BeliefApplyRevertGui : AreYouSureBoxGui
{
	#region public variables
	public GameObject revertButtonSelector;
	public GameObject applyButtonSelector;
	#endregion
	#region Overridden methods
	/// <summary>
	/// An empty override, so the base Update logic never runs for this box.
	/// </summary>
	protected override void Update()
	{
		
	}
	public override void initialize(GameMenuButton.OnClick _onAccept, GameMenuButton.OnClick _onCancel, GamePlayManager.PlayerEntity _ownerPlayerEntity = null)
	{
		base.initialize(_onAccept, _onCancel, _ownerPlayerEntity);
		// Reads the owner entity after base.initialize has run with _ownerPlayerEntity.
		if(ownerPlayerEntity.playerController.isUsingKeyboard)
		{
			revertButtonSelector.SetActive(false);
			applyButtonSelector.SetActive(false);
		}
		else
		{
			revertButtonSelector.SetActive(true);
			applyButtonSelector.SetActive(true);
		}		
	}
	
	/// <summary>
	/// Calls only onAccept, replacing whatever the base acceptButton does.
	/// </summary>
	public override void acceptButton(GameObject sender = null)
	{
		if(onAccept != null)
		{
			onAccept(sender);
		}
	}

	public override void cancelButton(GameObject sender = null)
	{
		if(onCancel != null)
		{
			onCancel(sender);
		}
	}
	#endregion

}
