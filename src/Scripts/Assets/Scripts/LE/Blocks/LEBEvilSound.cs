/*
 * Declares three properties in setup, then on activation passes their values to the shared audio
 * manager to play a sound effect, and labels itself by sound name.
 */
using UnityEngine;

[System.Serializable]
public class LEBEvilSound : LEBlock 
{
    public LEBEvilSound() : base()  
    {
    }

    public override void setup()
	{
		addProperty("Group", LEBlockPropertyType.PTString);
		addProperty("Sound", LEBlockPropertyType.PTString);
		addProperty("Loop", LEBlockPropertyType.PTBool);
	}
	
    public override bool onActivate()
    {
		// A true Loop maps to LoopSameSound; false maps to NoLoop.
		EvilAudioManager.Self.PlaySFX(getPropertyString("Group"), getPropertyString("Sound"), getPropertyBool("Loop") ? EvilAudioManager.LoopType.LoopSameSound : EvilAudioManager.LoopType.NoLoop);
        return false;
    }


	public override string stringInfo()
	{
		return "PlaySound: " + getPropertyString("Sound");	
	}
	
	/// <summary>
	/// Holds no state between activations, so there is nothing to reset.
	/// </summary>
	public override void  reset()
	{

	}
}
