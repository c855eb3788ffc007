/*
 * Block that closes the current game dialog, either at once or through its closing easing, and
 * then fires closed.
 */
using UnityEngine;

[System.Serializable]
public class LEBCloseGameDialog : LEBlock
{
	public LEBCloseGameDialog() : base() {}
	
	public override void setup()
	{
        addProperty("Immediate", LEBlockPropertyType.PTBool, true);
		addSocket("closed", LESocketType.Multiple, null, LESocketMode.Out);
	}
	
	override public bool onActivate()
	{
		Debug.LogError ("NON E' PIU NECESSARIO USARE IL CLOSE DIALOG!");
		// The last listener is cleared even when no dialog is open. With no dialog, closed is
		// never fired.
		LEBGameDialogSay.lastListenerGu = null;
		if(GameDialog.currentDialog != null)
		{
            if (getPropertyBool("Immediate"))
            {
                GameDialog.currentDialog.closeImmediate();
                propagate("closed", false);
            }
            else
                GameDialog.currentDialog.close().setOnEasingComplete(es =>
                {
                    propagate("closed", false);
                });
		}
		return false;
	}
	
	public override string stringInfo()
	{
		return "Close Dialog";
	}
	
	public override void reset()
	{
	}
}
