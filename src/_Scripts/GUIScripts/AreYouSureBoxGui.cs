/*
 * A confirm-or-cancel dialog. create instantiates a prefab under the GUI root, wires both buttons
 * and the optional labels, and can disable a menu until the dialog is destroyed. Either button
 * runs its callback and then destroys the dialog, and OnDestroy enables the overridden menu again.
 * A Cancel or Open Menu press counts as cancel; it is read from the owner, or, when there is no
 * owner, from the system player and every playing player.
 */
using UnityEngine;
using Rewired;

public class AreYouSureBoxGui : MonoBehaviour 
{
	public UISelectButtonWithKeys masterSelector;
	protected GamePlayManager.PlayerEntity ownerPlayerEntity;

	protected SimpleGameMenu menuToOverride;

	public SimpleGameMenuButtonBehaviour acceptButtonBehaviour;
	public SimpleGameMenuButtonBehaviour cancelButtonBehaviour;

	public UILabel acceptButtonLabel;
	public UILabel cancelButtonLabel;
	
	public UILabel infoTextLabel;

	protected GameMenuButton.OnClick onAccept;
	protected GameMenuButton.OnClick onCancel;
	
	/// <summary>
	/// Each label is replaced only when the prefab has it and the given text is non-empty, so empty
	/// arguments keep the prefab's own text.
	/// </summary>
	static public AreYouSureBoxGui create( GameMenuButton.OnClick onAccept, GameMenuButton.OnClick onCancel, GamePlayManager.PlayerEntity ownerPlayerEntity=null, string prefabName="AreYouSureBoxGui", SimpleGameMenu menuToOverride=null, string acceptText="", string cancelText="", string infoText="" )
	{
		GameObject go = NGUITools.AddChild (GameOptions.Self.GuiRoot, (GameObject)Resources.Load("GuiPrefabs/"+prefabName) );
	
		AreYouSureBoxGui ret = go.GetComponent<AreYouSureBoxGui>();
		
		ret.onAccept = onAccept;
		ret.onCancel = onCancel;
		
		if ( menuToOverride != null )
		{
			ret.menuToOverride = menuToOverride;
			menuToOverride.disable();
		}
	
		if ( ret.acceptButtonLabel!=null && !acceptText.IsNullOrEmpty() )
			ret.acceptButtonLabel.text = acceptText;
		if ( ret.cancelButtonLabel!=null && !cancelText.IsNullOrEmpty() )
			ret.cancelButtonLabel.text = cancelText;
			
		if ( ret.infoTextLabel!=null && !infoText.IsNullOrEmpty() )
			ret.infoTextLabel.text = infoText;
		
		ret.acceptButtonBehaviour.setOnClick(ret.acceptButton);
		ret.cancelButtonBehaviour.setOnClick(ret.cancelButton);
	
		ret.ownerPlayerEntity = ownerPlayerEntity;
		ret.masterSelector.setOwner (ownerPlayerEntity);
	
		return ret;
	}
	
	/// <summary>
	/// Rewires an existing instance; it neither creates a new one nor touches menuToOverride.
	/// </summary>
	public virtual void initialize ( GameMenuButton.OnClick _onAccept, GameMenuButton.OnClick _onCancel, GamePlayManager.PlayerEntity _ownerPlayerEntity = null )
	{
		onAccept = _onAccept;
		onCancel = _onCancel;
		acceptButtonBehaviour.setOnClick(acceptButton);
		cancelButtonBehaviour.setOnClick(cancelButton);
		ownerPlayerEntity = _ownerPlayerEntity;
		masterSelector.setOwner (ownerPlayerEntity);
	}
	
	protected virtual void Update ()
	{
		// With no owner, the system player is checked first and then each playing player. The
		// first press found cancels and returns, so cancel runs at most once per frame from this
		// method.
		if ( ownerPlayerEntity == null )
		{
			if ( ReInput.players.GetSystemPlayer().GetButtonDown("Cancel") || ReInput.players.GetSystemPlayer().GetButtonDown("Open Menu") )
			{
				EvilAudioManager.Self.PlaySFX("GLOBAL", "cancel", EvilAudioManager.LoopType.NoLoop);
				cancelButton();
				return;
			}
		
			foreach (GamePlayManager.PlayerEntity pe in GamePlayManager.Self.playingPlayers)
			{
				if ( pe.playerRewiredInput.GetButtonDown("Cancel") || pe.playerRewiredInput.GetButtonDown("Open Menu") )
				{
					EvilAudioManager.Self.PlaySFX("GLOBAL", "cancel", EvilAudioManager.LoopType.NoLoop);
					cancelButton();
					return;
				}
			}
		}
		else
		{
			if ( ownerPlayerEntity.playerRewiredInput.GetButtonDown("Cancel") || ownerPlayerEntity.playerRewiredInput.GetButtonDown("Open Menu") )
			{
				EvilAudioManager.Self.PlaySFX("GLOBAL", "cancel", EvilAudioManager.LoopType.NoLoop);
				cancelButton();
				return;
			}
		}
	}
	
	/// <summary>
	/// The callback runs before Destroy, so it can still use the dialog's objects.
	/// </summary>
	public virtual void acceptButton (GameObject sender=null)
	{
		if ( onAccept != null )
			onAccept (sender);

		Destroy (gameObject);
	}
	
	public virtual void cancelButton (GameObject sender=null)
	{
		if ( onCancel != null )
			onCancel (sender);

		Destroy (gameObject);
	}
	
	/// <summary>
	/// Enables the disabled menu again whichever way the dialog goes away.
	/// </summary>
	void OnDestroy ()
	{
		if ( menuToOverride != null )
			menuToOverride.enable();
	}
}
