/*
 * A one-button alert. create builds the prefab under the GUI root, wires the accept button and
 * labels, and can disable a menu until the alert is destroyed. A Cancel or Open Menu press accepts
 * rather than cancels; it is read from the owner, or, when there is no owner, from the system
 * player and every playing player. The accepted flag lets the callback run at most once, and
 * OnDestroy runs it with a null sender if the alert is destroyed without being accepted.
 */
using UnityEngine;
using Rewired;

public class AlertBoxGui : MonoBehaviour 
{
	public UISelectButtonWithKeys masterSelector;
	protected GamePlayManager.PlayerEntity ownerPlayerEntity;

	protected SimpleGameMenu menuToOverride;

	public SimpleGameMenuButtonBehaviour acceptButtonBehaviour;
	
	public UILabel acceptButtonLabel;
	
	public UILabel infoTextLabel;

	protected GameMenuButton.OnClick onAccept;
		
	/// <summary>
	/// Set before the callback runs, so acceptButton and OnDestroy never both call onAccept.
	/// </summary>
	private bool accepted=false;

	static public AlertBoxGui create( GameMenuButton.OnClick onAccept, GamePlayManager.PlayerEntity ownerPlayerEntity=null, string prefabName="AlertBoxGui", SimpleGameMenu menuToOverride=null, string acceptText="", string infoText="" )
	{
		GameObject go = NGUITools.AddChild (GameOptions.Self.GuiRoot, (GameObject)Resources.Load("GuiPrefabs/"+prefabName) );
	
		AlertBoxGui ret = go.GetComponent<AlertBoxGui>();
		
		ret.onAccept = onAccept;
	
		if ( menuToOverride != null )
		{
			ret.menuToOverride = menuToOverride;
			menuToOverride.disable();
		}
	
		// Labels change only when the prefab has them and the text is non-empty.
		if ( ret.acceptButtonLabel!=null && !acceptText.IsNullOrEmpty() )
			ret.acceptButtonLabel.text = acceptText;
			
		if ( ret.infoTextLabel!=null && !infoText.IsNullOrEmpty() )
			ret.infoTextLabel.text = infoText;
		
		ret.acceptButtonBehaviour.setOnClick(ret.acceptButton);
	
		ret.ownerPlayerEntity = ownerPlayerEntity;
		ret.masterSelector.setOwner (ownerPlayerEntity);
	
		return ret;
	}
	
	public virtual void initialize ( GameMenuButton.OnClick _onAccept, GamePlayManager.PlayerEntity _ownerPlayerEntity = null )
	{
		onAccept = _onAccept;
		acceptButtonBehaviour.setOnClick(acceptButton);
		ownerPlayerEntity = _ownerPlayerEntity;
		masterSelector.setOwner (ownerPlayerEntity);
	}
	
	protected virtual void Update ()
	{
		// Every key press here plays the confirm sound and goes through acceptButton, so it is
		// subject to the same run-once rule.
		if ( ownerPlayerEntity == null )
		{
			if ( ReInput.players.GetSystemPlayer().GetButtonDown("Cancel") || ReInput.players.GetSystemPlayer().GetButtonDown("Open Menu") )
			{
				EvilAudioManager.Self.PlaySFX("GLOBAL", "confirm", EvilAudioManager.LoopType.NoLoop);
				acceptButton();
				return;
			}
		
			foreach (GamePlayManager.PlayerEntity pe in GamePlayManager.Self.playingPlayers)
			{
				if ( pe.playerRewiredInput.GetButtonDown("Cancel") || pe.playerRewiredInput.GetButtonDown("Open Menu") )
				{
					EvilAudioManager.Self.PlaySFX("GLOBAL", "confirm", EvilAudioManager.LoopType.NoLoop);
					acceptButton();
					return;
				}
			}
		}
		else
		{
			if ( ownerPlayerEntity.playerRewiredInput.GetButtonDown("Cancel") || ownerPlayerEntity.playerRewiredInput.GetButtonDown("Open Menu") )
			{
				EvilAudioManager.Self.PlaySFX("GLOBAL", "confirm", EvilAudioManager.LoopType.NoLoop);
				acceptButton();
				return;
			}
		}
	}
	
	public virtual void acceptButton (GameObject sender=null)
	{
		if ( accepted )
			return;
		
		accepted = true;
		
		if ( onAccept != null )
			onAccept (sender);

		Destroy (gameObject);
	}
	
	void OnDestroy ()
	{
		// Covers an alert destroyed by other code: its caller still receives the accept callback,
		// with a null sender.
		if ( !accepted && onAccept!=null )
		{
			accepted = true;
			onAccept (null);
		}
			
		if ( menuToOverride != null )
			menuToOverride.enable();
	}
}
