/*
 * Shows the arena result. create instantiates the prefab, wires the OK and restart buttons, and
 * fills the victory text and ranked score labels from the characters array, winner first. Start
 * records the opening time, plays the winning music, and sets up the portraits so the first one
 * cheers and the rest die. Both buttons ignore presses during the first 0.8 seconds and accept
 * only one press in total, after which the GUI is destroyed.
 */
using UnityEngine;
using System;

public class ArenaCompleteGui : MonoBehaviour 
{
	public SimpleGameMenuButtonBehaviour acceptButton;
	public SimpleGameMenuButtonBehaviour restartButton;

	float startTime;
	
	public UILabel label;
	public GUICharacterPortrait[] portraits;
	string[] characters;
	
	public UILabel[] scoreLabels;
		
	float buttonsDisabledTime = 0.8f;

	public delegate void OnComplete ();
	OnComplete onOk;
	OnComplete onRestart;
	
	bool clickedButton;
	
	static public ArenaCompleteGui create ( string[] characters, OnComplete onOk, OnComplete onRestart )
	{
		AnalyticsHelper.ArenaComplete("complete");
		GameObject go = NGUITools.AddChild( GameOptions.Self.GuiRoot, (GameObject)Resources.Load("Gui/ArenaCompleteGui") );
	
		ArenaCompleteGui ret = go.GetComponent<ArenaCompleteGui>();

		ret.acceptButton.GetComponent<SimpleGameMenuButtonBehaviour>().setOnClick ( delegate (GameObject sender) { ret.onOkButton(); });
		ret.restartButton.GetComponent<SimpleGameMenuButtonBehaviour>().setOnClick ( delegate (GameObject sender) { ret.onRestartButton(); });
		
		ret.characters = characters;
	
		ret.onOk = onOk;
		ret.onRestart = onRestart;
		
		// Replaces $1 in the catalog text with characters[0], so an empty array throws here.
		ret.label.text = CatalogManager.Self["ARENA_VICTORY_TEXT"].Replace("$1", characters[0]);
		
		for ( int i=0; i<characters.Length; i++ )
		{
			// Example: index 0 produces "1° " followed by the name. scoreLabels and portraits need
			// at least as many entries as characters.
			ret.scoreLabels[i].text = (i+1) + "° " + characters[i];
		}
		
		return ret;
	}

	void Start ()
	{
		startTime = Time.time;
		
		EvilAudioManager.Self.PlayMusic("winningtheme", false);
	
		if ( characters != null )
		{
			for ( int i=0; i<characters.Length; i++ )
			{
				portraits[i].character = characters[i];
				if ( i==0 )
					portraits[i].onInitComplete = delegate(GUICharacterPortrait portrait) { portrait.characterAnimator.triggerCheer(); };
				else
					portraits[i].onInitComplete = delegate(GUICharacterPortrait portrait) { portrait.characterAnimator.die(); };
			}
		}
	}
	
	public void onOkButton ()
	{
		// Example: a press 0.5 seconds after Start is ignored. After that, clickedButton makes the
		// first accepted press of either button the only one.
		if ( Time.time - startTime < buttonsDisabledTime )
			return;
		
		if ( clickedButton )
			return;
		
		clickedButton = true;
		
		if( onOk != null )
			onOk();
			
		Destroy (gameObject);
	}
	
	public void onRestartButton ()
	{
		if ( Time.time - startTime < buttonsDisabledTime )
			return;
			
		if ( clickedButton )
			return;
		
		clickedButton = true;
		
		if( onRestart != null )
			onRestart();
			
		Destroy (gameObject);
	}
	
	
}
