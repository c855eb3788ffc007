/*
 * Music block. Activation stops the current music through EvilAudioManager when Stop is set;
 * otherwise it plays the Music track, looping if Loop is set.
 */
using UnityEngine;

[System.Serializable]
public class LEBEvilMusic : LEBlock 
{
    public LEBEvilMusic() : base()  
    {
    }

    public override void setup()
	{
		addProperty("Stop", LEBlockPropertyType.PTBool);
		addProperty("Music", LEBlockPropertyType.PTString);
		addProperty("Loop", LEBlockPropertyType.PTBool);
	}
	
    public override bool onActivate()
    {
	
		// Stop takes precedence; Music and Loop are not read while it is set.
		if (getPropertyBool("Stop"))
		{
			EvilAudioManager.Self.StopMusic();
		}
		else
			EvilAudioManager.Self.PlayMusic(getPropertyString("Music"), getPropertyBool("Loop"));
        return false;
    }


	public override string stringInfo()
	{
		return "PlayMusic: " + getPropertyString("Music");	
	}
	
	public override void  reset()
	{

	}
}
