/*
 * Keeps one lazily created manager that holds the active InputProfile, forwards axis and button
 * queries to it, and persists its bindings through EvilPlayerPrefs as XML strings. Learning a
 * binding creates a temporary GameObject carrying an InputLearningFacility. That component reports
 * progress through onLearningPassCallback, which destroys the object on abort or end, registers
 * the learned binding on end, and then raises onLearningPass. A profile is saved as a marker key
 * plus one key per binding id, and loading reads those keys back only for the bindings the current
 * profile already has.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A plain class rather than a MonoBehaviour; Self creates it with new on first access.
/// </summary>
public class InputProfileManager
{
    protected static InputProfileManager _self;
    public InputProfile currentProfile;
    private GameObject learningGameObject;
    //joysticks
    public KeyCode[] controllerKeysToCheck = new KeyCode[] {
		               KeyCode.Joystick1Button0, KeyCode.Joystick1Button1, KeyCode.Joystick1Button2, KeyCode.Joystick1Button3, KeyCode.Joystick1Button4, KeyCode.Joystick1Button5, KeyCode.Joystick1Button6, KeyCode.Joystick1Button7, KeyCode.Joystick1Button8, KeyCode.Joystick1Button9,
		               KeyCode.Joystick1Button10, KeyCode.Joystick1Button11, KeyCode.Joystick1Button12, KeyCode.Joystick1Button13, KeyCode.Joystick1Button14, KeyCode.Joystick1Button15, KeyCode.Joystick1Button16, KeyCode.Joystick1Button17, KeyCode.Joystick1Button18, KeyCode.Joystick1Button19,
					   KeyCode.Joystick2Button0, KeyCode.Joystick2Button1, KeyCode.Joystick2Button2, KeyCode.Joystick2Button3, KeyCode.Joystick2Button4, KeyCode.Joystick2Button5, KeyCode.Joystick2Button6, KeyCode.Joystick2Button7, KeyCode.Joystick2Button8, KeyCode.Joystick2Button9,
					   KeyCode.Joystick2Button10, KeyCode.Joystick2Button11, KeyCode.Joystick2Button12, KeyCode.Joystick2Button13, KeyCode.Joystick2Button14, KeyCode.Joystick2Button15, KeyCode.Joystick2Button16, KeyCode.Joystick2Button17, KeyCode.Joystick2Button18, KeyCode.Joystick2Button19,
					   KeyCode.Joystick3Button0, KeyCode.Joystick3Button1, KeyCode.Joystick3Button2, KeyCode.Joystick3Button3, KeyCode.Joystick3Button4, KeyCode.Joystick3Button5, KeyCode.Joystick3Button6, KeyCode.Joystick3Button7, KeyCode.Joystick3Button8, KeyCode.Joystick3Button9,
					   KeyCode.Joystick3Button10, KeyCode.Joystick3Button11, KeyCode.Joystick3Button12, KeyCode.Joystick3Button13, KeyCode.Joystick3Button14, KeyCode.Joystick3Button15, KeyCode.Joystick3Button16, KeyCode.Joystick3Button17, KeyCode.Joystick3Button18, KeyCode.Joystick3Button19,
					   KeyCode.Joystick4Button0, KeyCode.Joystick4Button1, KeyCode.Joystick4Button2, KeyCode.Joystick4Button3, KeyCode.Joystick4Button4, KeyCode.Joystick4Button5, KeyCode.Joystick4Button6, KeyCode.Joystick4Button7, KeyCode.Joystick4Button8, KeyCode.Joystick4Button9,
					   KeyCode.Joystick4Button10, KeyCode.Joystick4Button11, KeyCode.Joystick4Button12, KeyCode.Joystick4Button13, KeyCode.Joystick4Button14, KeyCode.Joystick4Button15, KeyCode.Joystick4Button16, KeyCode.Joystick4Button17, KeyCode.Joystick4Button18, KeyCode.Joystick4Button19
		   };

    /// <summary>
    /// Modifier, lock and system keys; the joystick list above holds buttons 0 to 19 for each of
    /// joysticks 1 to 4.
    /// </summary>
    public KeyCode[] extraKeysToCheck = new KeyCode[] {
		               KeyCode.Numlock,  KeyCode.CapsLock,  KeyCode.ScrollLock,
		               KeyCode.RightShift,  KeyCode.LeftShift,  KeyCode.RightControl,
		               KeyCode.LeftControl,  KeyCode.RightAlt,  KeyCode.LeftAlt,
		               KeyCode.LeftCommand, KeyCode.RightCommand, KeyCode.LeftWindows,
		               KeyCode.RightWindows, KeyCode.Help, KeyCode.Print,
					   KeyCode.AltGr, KeyCode.SysReq, KeyCode.Break,
					   KeyCode.Menu
		   };
    /// <summary>
    /// Index 0 is null, followed by ten axis names for each of four joysticks and then the scroll
    /// wheel, 42 entries in all.
    /// </summary>
    public string[] controllerAxisToCheck = new string[] {
		               null,
		               "Joy1 Axis1","Joy1 Axis2","Joy1 Axis3","Joy1 Axis4","Joy1 Axis5","Joy1 Axis6","Joy1 Axis7","Joy1 Axis8","Joy1 Axis9","Joy1 Axis10",
		               "Joy2 Axis1","Joy2 Axis2","Joy2 Axis3","Joy2 Axis4","Joy2 Axis5","Joy2 Axis6","Joy2 Axis7","Joy2 Axis8","Joy2 Axis9","Joy2 Axis10",
					   "Joy3 Axis1","Joy3 Axis2","Joy3 Axis3","Joy3 Axis4","Joy3 Axis5","Joy3 Axis6","Joy3 Axis7","Joy3 Axis8","Joy3 Axis9","Joy3 Axis10",
					   "Joy4 Axis1","Joy4 Axis2","Joy4 Axis3","Joy4 Axis4","Joy4 Axis5","Joy4 Axis6","Joy4 Axis7","Joy4 Axis8","Joy4 Axis9","Joy4 Axis10",
		               "Mouse ScrollWheel"
		   };

    /// <summary>
    /// Used as a set: only the presence of a key matters, and the stored bool is never read here.
    /// </summary>
    public Dictionary<KeyCode, bool> deniedKeys;
    public static InputProfileManager Self
    {
        get
        {
            if (_self == null)
            {
                _self = new InputProfileManager();
            }
            return _self;
        }
    }

    /// <summary>
    /// Logs each connected joystick name when the manager is created.
    /// </summary>
    public InputProfileManager()
    {
        currentProfile = new InputProfile();
        deniedKeys = new Dictionary<KeyCode, bool>();
        foreach (String s in Input.GetJoystickNames())
        {
            Debug.Log(s);
        }
    }


    /// <summary>
    /// Both events are raised from the callback methods below, after the manager's own handling.
    /// </summary>
    public event BindingLearningPass onLearningPass;

    public event BindingInvalidKey onLearningInvalidKey;

    public void addDeniedKey(KeyCode key)
    {
        deniedKeys[key] = true;
    }

    public bool isDenied(KeyCode key)
    {
        return deniedKeys.ContainsKey(key);
    }

    public void resetDeniedKeys()
    {
        deniedKeys = new Dictionary<KeyCode, bool>();
    }

    /// <summary>
    /// These accessors forward straight to currentProfile, so they reflect whatever bindings it
    /// holds at the time of the call.
    /// </summary>
    public float getAxis(string id)
    {
        return currentProfile.getAxis(id);
    }
    public float getProgressive(string id)
    {
        return currentProfile.getProgressive(id);
    }

    public bool getButton(string id)
    {
        return currentProfile.getButton(id);
    }

    public bool getButtonDown(string id)
    {
        return currentProfile.getButtonDown(id);
    }

    public bool getButtonUp(string id)
    {
        return currentProfile.getButtonUp(id);
    }

    public void registerBinding(InputEntry entry)
    {
        currentProfile.registerBinding(entry);
    }

    public int numbersOfPluggedControllers()
    {
        return Input.GetJoystickNames().Length;
    }

    /// <summary>
    /// The controller index goes straight into Input.GetJoystickNames, so an index past the end
    /// throws; empty or whitespace-only names become "Unknown".
    /// </summary>
    public String getControllerName(int controller)
    {
        string name = Input.GetJoystickNames()[controller];
        if (name.Trim() == String.Empty)
            name = "Unknown";
        return name;
    }

    public void onLearningInvalidKeyCallback(KeyCode key)
    {
        if (onLearningInvalidKey != null)
        {
            onLearningInvalidKey(key);
        }
    }

    public void onLearningPassCallback(LearningPassDescriptor pass, InputEntry binding)
    {
        // Both abort and end destroy the learning object immediately. Only an ended pass registers
        // the binding, and subscribers are notified after that in either case.
        if (pass.pass == LearningPass.learningAborted)
        {
            GameObject.DestroyImmediate(learningGameObject);
        }
        if (pass.pass == LearningPass.learningEnded)
        {
            Debug.Log("Ended: " + pass.passDescriptorID);
            GameObject.DestroyImmediate(learningGameObject);
            currentProfile.registerBinding(binding);
        }
        if (onLearningPass != null)
        {
            onLearningPass(pass, binding);
        }
    }

    public void learnBinding(String id, LearnDevice device)
    {
        // The component receives this manager so it can call back into onLearningPassCallback.
        learningGameObject = new GameObject("InputLearning");
        InputLearningFacility component = learningGameObject.AddComponent<InputLearningFacility>();

        InputEntry entry = currentProfile.getBindingByID(id);
        if (entry == null)
        {
            Debug.LogError("binding id not found: " + id);
            return;
        }
        // The entry is reset before learning so the facility starts from an empty binding.
        entry.reset();
        component.learn(this, entry, device);
    }

    public void saveProfile(String profileName)
    {
        if (currentProfile == null)
            return;
        Debug.Log("SaveProfile START");

        // Marker key that loadProfile checks before reading any binding.
        EvilPlayerPrefs.SetString("Controls_" + profileName, "yes");
        Debug.Log("Saving controls");
        currentProfile.foreachBinding(
            (id, entry) =>
        {
            // Each binding is stored under Controls_ plus the profile name, an underscore and the
            // id; for example, profile P1 and id Jump give Controls_P1_Jump. The entry is
            // serialized with its runtime type.
            string resultID = "Controls_" + profileName + "_" + id;
            XmlSerializer serializer = new XmlSerializer(entry.GetType());
            StringWriter sw = new StringWriter();
            serializer.Serialize(sw, entry);
            EvilPlayerPrefs.SetString(resultID, sw.ToString());
        }
            );

        Debug.Log("SaveProfile END");
    }

    public void loadProfile(String profileName)
    {
        if (currentProfile == null)
            return;
        try
        {
            // Without the marker key nothing is loaded and the current bindings stay as they are.
            if (EvilPlayerPrefs.HasKey("Controls_" + profileName))
            {
                // Entries are gathered first and registered after the walk, so bindings are not
                // replaced while foreachBinding is still iterating them.
                List<InputEntry> cntList = new List<InputEntry>();

                currentProfile.foreachBinding(
                    (id, entry) =>
                {
                    // Only ids present in the current profile are looked up, so saved bindings for
                    // other ids are ignored.
                    string resultID = "Controls_" + profileName + "_" + id;
                    string result = EvilPlayerPrefs.GetString(resultID);

                    StringReader sr = new StringReader(result);
                    XmlSerializer serializer = new XmlSerializer(entry.GetType());
                    InputEntry result2 = (InputEntry)serializer.Deserialize(sr);
                    cntList.Add(result2);
                }
                    );
                foreach (InputEntry e in cntList)
                {
                    currentProfile.registerBinding(e);
                }
            }
        }
        catch
        {
            // Exceptions reaching here are only logged. Registration waits until every entry has
            // been read, so a read failure leaves the current bindings unchanged.
            Debug.LogError("Unable to load control config");
        }
    }
}
