/*
 * Sets up each player's input bindings on InputProfileManager, runs a key-by-key relearning
 * sequence for one player, and offers static input reads that return nothing while the console is
 * open. On Awake the instance becomes the singleton, and init either loads the saved profile or
 * writes defaults when the stored controls version differs. autoLearn subscribes learningPass to
 * the manager's learning events and requests the first key of the player's list. Each
 * learningEnded moves to the next key until the list runs out, and then the profile is saved. Once
 * defaults have been set, saving runs finalizeProfile, which strips each player's bindings down to
 * keyboard-only or joystick-only codes.
 */
using System;
using UnityEngine;

public class EvilInput : MonoBehaviour
{
	public delegate void OnLearnComplete();

	public delegate void OnLearnPass(string key, string passDescription);

	/// <summary>
	/// Set in Awake, so Self is null until an instance has awakened, and a later instance replaces
	/// it.
	/// </summary>
	private static EvilInput _self;

	/// <summary>
	/// Stays false until the first setDefaultKeys call finishes. During that first call,
	/// saveProfile therefore skips finalizeProfile and saves the bindings unfiltered.
	/// </summary>
	private bool initComplete;

	private LearnDevice device;

	private OnLearnPass passDelegate;

	private OnLearnComplete onComplete;

	/// <summary>
	/// Player number and position in getLearningKeys' list for the relearn run that autoLearn
	/// started.
	/// </summary>
	private int learningPlayer;

	private int learningKeyIndex;

	/// <summary>
	/// finalizeProfile walks players 1 to playersNumber and indexes their P{n}_ bindings directly,
	/// so each of those IDs must exist or the lookup throws.
	/// </summary>
	public int playersNumber = 4;

	public static EvilInput Self => _self;

	private void Awake()
	{
		_self = this;
		init();
	}

	public void resetToDefaultKeys()
	{
		setDefaultKeys();
		InputProfileManager.Self.saveProfile("default");
	}

	private void setDefaultKeys(bool saveKeys = false)
	{
		// On the three console build platforms tested here, players 1-4 take joysticks 1-4.
		// Elsewhere player 1 gets keyboard and mouse and players 2-4 take joysticks 1-3.
		if ((GameOptions.Self.getBuildPlatform() == GameOptions.BuildPlatform.PS4) || (GameOptions.Self.getBuildPlatform() == GameOptions.BuildPlatform.XBOXONE) || (GameOptions.Self.getBuildPlatform() == GameOptions.BuildPlatform.WIIU))
		{
			setPlayerInput(1, LearnDevice.controller, 1, saveKeys);
			setPlayerInput(2, LearnDevice.controller, 2, saveKeys);
			setPlayerInput(3, LearnDevice.controller, 3, saveKeys);
			setPlayerInput(4, LearnDevice.controller, 4, saveKeys);
		}
		else
		{
			setPlayerInput(1, LearnDevice.keyboard, -1, saveKeys);
			setPlayerInput(2, LearnDevice.controller, 1, saveKeys);
			setPlayerInput(3, LearnDevice.controller, 2, saveKeys);
			setPlayerInput(4, LearnDevice.controller, 3, saveKeys);
		}
		initComplete = true;
	}

	private JoyAxis joyAxis(int joyNum, int axisNum)
	{
		// Builds the enum member name, e.g. joyNum 2 and axisNum 5 give "Joy2Axis5". Enum.Parse
		// throws if JoyAxis has no such member, for example when joyNum is -1.
		return (JoyAxis)(int)Enum.Parse(typeof(JoyAxis), "Joy" + joyNum + "Axis" + axisNum);
	}

	private KeyCode joyButton(int joyNum, int buttonNum)
	{
		// Same scheme against Unity's KeyCode, e.g. joystick 1 and button 0 give Joystick1Button0.
		return (KeyCode)(int)Enum.Parse(typeof(KeyCode), "Joystick" + joyNum + "Button" + buttonNum);
	}

	/// <summary>
	/// Registers the twelve P{player}_ bindings for the chosen device. joystickNumber is read only
	/// in the controller branch, where the default -1 would make joyAxis throw. LearnDevice.none
	/// registers nothing but still saves when save is true.
	/// </summary>
	public void setPlayerInput(int player, LearnDevice device, int joystickNumber = -1, bool save = true)
	{
		InputProfileManager self = InputProfileManager.Self;
		switch (device)
		{
		case LearnDevice.keyboard:
			// By InputProfile.getAxis, key1 reads as +1 and key2 as -1, so W gives +1 on Vertical.
			// invert only affects the mapped axis, not these keys.
			self.registerBinding(InputEntry.creatAxis("P" + player + "_Vertical", JoyAxis.None, KeyCode.W, KeyCode.S, true));
			self.registerBinding(InputEntry.creatAxis("P" + player + "_Horizontal", JoyAxis.None, KeyCode.A, KeyCode.D, true));
			self.registerBinding(InputEntry.creatAxis("P" + player + "_Vertical2", JoyAxis.None, KeyCode.None, KeyCode.None, true));
			self.registerBinding(InputEntry.creatAxis("P" + player + "_Horizontal2", JoyAxis.None, KeyCode.None, KeyCode.None, true));
			self.registerBinding(InputEntry.creatAxis("P" + player + "_ChangeItem", JoyAxis.MouseScrollWheel, KeyCode.Q, KeyCode.E, true));
			// Keyboard and mouse codes go in key1. The controller branch leaves key1 None, and
			// getPlayerDevice and finalizeProfile use that difference to tell the two kinds of
			// player apart.
			self.registerBinding(InputEntry.createButton("P" + player + "_Fire1", KeyCode.Mouse1, KeyCode.None));
			self.registerBinding(InputEntry.createButton("P" + player + "_JFire1", KeyCode.Mouse0, KeyCode.None));
			self.registerBinding(InputEntry.createButton("P" + player + "_Fire2", KeyCode.P, KeyCode.None));
			self.registerBinding(InputEntry.createButton("P" + player + "_Inventory", KeyCode.I, KeyCode.None));
			self.registerBinding(InputEntry.createButton("P" + player + "_Map", KeyCode.M, KeyCode.None));
			self.registerBinding(InputEntry.createButton("P" + player + "_Pause", KeyCode.Escape, KeyCode.None));
			self.registerBinding(InputEntry.createButton("P" + player + "_FireSuper", KeyCode.Space, KeyCode.None));
			break;
		case LearnDevice.controller:
			self.registerBinding(InputEntry.creatAxis("P" + player + "_Vertical", joyAxis(joystickNumber, 2), KeyCode.None, KeyCode.None, true));
			self.registerBinding(InputEntry.creatAxis("P" + player + "_Horizontal", joyAxis(joystickNumber, 1), KeyCode.None, KeyCode.None, true));
			self.registerBinding(InputEntry.creatAxis("P" + player + "_Vertical2", joyAxis(joystickNumber, 5), KeyCode.None, KeyCode.None, true));
			self.registerBinding(InputEntry.creatAxis("P" + player + "_Horizontal2", joyAxis(joystickNumber, 4), KeyCode.None, KeyCode.None, true));
			self.registerBinding(InputEntry.creatAxis("P" + player + "_ChangeItem", joyAxis(joystickNumber, 6), KeyCode.None, KeyCode.None, true));
			// Joystick buttons go in key2, so key1 stays None for a controller player.
			self.registerBinding(InputEntry.createButton("P" + player + "_Fire1", KeyCode.None, joyButton(joystickNumber, 0)));
			self.registerBinding(InputEntry.createButton("P" + player + "_JFire1", KeyCode.None, joyButton(joystickNumber, 5)));
			self.registerBinding(InputEntry.createButton("P" + player + "_Fire2", KeyCode.None, joyButton(joystickNumber, 1)));
			self.registerBinding(InputEntry.createButton("P" + player + "_Inventory", KeyCode.None, joyButton(joystickNumber, 3)));
			self.registerBinding(InputEntry.createButton("P" + player + "_Map", KeyCode.None, joyButton(joystickNumber, 2)));
			self.registerBinding(InputEntry.createButton("P" + player + "_Pause", KeyCode.None, joyButton(joystickNumber, 6)));
			self.registerBinding(InputEntry.createButton("P" + player + "_FireSuper", KeyCode.None, joyButton(joystickNumber, 4)));
			break;
		}
		// Each player's call saves the whole profile, so one setDefaultKeys with saveKeys true
		// saves four times.
		if (save)
		{
			saveProfile();
		}
	}

	private void init()
	{
		// Any stored version other than 2 discards the saved controls: defaults are written and
		// saved, and 2 is stored.
		int controlsVersion = 2;
		if (EvilPlayerPrefs.GetInt("Controls_" + GameOptions.Self.controls_ProfileName + "_VERSION") == controlsVersion)
		{
			// Defaults are registered first, so every P1-P4 ID exists and initComplete is true
			// before the saved profile is loaded.
			setDefaultKeys();
			InputProfileManager.Self.loadProfile(GameOptions.Self.controls_ProfileName);
		}
		else
		{
			Debug.Log("resetting input profile");
			setDefaultKeys(saveKeys: true);
			EvilPlayerPrefs.SetInt("Controls_" + GameOptions.Self.controls_ProfileName + "_VERSION", controlsVersion);
		}
		// On the console build platforms, defaults are registered and saved again after any load.
		if ((GameOptions.Self.getBuildPlatform() == GameOptions.BuildPlatform.PS4) || (GameOptions.Self.getBuildPlatform() == GameOptions.BuildPlatform.XBOXONE) || (GameOptions.Self.getBuildPlatform() == GameOptions.BuildPlatform.WIIU))
		{
			setDefaultKeys(saveKeys: true);
		}
		// handleDeniedKeys rejects keys through master.isDenied. Escape is also the key
		// InputLearningFacility.Update uses to abort learning.
		InputProfileManager.Self.addDeniedKey(KeyCode.Escape);
	}

	/// <summary>
	/// Sets the order of prompts in a relearn run. A controller relearns all twelve bindings, while
	/// any other device, including none, relearns only these six.
	/// </summary>
	private string[] getLearningKeys(int player, LearnDevice _device)
	{
		if (_device == LearnDevice.controller)
		{
			return new string[12]
			{
				"P" + player + "_Vertical",
				"P" + player + "_Horizontal",
				"P" + player + "_Vertical2",
				"P" + player + "_Horizontal2",
				"P" + player + "_ChangeItem",
				"P" + player + "_Fire1",
				"P" + player + "_Fire2",
				"P" + player + "_JFire1",
				"P" + player + "_FireSuper",
				"P" + player + "_Inventory",
				"P" + player + "_Map",
				"P" + player + "_Pause"
			};
		}
		return new string[6]
		{
			"P" + player + "_Vertical",
			"P" + player + "_Horizontal",
			"P" + player + "_Inventory",
			"P" + player + "_Map",
			"P" + player + "_FireSuper",
			"P" + player + "_Fire2"
		};
	}

	/// <summary>
	/// Clears the facility's per-run used-key set so keys taken in an earlier run are accepted
	/// again, then requests the first key. The handler is removed only on end or abort, so each
	/// call before onComplete adds another subscription.
	/// </summary>
	public void autoLearn(int _player, LearnDevice _device, OnLearnPass _passDelegate, OnLearnComplete _onComplete)
	{
		learningPlayer = _player;
		InputLearningFacility.deniedKeys.Clear();
		learningKeyIndex = 0;
		device = _device;
		passDelegate = _passDelegate;
		onComplete = _onComplete;
		InputProfileManager.Self.onLearningPass += learningPass;
		InputProfileManager.Self.learnBinding(getLearningKeys(learningPlayer, device)[0], device);
	}

	/// <summary>
	/// Handles each learning event from the manager. A finished binding moves to the next key, an
	/// abort completes without saving, and any other pass sends the current key name and prompt ID
	/// to passDelegate. The method always returns true.
	/// </summary>
	private bool learningPass(LearningPassDescriptor pass, InputEntry binding)
	{
		Debug.Log(pass.passDescriptorID + " " + pass.keyToUse);
		switch (pass.pass)
		{
		case LearningPass.learningEnded:
			// Example: on a keyboard run with six keys, learningEnded at indices 0-4 requests the
			// next key, and at index 5 the profile is saved and the run completes.
			if (learningKeyIndex + 1 < getLearningKeys(learningPlayer, device).Length)
			{
				learningKeyIndex++;
				InputProfileManager.Self.learnBinding(getLearningKeys(learningPlayer, device)[learningKeyIndex], device);
			}
			else
			{
				saveProfile();
				InputProfileManager.Self.onLearningPass -= learningPass;
				onComplete();
			}
			break;
		case LearningPass.learningAborted:
			// Bindings already learned stay in memory but are not saved here.
			InputProfileManager.Self.onLearningPass -= learningPass;
			onComplete();
			break;
		default:
			passDelegate(getLearningKeys(learningPlayer, device)[learningKeyIndex], pass.passDescriptorID);
			break;
		case LearningPass.idle:
			break;
		}
		return true;
	}

	/// <summary>
	/// Makes each player single-device, re-reading the device with getPlayerDevice. If any of the
	/// player's learning keys lacks key1, only codes named Joystick… are kept; otherwise those are
	/// cleared along with the axis mappings. Example: player 1 with W on Vertical keeps W and A but
	/// loses any axis.
	/// </summary>
	private void finalizeProfile()
	{
		for (int j = 1; j <= playersNumber; j++)
		{
			bool missingKeyboardKey = false;
			string[] learningKeys = getLearningKeys(j, getPlayerDevice(j));
			foreach (string key in learningKeys)
			{
				if (InputProfileManager.Self.currentProfile.keyBindings[key].key1 == KeyCode.None)
				{
					missingKeyboardKey = true;
				}
			}
			if (missingKeyboardKey)
			{
				learningKeys = getLearningKeys(j, getPlayerDevice(j));
				foreach (string text in learningKeys)
				{
					// Unity's pad-button KeyCode names begin with "Joystick", so this test keeps
					// only controller codes. None is rewritten as None.
					if (!InputProfileManager.Self.currentProfile.keyBindings[text].key1.ToString().StartsWith("Joystick"))
					{
						InputProfileManager.Self.currentProfile.keyBindings[text].key1 = KeyCode.None;
					}
					if (!InputProfileManager.Self.currentProfile.keyBindings[text].key2.ToString().StartsWith("Joystick"))
					{
						InputProfileManager.Self.currentProfile.keyBindings[text].key2 = KeyCode.None;
					}
					if (!InputProfileManager.Self.currentProfile.keyBindings[text].alt1Key.ToString().StartsWith("Joystick"))
					{
						InputProfileManager.Self.currentProfile.keyBindings[text].alt1Key = KeyCode.None;
					}
					if (!InputProfileManager.Self.currentProfile.keyBindings[text].alt2Key.ToString().StartsWith("Joystick"))
					{
						InputProfileManager.Self.currentProfile.keyBindings[text].alt2Key = KeyCode.None;
					}
				}
				continue;
			}
			learningKeys = getLearningKeys(j, getPlayerDevice(j));
			foreach (string text2 in learningKeys)
			{
				// With the axis mapping gone, getPlayerDevice and deviceConnected treat this
				// player as keyboard.
				InputProfileManager.Self.currentProfile.keyBindings[text2].axisMapping = null;
				if (InputProfileManager.Self.currentProfile.keyBindings[text2].key1.ToString().StartsWith("Joystick"))
				{
					InputProfileManager.Self.currentProfile.keyBindings[text2].key1 = KeyCode.None;
				}
				if (InputProfileManager.Self.currentProfile.keyBindings[text2].key2.ToString().StartsWith("Joystick"))
				{
					InputProfileManager.Self.currentProfile.keyBindings[text2].key2 = KeyCode.None;
				}
				if (InputProfileManager.Self.currentProfile.keyBindings[text2].alt1Key.ToString().StartsWith("Joystick"))
				{
					InputProfileManager.Self.currentProfile.keyBindings[text2].alt1Key = KeyCode.None;
				}
				if (InputProfileManager.Self.currentProfile.keyBindings[text2].alt2Key.ToString().StartsWith("Joystick"))
				{
					InputProfileManager.Self.currentProfile.keyBindings[text2].alt2Key = KeyCode.None;
				}
			}
		}
	}

	public void saveProfile()
	{
		if (initComplete)
		{
			finalizeProfile();
		}
		// Every save goes to the profile name "default", whatever controls_ProfileName holds.
		InputProfileManager.Self.saveProfile("default");
	}

	public static bool deviceConnected(int player)
	{
		// When there is no axis mapping, as for a keyboard player, the player counts as connected.
		string axisMapping = InputProfileManager.Self.currentProfile.keyBindings["P" + player + "_Vertical"].axisMapping;
		if (axisMapping == null)
		{
			return true;
		}
		// Takes the first space-separated token and drops "Joy", e.g. a token Joy3 gives 3.
		// int.Parse throws if the rest is not a number.
		string joystickId = axisMapping.Split(' ')[0];
		int joystickNumber = int.Parse(joystickId.Replace("Joy", string.Empty));
		string[] joystickNames = Input.GetJoystickNames();
		// Unity lists joysticks from index 0, so joystick n sits at index n-1, and an empty name
		// there counts as disconnected.
		if (joystickNames.Length < joystickNumber)
		{
			return false;
		}
		return !string.IsNullOrEmpty(joystickNames[joystickNumber - 1]);
	}

	public static float GetAxis(string name)
	{
		// All four readers return neutral values while Console.opened is true, so callers that
		// read through them see no input.
		if (Console.opened)
		{
			return 0f;
		}
		return InputProfileManager.Self.getAxis(name);
	}

	public static bool GetButton(string name)
	{
		if (Console.opened)
		{
			return false;
		}
		return InputProfileManager.Self.getButton(name);
	}

	public static bool GetButtonDown(string name)
	{
		if (Console.opened)
		{
			return false;
		}
		return InputProfileManager.Self.getButtonDown(name);
	}

	public static bool GetButtonUp(string name)
	{
		if (Console.opened)
		{
			return false;
		}
		return InputProfileManager.Self.getButtonUp(name);
	}

	/// <summary>
	/// key1 on Vertical decides: any key means keyboard, None with an axis mapping means
	/// controller, and neither means none.
	/// </summary>
	public static LearnDevice getPlayerDevice(int player)
	{
		if (InputProfileManager.Self.currentProfile.keyBindings["P" + player + "_Vertical"].key1 == KeyCode.None)
		{
			if (InputProfileManager.Self.currentProfile.keyBindings["P" + player + "_Vertical"].axisMapping != null)
			{
				return LearnDevice.controller;
			}
			return LearnDevice.none;
		}
		return LearnDevice.keyboard;
	}
}
