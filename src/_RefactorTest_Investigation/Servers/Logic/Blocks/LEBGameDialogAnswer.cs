/*
 * Block that adds a text answer to the current game dialog and fires Selected when that answer is
 * chosen. An Enabled flag gates it. When UseInputSocket is on, Enable and Disable input sockets
 * set that flag at run time.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LEBGameDialogAnswer : LEBlock
{
	public LEBGameDialogAnswer() : base() {}
	
	public override void setup()
	{
		addSocket("Selected", LESocketType.Multiple, null, LESocketMode.Out);
		// Must be added before updateBlock runs, because updateBlock reads it.
		addProperty("UseInputSocket", LEBlockPropertyType.PTBool, false);
        properties["UseInputSocket"].canLinkVaraible = false;
		addProperty("Text", LEBlockPropertyType.PTCatalog);
		updateBlock();		
	}

	/// <summary>
	/// Rebuilds Enabled and the two input sockets from scratch, disconnecting the old sockets, so
	/// toggling UseInputSocket never leaves stale sockets behind. Enabled is added again with the
	/// default true.
	/// </summary>
	void updateBlock()
	{
		if(properties.ContainsKey("Enabled"))
		{
			properties.Remove("Enabled");
		}

		if(sockets.ContainsKey("Enable"))
		{
			sockets["Enable"].disconnect();
			sockets.Remove("Enable");
		}
		if(sockets.ContainsKey("Disable"))
		{
			sockets["Disable"].disconnect();
			sockets.Remove("Disable");
		}

		addProperty("Enabled", LEBlockPropertyType.PTBool, true);
		if(getPropertyBool("UseInputSocket"))
		{
			addSocket("Enable", LESocketType.Multiple, null, LESocketMode.In);
			addSocket("Disable", LESocketType.Multiple, null, LESocketMode.In);
		}
	}

    override public bool onActivate()
    {
		// An answer that is disabled, or has no dialog to join, adds nothing.
		if(!getPropertyBool("Enabled"))
			return false;

		if(GameDialog.currentDialog == null)
			return false;

        GameDialog.currentDialog.addAnswer(getPropertyCatalog("Text"), delegate ()
        {
            propagate("Selected", false);
        });
		return false;
	}

	override public void onInputSocket(string name, object value)
	{
		if(name == "Enable")
		{
			properties["Enabled"].boolValue = true;
		}
		if(name == "Disable")
		{
			properties["Enabled"].boolValue = false;
		}
	}

	override public void onPropertyValueChange(string name)
	{
		if(name == "UseInputSocket")
			updateBlock();
	}

	public override string stringInfo()
	{
		return "Answer: " + getPropertyString("Text");
	}
	
	public override void reset()
	{
	}
}
