/*
 * Block that replaces the current game dialog with a new, empty one, destroying any previous
 * dialog first.
 */
using UnityEngine;

[System.Serializable]
public class LEBGameDialog : LEBlock
{
	public LEBGameDialog() : base() {}
	
	public override void setup()
	{
    }
	
	override public bool onActivate()
	{
		if(GameDialog.currentDialog != null)
		{
			GameDialog.currentDialog.destroy();
		}
		GameDialog.currentDialog = new GameDialog();
		return false;
	}
	
	public override string stringInfo()
	{
		return "GameDialog";
	}
	
	public override void reset()
	{
	}
}
