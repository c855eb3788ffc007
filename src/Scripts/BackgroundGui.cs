/*
 * Loads a single shared background under the GUI root on first open, then only toggles whether it
 * is active.
 */
using UnityEngine;

public class BackgroundGui : MonoBehaviour 
{
	private static GameObject	background;
	
	public static void open()
	{
		if(background == null)
		{
			background = NGUITools.AddChild(GameOptions.Self.GuiRoot, (GameObject)Resources.Load("Gui/Background"));	
		}
		
		background.SetActive(true);
	}
	
	public static void close()
	{
		if(background != null)
		{
			background.SetActive(false);
		}
	}
}
