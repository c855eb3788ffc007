/*
 * Logic block that opens a player's interface screen. It resolves the player entity from the
 * activating message, records which screen to show, hides the game GUI, pauses the game, plays a
 * sound and opens the interface, then fires Propagate. As a game-unit-owned block, that
 * propagation carries the sender as owner.
 */
using UnityEngine;
using System;

[System.Serializable]
public class LEBOpenPlayerInterface : LEBlockGameUnitOwned
{
	public LEBOpenPlayerInterface() {}

    public override void setup()
    {
		this.addProperty("Interface", LEBlockPropertyType.PTString);
		this.addProperty("SellMode", LEBlockPropertyType.PTBool, false);
		this.addSocket("Propagate", LESocketType.Multiple, null, LESocketMode.Out);
    }
    
    public override bool onActivate()
    {
		this.readGameUnitOwnerFromMessage ();
		GamePlayManager.PlayerEntity pe = null;
		// The player is the message sender, falling back to the lead player when the sender is
		// unknown or null; without an MDMessage, pe stays null and is passed on as is.
		object a = parentState.activeParam;
		if(a is MDMessage)
		{
			GameUnit snd = null;
			int senderId = ((MDMessage)a).sender;
			if(MessageDispatcher.units.ContainsKey(senderId))
			{
				snd = (GameUnit)MessageDispatcher.units[senderId];
				if (snd == null)
				{
					snd = (GamePlayManager.Self.getGameplay() as BelsalorGameplay).getLeaderPlayerGU();
				}
			}
			else
			{
				snd = (GamePlayManager.Self.getGameplay() as BelsalorGameplay).getLeaderPlayerGU();
			}
			pe = snd.gameObject.GetComponent<PlayerController> ().playerEntity;
		}
        // Case labels must match the names in getPropertyOptions exactly; an unmatched name leaves
        // lastOpenedInterface unchanged.
        switch (this.getPropertyString("Interface"))
        {
            case "Invenotry":
                PlayerController.lastOpenedInterface = GameInterfaceTypes.Inventory;
                break;
            case "Beliefs":
                PlayerController.lastOpenedInterface = GameInterfaceTypes.Beliefs;
				break;
			case "Journal":
                PlayerController.lastOpenedInterface = GameInterfaceTypes.Beliefs;
				break;
			case "Map":
                PlayerController.lastOpenedInterface = GameInterfaceTypes.Beliefs;
				break;
        }
		GameGui.Self.gameObject.SetActive (false);
		GamePlayManager.gamePaused = true;
		EvilAudioManager.Self.PlaySFX("GLOBAL", "toggleInventoryOn", EvilAudioManager.LoopType.NoLoop);
        PlayerController.openInterface(pe, this.getPropertyBool("SellMode"));
        this.propagate("Propagate");
        return false;
    }

	public override string stringInfo()
    {
		return "Open Interface: " + this.getPropertyString("Interface");
	}

    public override string[] getPropertyOptions(string name)
    {
        if (name == "Interface")
            return new string[] {"Invenotry", "Beliefs", "Journal", "Map"};
        return null;
    }
}
