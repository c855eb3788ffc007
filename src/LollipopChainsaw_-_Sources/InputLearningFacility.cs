/*
 * Runs the interactive capture of one binding. learn picks a sequence of passes from a table
 * indexed by binding type and device, and Update polls the matching input source each frame. Each
 * captured key, button or axis calls nextPass until the sequence ends. Every new pass, the end and
 * an Escape abort are reported to the manager's onLearningPassCallback. Keys taken during a run go
 * into the static deniedKeys set, which rejects them for later bindings until it is cleared from
 * outside.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// keyToUse picks the field that keyLearned writes (1 for key1, 2 for key2). passDescriptorID is
/// both the prompt ID and how Update detects a new pass.
/// </summary>
public class LearningPassDescriptor
{
	public LearningPass pass;

	public int keyToUse;

	public string passDescriptorID;

	public LearningPassDescriptor(LearningPass _pass, int _keyToUse, string _passDescriptorID)
	{
		pass = _pass;
		keyToUse = _keyToUse;
		passDescriptorID = _passDescriptorID;
	}
}
public class InputLearningFacility : MonoBehaviour
{
	/// <summary>
	/// Shared by all instances and runs; EvilInput.autoLearn clears it at the start of each relearn
	/// sequence.
	/// </summary>
	public static Dictionary<KeyCode, bool> deniedKeys = new Dictionary<KeyCode, bool>();

	private InputProfileManager master;

	private LearningPassDescriptor learning;

	private LearningPassDescriptor oldLearning;

	private bool axisKeySwitched;

	private int currentPass;

	private List<KeyCode> eventsQueue;

	private InputEntry bindingToLearn;

	private LearnDevice deviceToLearn;

	/// <summary>
	/// Filled by initVars and indexed by (int)InputType and (int)LearnDevice, so only values 0-2
	/// and 0-1 have entries.
	/// </summary>
	private LearningPassDescriptor[,][] learningProcess;

	/// <summary>
	/// Set when an axis or progressive binding starts a pass, so that no axis is learned until
	/// every axis is back under 0.1. A stick still held from the previous prompt is therefore not
	/// captured.
	/// </summary>
	private bool waitAxisReset;

	private void initVars()
	{
		eventsQueue = new List<KeyCode>();
		learningProcess = new LearningPassDescriptor[3, 2][];
		learningProcess[1, 0] = new LearningPassDescriptor[2]
		{
			new LearningPassDescriptor(LearningPass.learnKey, 1, "KEY_POSITIVE_AXIS"),
			new LearningPassDescriptor(LearningPass.learnKey, 2, "KEY_NEGATIVE_AXIS")
		};
		learningProcess[1, 1] = new LearningPassDescriptor[1]
		{
			new LearningPassDescriptor(LearningPass.learnAxis, 0, "CONTROLLER_AXIS")
		};
		learningProcess[0, 0] = new LearningPassDescriptor[1]
		{
			new LearningPassDescriptor(LearningPass.learnKey, 1, "KEY_BUTTON")
		};
		learningProcess[0, 1] = new LearningPassDescriptor[1]
		{
			new LearningPassDescriptor(LearningPass.learnControllerButton, 0, "CONTROLLER_BUTTON")
		};
		learningProcess[2, 0] = new LearningPassDescriptor[1]
		{
			new LearningPassDescriptor(LearningPass.learnKey, 1, "KEY_PROGRESSIVE")
		};
		learningProcess[2, 1] = new LearningPassDescriptor[1]
		{
			new LearningPassDescriptor(LearningPass.learnProgressive, 0, "CONTROLLER_PROGRESSIVE")
		};
	}

	private void Update()
	{
		// Escape aborts before anything else. Otherwise, during a run, the pass is announced once
		// when its ID changes, and then one capture method runs this frame.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			endProcess();
			return;
		}
		if (learning == null)
		{
			return;
		}
		if (oldLearning == null || learning.passDescriptorID != oldLearning.passDescriptorID)
		{
			master.onLearningPassCallback(learning, bindingToLearn);
			if (bindingToLearn.type == InputType.Axis || bindingToLearn.type == InputType.Progressive)
			{
				waitAxisReset = true;
			}
			oldLearning = learning;
		}
		if (waitAxisReset)
		{
			handleAxisReset();
		}
		// Axis passes run only after the reset. Key passes read what OnGUI queued.
		if (learning != null && (learning.pass == LearningPass.learnAxis || learning.pass == LearningPass.learnProgressive) && !waitAxisReset)
		{
			learnAxis();
		}
		else if (learning != null && learning.pass == LearningPass.learnControllerButton)
		{
			learnButton();
		}
		else if (learning.pass == LearningPass.learnKey)
		{
			learnKey();
		}
	}

	private void OnGUI()
	{
		// Event.current carries the pressed key's code. Codes are queued only during key passes,
		// and learnKey drains the queue in Update.
		if (learning == null || learning.pass != LearningPass.learnKey)
		{
			return;
		}
		Event current = Event.current;
		if (current.type == EventType.KeyDown && current.keyCode != KeyCode.None)
		{
			eventsQueue.Add(current.keyCode);
		}
	}

	public void learn(InputProfileManager manager, InputEntry binding, LearnDevice device)
	{
		Debug.Log("Learning started");
		initVars();
		axisKeySwitched = false;
		master = manager;
		currentPass = 0;
		deviceToLearn = device;
		bindingToLearn = binding;
		// initVars rebuilds the table and queue on every call, and the run starts at pass 0 of the
		// chosen cell.
		learning = learningProcess[(int)bindingToLearn.type, (int)deviceToLearn][currentPass];
	}

	/// <summary>
	/// Rejects and reports keys the manager denies or that were already taken in this run;
	/// otherwise claims the key. Example: W taken for Vertical and pressed again for Map is
	/// reported as invalid.
	/// </summary>
	public bool handleDeniedKeys(KeyCode key)
	{
		if (master.isDenied(key) || deniedKeys.ContainsKey(key))
		{
			master.onLearningInvalidKeyCallback(key);
			return false;
		}
		deniedKeys[key] = true;
		return true;
	}

	public void keyLearned(KeyCode key)
	{
		if (handleDeniedKeys(key))
		{
			switch (learning.keyToUse)
			{
			case 1:
				bindingToLearn.key1 = key;
				break;
			case 2:
				bindingToLearn.key2 = key;
				break;
			}
			nextPass();
		}
	}

	public void buttonLearned(KeyCode key)
	{
		if (handleDeniedKeys(key))
		{
			bindingToLearn.key2 = key;
			deniedKeys[key] = true;
			nextPass();
		}
	}

	public bool controllerPositiveLearned(KeyCode key)
	{
		if (!handleDeniedKeys(key))
		{
			return false;
		}
		bindingToLearn.alt1Key = key;
		// The pass stays learnAxis, but the manager is told to prompt for the negative direction.
		// With axisKeySwitched set, the next button goes to controllerNegativeLearned.
		LearningPassDescriptor pass = new LearningPassDescriptor(LearningPass.learnAxis, 0, "KEY_NEGATIVE_AXIS");
		master.onLearningPassCallback(pass, bindingToLearn);
		return true;
	}

	public bool controllerNegativeLearned(KeyCode key)
	{
		if (!handleDeniedKeys(key))
		{
			return false;
		}
		bindingToLearn.alt2Key = key;
		nextPass();
		return true;
	}

	/// <summary>
	/// A moved axis replaces any learned button pair. invert is true when the axis was pushed
	/// negative.
	/// </summary>
	public void axisLearned(string axisID, bool invert)
	{
		bindingToLearn.axisMapping = axisID;
		bindingToLearn.alt1Key = KeyCode.None;
		bindingToLearn.alt2Key = KeyCode.None;
		bindingToLearn.invertAxis = invert;
		nextPass();
	}

	public void endProcess()
	{
		currentPass = 0;
		learning = null;
		oldLearning = null;
		Debug.Log("Learning Aborted");
		LearningPassDescriptor pass = new LearningPassDescriptor(LearningPass.learningAborted, 0, string.Empty);
		master.onLearningPassCallback(pass, bindingToLearn);
	}

	public void nextPass()
	{
		currentPass++;
		// Example: a keyboard axis has two passes, key1 then key2, and the next call ends the run.
		if (currentPass == learningProcess[(int)bindingToLearn.type, (int)deviceToLearn].Length)
		{
			currentPass = 0;
			learning = null;
			oldLearning = null;
			Debug.Log("Learning Ended");
			LearningPassDescriptor pass = new LearningPassDescriptor(LearningPass.learningEnded, 0, string.Empty);
			master.onLearningPassCallback(pass, bindingToLearn);
		}
		else
		{
			Debug.Log("Next pass");
			learning = learningProcess[(int)bindingToLearn.type, (int)deviceToLearn][currentPass];
		}
	}

	public void learnButton()
	{
		KeyCode keyCode = checkControllerButton();
		if (keyCode != KeyCode.None)
		{
			buttonLearned(keyCode);
		}
	}

	public KeyCode checkControllerButton()
	{
		foreach (KeyCode item in master.controllerKeysToCheck)
		{
			if (Input.GetKeyDown(item))
			{
				return item;
			}
		}
		return KeyCode.None;
	}

	public void learnKey()
	{
		if (eventsQueue.Count > 0)
		{
			// Queued keys are fed in order, so several in one frame can fill consecutive passes. A
			// rejected key leaves the pass in place.
			foreach (KeyCode item in eventsQueue)
			{
				keyLearned(item);
			}
			eventsQueue.Clear();
			return;
		}
		// The manager's extra keys are polled only when nothing was queued.
		foreach (KeyCode key in master.extraKeysToCheck)
		{
			if (Input.GetKeyDown(key))
			{
				keyLearned(key);
			}
		}
	}

	public void learnAxis()
	{
		KeyCode keyCode = checkControllerButton();
		// The first pad button in an axis pass becomes alt1Key. If it is rejected, axisKeySwitched
		// is already set, so that key and any later button are tried as negative.
		if (keyCode != KeyCode.None && !axisKeySwitched)
		{
			axisKeySwitched = true;
			if (controllerPositiveLearned(keyCode))
			{
				return;
			}
		}
		if (keyCode != KeyCode.None && axisKeySwitched && controllerNegativeLearned(keyCode))
		{
			return;
		}
		// Otherwise the first axis in table order that moves past 0.1 in either direction wins.
		foreach (string axisName in master.controllerAxisToCheck)
		{
			if (!string.IsNullOrEmpty(axisName))
			{
				float axis = Input.GetAxis(axisName);
				if (Mathf.Abs(axis) > 0.1f)
				{
					axisLearned(axisName, axis < 0f);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Clears waitAxisReset only in a frame where every listed axis reads under 0.1 in magnitude.
	/// </summary>
	public void handleAxisReset()
	{
		bool allAxesAtRest = true;
		foreach (string axisName in master.controllerAxisToCheck)
		{
			if (!string.IsNullOrEmpty(axisName))
			{
				allAxesAtRest = allAxesAtRest && Mathf.Abs(Input.GetAxis(axisName)) < 0.1f;
			}
		}
		if (allAxesAtRest)
		{
			waitAxisReset = false;
		}
	}
}
