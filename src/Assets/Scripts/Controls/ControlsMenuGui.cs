/*
 * Drives a three-step controls menu: pick a player, pick keyboard or controller, then step through
 * EvilInput.autoLearn while the label for each key being learned blinks a localized prompt. create
 * instantiates the prefab and stores the close callback. Awake attaches a ControlsGuiLabel to
 * every joystick and keyboard label before Start wires the buttons. When learning completes, Start
 * runs again to return to player selection. Escape, or Fire2 from a controller player, closes the
 * menu through onBack, which calls onClose and then destroys the object.
 */
using System;
using UnityEngine;

public class ControlsMenuGui : MonoBehaviour
{
	public UIWidget playerSelectionContainer;
	public UIWidget deviceSelectionContainer;
	public UIWidget learnContainer;
	public UIWidget learnContainerKeyboard;
	public UIWidget learnContainerJoy;
	public UILabel[] joyLabels;
	public UILabel[] keyboardLabels;
	private int player;
	private LearnDevice device;
	
	public delegate void OnClose();
	
	private ControlsMenuGui.OnClose onClose;
	
	/// <summary>
	/// The instantiated menu's Awake runs inside Instantiate, before onClose is assigned here.
	/// Start runs later, after this method has returned.
	/// </summary>
	public static ControlsMenuGui create(ControlsMenuGui.OnClose onClose)
	{
		GameObject prefab = (GameObject)GameObject.Instantiate(Resources.Load("GuiPrefabs/ControlsMenu"));
		ControlsMenuGui gui = prefab.GetComponent<ControlsMenuGui>();
		gui.onClose = onClose;
		return gui;
	}	
	
	void Start()
	{
		playerSelectionContainer.gameObject.SetActive(true);
		deviceSelectionContainer.gameObject.SetActive(false);
		learnContainer.gameObject.SetActive(false);
		// Player buttons must be children named "1" to "4", because onPlayerSelection parses the
		// clicked button's name as the player number.
		for(int i=1; i<=4; i++)
		{
			Transform playerButton = playerSelectionContainer.transform.FindChild(i.ToString());
			playerButton.GetComponent<SimpleGameMenuButtonBehaviour>().setOnClick(onPlayerSelection);
		}
		
		deviceSelectionContainer.transform.FindChild("controller").GetComponent<SimpleGameMenuButtonBehaviour>().setOnClick(onDeviceSelection);
		deviceSelectionContainer.transform.FindChild("keyboard").GetComponent<SimpleGameMenuButtonBehaviour>().setOnClick(onDeviceSelection);
		playerSelectionContainer.transform.FindChild("BACK").GetComponent<SimpleGameMenuButtonBehaviour>().setOnClick(onBack);
		deviceSelectionContainer.transform.FindChild("BACK").GetComponent<SimpleGameMenuButtonBehaviour>().setOnClick(onBack);
	}	
	
	void Awake()
	{
		// Awake runs before Start, so every label already has a ControlsGuiLabel when the learn
		// callbacks fetch one with GetComponent.
		foreach(UILabel label in joyLabels)
		{
			label.gameObject.AddComponent<ControlsGuiLabel>();
		}
		foreach(UILabel label in keyboardLabels)
		{
			label.gameObject.AddComponent<ControlsGuiLabel>();
		}
	}
	
	private void onPlayerSelection(GameObject button)
	{
		this.player = Int32.Parse(button.name);
		playerSelectionContainer.gameObject.SetActive(false);
		deviceSelectionContainer.gameObject.SetActive(true);
	}
	
	private UILabel searchLabel(string key, LearnDevice device)
	{
		UILabel[] labels = null;
		if(device == LearnDevice.controller)
		{
			labels = joyLabels;
		}
		else
		{
			labels = keyboardLabels;
		}
		foreach(UILabel label in labels)
		{
			// A label name may list several keys separated by commas, so a label named
			// "Horizontal,Vertical" matches either key.
			foreach(string kkey in label.name.Split(','))
			{
				if(kkey == key)
				{
					return label;
				}
			}
		}
		// When no label matches, the key is logged as an error and null is returned.
		Debug.LogError(key);
		return null;
	}
	
	
	void Update()
	{
		// Escape is checked only inside the per-player loop, so it closes the menu only when
		// numberOfPlayers is at least 1. For player 2 the button name built here is "P2_Fire2".
		for(int p = 0; p < GameOptions.Self.numberOfPlayers; p++)
		{
			int player = p + 1;
			string pln = "P"+player+"_";
			if(Input.GetKeyDown(KeyCode.Escape) ||
			   (EvilInput.getPlayerDevice(player) == LearnDevice.controller &&
			   EvilInput.GetButtonDown(pln+"Fire2")))
			{
				onBack(null);
				return;
			}
		}
		
	}
	
	private void onDeviceSelection(GameObject button)
	{
		deviceSelectionContainer.gameObject.SetActive(false);
		learnContainer.gameObject.SetActive(true);
		if(button.name == "keyboard")
		{
			device = LearnDevice.keyboard;
			learnContainerKeyboard.gameObject.SetActive(true);
			learnContainerJoy.gameObject.SetActive(false);
			// Only the keyboard path switches the player's input device before learning starts.
			EvilInput.Self.setPlayerInput(player, LearnDevice.keyboard);
		}
		else
		{
			device = LearnDevice.controller;
			learnContainerKeyboard.gameObject.SetActive(false);
			learnContainerJoy.gameObject.SetActive(true);
		}
		
		UILabel lastLabel = null;
		string tmp = string.Empty;
		// The first lambda receives each key together with its pass description. The second runs
		// when autoLearn signals completion.
		EvilInput.Self.autoLearn(player, device, (key,passDescription)=>{
			// Strips the player prefix up to the first underscore, so "P1_Fire2" becomes "Fire2".
			// With no underscore, IndexOf gives -1 and the whole key is kept.
			key = key.Substring(key.IndexOf("_")+1);
			tmp += key + "_" + passDescription+"\n";
			// Pass descriptions become a catalog suffix: Vertical maps to UP (DOWN on a negative
			// axis), Horizontal and ChangeItem map to LEFT (RIGHT on a negative axis), and buttons
			// map to CHOOSE_BUTTON. The suffix is then looked up as "CONTROLS_" plus suffix.
			if(passDescription == "CONTROLLER_AXIS")
			{
				
				if(key.Contains("Vertical"))
				{
					passDescription = "UP";
				}
				else
					if(key.Contains("Horizontal"))
				{
					passDescription = "LEFT";
				}
				else
					if(key == "ChangeItem")
				{
					passDescription = "LEFT";
				}
				else
				{
					Debug.LogError(key +" "+ passDescription);
				}
				
			}
			else
				if(passDescription == "KEY_POSITIVE_AXIS")
			{
				
				if(key.Contains("Vertical"))
				{
					passDescription = "UP";
				}
				else
					if(key.Contains("Horizontal"))
				{
					passDescription = "LEFT";
				}
				else
					if(key == "ChangeItem")
				{
					passDescription = "LEFT";
				}
				else
				{
					Debug.LogError(key +" "+ passDescription);
				}
			}
			else
				if(passDescription == "KEY_NEGATIVE_AXIS")
			{
				
				if(key.Contains("Vertical"))
				{
					passDescription = "DOWN";
				}
				else
					if(key.Contains("Horizontal"))
				{
					passDescription = "RIGHT";
				}
				else
					if(key == "ChangeItem")
				{
					passDescription = "RIGHT";
				}
				else
				{
					Debug.LogError(key +" "+ passDescription);
				}
			}
			else
				if(passDescription == "CONTROLLER_BUTTON" || passDescription == "KEY_BUTTON")
			{
				passDescription = "CHOOSE_BUTTON";
			}
			else
			{
				Debug.LogError(key +" "+ passDescription);
			}
			
			// Only one label blinks at a time: the previous label is cleared before the next one
			// is set.
			if(lastLabel != null)
			{
				lastLabel.GetComponent<ControlsGuiLabel>().blinkText = string.Empty;
			}
			lastLabel = searchLabel(key,device);
			lastLabel.GetComponent<ControlsGuiLabel>().blinkText = CatalogManager.Self["CONTROLS_"+passDescription];
		}, ()=>{
			if(lastLabel != null)
			{
				lastLabel.GetComponent<ControlsGuiLabel>().blinkText = string.Empty;
			}
			// Calling Start again hides the learn panel, shows player selection and registers the
			// button handlers once more.
			Start();
		});
	}
	
	public void onBack(GameObject button)
	{
		// onClose runs before destroy, so the caller is notified while this menu still exists.
		if(onClose != null)
		{
			onClose();
		}
		
		destroy();
		
	}
	
	public void destroy()
	{
		if(this.gameObject != null)
		{
			GameObject.Destroy(this.gameObject);
		}
	}
}
