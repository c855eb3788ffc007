/*
 * Provides the IMGUI helpers a logic-graph editor uses to draw a shared name picker, a catalog
 * picker, socket and property slots, typed edit fields and link lines between graph elements. The
 * name picker's settings live in static fields: openNameSelector fills them, updateGUI draws the
 * window on each GUI pass while it is open, and drawNameSelectorWindow closes it and calls the
 * stored delegate when an option or OK is clicked. Slot and property drawers record their rects
 * through saveRect, and the link drawers read them back with getRect to find line endpoints. Those
 * rects must be saved before the link drawers run; otherwise the lookup fails inside a try and no
 * line is drawn. drawPropertyList picks an editor for each property type, flags the current graph
 * as modified and calls onChange when a value changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class InSlotGUIParams
{
	public bool buttonPressed;
	public bool exposeTriggered;
};

public class LEGUIHelper
{
    /// <summary>
    /// Minimum width of the label column in every single-row field helper.
    /// </summary>
    public const int FIELD_WIDTH = 50;
    /// <summary>
    /// Skin style used only for the label of vector3Field.
    /// </summary>
    public const string LABELS_STYLE = "FieldLabel";


    /// <summary>
    /// Holds the last rect drawn for each socket, property or element key and is overwritten on
    /// every draw. It stays null until the first saveRect call.
    /// </summary>
    public static Dictionary<object, Rect> rectSaver;


    /// <summary>
    /// Starting rect of the name picker window. updateGUI stores the window's returned rect back
    /// here, so a drag persists, and openNameSelector resets only the height.
    /// </summary>
    public static Rect nameSelectorRect = new Rect(600, 300, 300, 500);
    /// <summary>
    /// Text typed in the picker's filter box, matched without regard to case.
    /// </summary>
    public static string nameSelectorFilter = string.Empty;
    /// <summary>
    /// While true, updateGUI draws the picker window on every GUI pass.
    /// </summary>
    public static bool nameSelectorOpened = false;
    public static string nameSelectorTitle;
    public static selecNameDelegate onNameSelected;
    public static string nameSelectorName = string.Empty;
    /// <summary>
    /// A null value gives free-text mode with an OK button, one option gives a list with no filter
    /// box, and more options add the filter box.
    /// </summary>
    public static string[] nameSelectorOptions;
    /// <summary>
    /// Handed back unchanged as the second argument of onNameSelected.
    /// </summary>
    public static object nameSelectorParam = null;

    /// <summary>
    /// Scroll offset of the option list, reset to zero each time the picker opens.
    /// </summary>
    private static Vector2 scrollPosition;


    /// <summary>
    /// Only one catalog picker exists at a time, and a new open replaces it. updateGUI keeps
    /// drawing it for as long as this field is non-null.
    /// </summary>
    private static GUICatalogManager catalogGui = null;

    /// <summary>
    /// Resets the filter and scroll and stores the callback, title and param, then sizes the window
    /// by mode: 75 px high for free text, 80 for a single option and 500 for a longer list.
    /// </summary>
    public static void openNameSelector(string title, selecNameDelegate del, string[] options = null, object param = null)
    {
        nameSelectorFilter = string.Empty;
        onNameSelected = del;
        nameSelectorTitle = title;
        nameSelectorOpened = true;
        nameSelectorOptions = options;
        scrollPosition = Vector2.zero;
        nameSelectorParam = param;
        if(options == null)
        {
            nameSelectorRect.height = 75;
        }
        else if(options != null && options.Length <= 1)
        {
            nameSelectorRect.height = 80;
        }
        else
        {
            nameSelectorRect.height = 500;
        }
    }

    /// <summary>
    /// Replaces any current catalog picker with a new one, which updateGUI then draws.
    /// </summary>
    public static void openCatalogSelector(string selected, GUICatalogManager.OnSelection del, object param)
    {
        catalogGui = new GUICatalogManager(selected, del, param);
    }


    /// <summary>
    /// Must be called from an OnGUI pass. In play mode the picker is a modal window that blocks the
    /// others, and in the editor it is a plain window, in both cases with the fixed id -200.
    /// </summary>
    public static void updateGUI()
    {
        if (nameSelectorOpened)
        {
            if (Application.isPlaying)
                nameSelectorRect = GUI.ModalWindow(-200, nameSelectorRect, drawNameSelectorWindow, nameSelectorTitle);
            else
                nameSelectorRect = GUI.Window(-200, nameSelectorRect, drawNameSelectorWindow, nameSelectorTitle);
        }

        if(catalogGui != null)
        {
            catalogGui.OnGui();
        }
    }

    /// <summary>
    /// Window function for the picker. Any exception thrown while laying it out is logged and
    /// swallowed, so it does not propagate out of the GUI.Window call.
    /// </summary>
    public static void drawNameSelectorWindow(int id)
    {
        try
        {
            GUILayout.BeginVertical();
            if (nameSelectorOptions == null)
            {
                // The text field is named and then given focus on every frame, so typing always
                // goes into it.
                GUI.SetNextControlName("value");
                nameSelectorName = GUILayout.TextField(nameSelectorName);
                GUI.FocusControl("value");
            }
            else
            {
                // The filter box is drawn only when there is more than one option to filter.
                if (nameSelectorOptions != null && nameSelectorOptions.Length > 1)
                {
                    GUILayout.BeginHorizontal();
                    GUI.SetNextControlName("nameSelectorFilter");
                    nameSelectorFilter = GUILayout.TextField(nameSelectorFilter);
                    if (GUILayout.Button("x", GUILayout.Width(20)))
                    {
                        nameSelectorFilter = string.Empty;
                    }
                    GUILayout.EndHorizontal();
                    GUI.FocusControl("nameSelectorFilter");
                }
                scrollPosition = GUILayout.BeginScrollView(scrollPosition);
                GUILayout.BeginVertical();
                foreach (string option in nameSelectorOptions)
                {
                    // Matching upper-cases both sides, and an empty filter matches every option.
                    // For example, the filter "pos" matches "SetPosition".
                    if (!option.ToUpper().Contains(nameSelectorFilter.ToUpper()))
                        continue;
                    // The window is closed before the callback runs, so a callback that opens a
                    // new picker leaves that picker open instead of having it shut again.
                    if (GUILayout.Button(option))
                    {
                        nameSelectorOpened = false;
                        if (onNameSelected != null)
                            onNameSelected(option, nameSelectorParam);
                        nameSelectorName = string.Empty;
                    }
                }
                GUILayout.EndVertical();

                GUILayout.EndScrollView();
            }
            GUILayout.BeginHorizontal();
            // Cancel closes the picker without calling the callback and clears any typed name.
            if (GUILayout.Button("Cancel"))
            {
                nameSelectorOpened = false;
                nameSelectorName = string.Empty;
            }
            GUILayout.Space(8);
            // The OK button exists only in free-text mode. In list mode a choice is made by
            // clicking an option.
            if (nameSelectorOptions == null)
            {
                if (GUILayout.Button("OK"))
                {
                    // Blank or whitespace-only input is ignored and the window stays open.
                    // Otherwise the trimmed text is passed on, so "  Foo " becomes "Foo".
                    if (nameSelectorName.Trim() != string.Empty)
                    {
                        nameSelectorOpened = false;
                        if (onNameSelected != null)
                            onNameSelected(nameSelectorName.Trim(), nameSelectorParam);
                        nameSelectorName = string.Empty;
                    }
                }
            }
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
            // Called last so that the controls above receive clicks before the rest of the window
            // acts as a drag handle.
            GUI.DragWindow();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Creates the dictionary on first use, then records or replaces the rect for the key, so each
    /// key keeps only its latest layout.
    /// </summary>
    public static void saveRect(object obj, Rect rc)
    {
        if (rectSaver == null)
        {
            rectSaver = new Dictionary<object, Rect>();
        }
        rectSaver[obj] = rc;
    }

    /// <summary>
    /// Returns null for a key that was never saved. Because it reads rectSaver directly, it throws
    /// if saveRect has never been called.
    /// </summary>
    public static Rect? getRect(object obj)
    {
        if(!rectSaver.ContainsKey(obj))
        {
            return null;
        }
        return rectSaver[obj];
    }

    /// <summary>
    /// Draws a 12x12 button shifted 4 px down to sit inside a 16 px row. It returns true only on
    /// the event in which it is clicked.
    /// </summary>
    public static bool PropertySlot(int xpos, int ypos)
    {
        Rect pos = new Rect(xpos, ypos+4, 12, 12);
        string ttip = string.Empty;
        bool btn = GUI.Button(pos, new GUIContent(" ", ttip), GUI.skin.GetStyle("PropertyIn"));
        return btn;
    }

    /// <summary>
    /// Saves the socket's 16x16 rect for the link drawers. The tooltip is the last dotted part of
    /// the value type, so "UnityEngine.Vector3" shows as "Vector3", and it is "void" when the type
    /// is null.
    /// </summary>
    public static bool InSlot(int xpos, int ypos, LESocket sk)
    {
        Rect pos = new Rect(xpos, ypos, 16, 16);
        saveRect(sk, pos);
        string vtype = "void";
        if(sk.valueType != null)
        {
            string[] sep = sk.valueType.ToString().Split('.');
            vtype = sep[sep.Length - 1];

        }
        bool btn = GUI.Button(pos, new GUIContent(" ", vtype), GUI.skin.GetStyle("SocketIn"));
        return btn;
    }

	/// <summary>
	/// An In socket is drawn at xpos with its name in a 180-wide label placed 24 px to its right.
	/// Any other mode is drawn 190 px to the right, with the name on the button itself. In both
	/// cases the button's rect is saved.
	/// </summary>
	public static bool probeSlot(int xpos, int ypos, LESocket sk)
	{
		bool btn = false;
		string vtype = "void";
		if(sk.valueType != null)
		{
			string[] sep = sk.valueType.ToString().Split('.');
			vtype = sep[sep.Length - 1];
		}

		if(sk.mode == LESocketMode.In)
		{
					
			Rect pos = new Rect(xpos, ypos, 16, 16);
			saveRect(sk, pos);
			btn = GUI.Button(pos, new GUIContent(" ", vtype), GUI.skin.GetStyle("SocketIn"));
			pos.x += 16+8;
			pos.width = 180;
			GUI.Label(pos, sk.name, GUI.skin.GetStyle("SocketLabel"));
		}
		else
		{
			Rect pos = new Rect(xpos+190, ypos, 16, 16);
			saveRect(sk, pos);
			btn = GUI.Button(pos, new GUIContent(sk.name, vtype), GUI.skin.GetStyle("SocketOut"));
		}
		return btn;
	}

    /// <summary>
    /// Tints only this button with col and restores GUI.color afterwards, so later controls are not
    /// tinted.
    /// </summary>
    public static bool OutSlot(int xpos, int ypos, LESocket sk, Color col)
    {
        Color oldC = GUI.color;
        GUI.color = col;

        Rect pos = new Rect(xpos, ypos, 16, 16);
        saveRect(sk, pos);
		string vtype = "void";
		if(sk.valueType != null)
		{

			string[] sep = sk.valueType.ToString().Split('.');
			vtype = sep[sep.Length - 1];
		}
		bool btn = GUI.Button(pos, new GUIContent(sk.name, vtype), GUI.skin.GetStyle("SocketOut"));

            GUI.color = oldC;

        return btn;
    }

    /// <summary>
    /// Shows a null value as an empty box and returns the text as edited in this pass.
    /// </summary>
    public static string stringField(string label, string val)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(label, GUILayout.MinWidth(FIELD_WIDTH));
        string s = string.Empty;
        if(val == null)
        {
            val = string.Empty;
        }
        s = GUILayout.TextField(val);
        GUILayout.EndHorizontal();

        return s;
    }

    public delegate void ListFieldCallback(string value, object param);

    /// <summary>
    /// With showLabel off, the button shows "..." instead of the value, and that is also what gets
    /// returned. The chosen option does not come back through the return value but later, through
    /// callback, together with param.
    /// </summary>
    public static string listField(string fieldName, string val, string[] options, ListFieldCallback callback, bool showLabel, object param)
    {
        GUILayout.BeginHorizontal();
        if(showLabel)
            GUILayout.Label(fieldName, GUILayout.MinWidth(FIELD_WIDTH));
        else val = "...";
        if(val == null)
        {
            val = string.Empty;
        }
        if(GUILayout.Button(val))
        {
            openNameSelector("Method", (name, par) =>
                {
                    callback(name, par);
                },options, param);
        }
        GUILayout.EndHorizontal();

        return val;
    }

    /// <summary>
    /// Like listField, but the button opens the scene's game-unit picker, passing the filter and
    /// the current GUI skin. The chosen name arrives later through callback.
    /// </summary>
    public static string gameUnitField(string fieldName, string val, string filter, ListFieldCallback callback, bool showLabel, object param)
    {
        GUILayout.BeginHorizontal();
        if(showLabel)
            GUILayout.Label(fieldName, GUILayout.MinWidth(FIELD_WIDTH));
        else val = "...";
        if(val == null)
        {
            val = string.Empty;
        }
        if(GUILayout.Button(val))
        {
            GUISceneGameUnitSelector gui = GUISceneGameUnitSelector.open(val, filter, (name, par) =>
            {
                callback(name, par);
            }, param, false);
            gui.skin = GUI.skin;
        }
        GUILayout.EndHorizontal();

        return val;
    }


    public delegate void CatalogFieldCallback(string key, object param);

    /// <summary>
    /// Draws a 150 px button showing the current key. Clicking it opens the shared catalog picker,
    /// and the chosen key comes back through callback together with param.
    /// </summary>
    public static string catalogField(string fieldName, string val, CatalogFieldCallback callback, object param)
    {
        GUILayout.BeginVertical();
        GUILayout.BeginHorizontal();
        GUILayout.Label(fieldName, GUILayout.MinWidth(FIELD_WIDTH));
        if(val == null)
        {
            val = string.Empty;
        }
        if(GUILayout.Button(val, GUILayout.Width(150)))
        {
            openCatalogSelector(val, (key, par) =>
                {
                    callback(key, par);
                }, param);
        }
        GUILayout.EndHorizontal();

        GUILayout.EndVertical();

        return val;
    }

    public static bool boolField(string label, bool val)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(label, GUILayout.MinWidth(FIELD_WIDTH));
        bool b = GUILayout.Toggle(val, string.Empty);
        GUILayout.EndHorizontal();

        return b;
    }

    /// <summary>
    /// Text that fails to parse falls into the empty catch and returns 0, so typing "12a" or
    /// clearing the box sets the value to 0.
    /// </summary>
    public static int intField(string label, int val)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(label, GUILayout.MinWidth(FIELD_WIDTH));
        int n = 0;
        try
        {
            n = Convert.ToInt32(GUILayout.TextField(val.ToString()));
        }
        catch
        { }
        GUILayout.EndHorizontal();

        return n;
    }

	/// <summary>
	/// Shows the value with four decimals, so 1.5 appears as "1.5000". As with intField,
	/// unparseable text returns 0.
	/// </summary>
	public static float floatField(string label, float val)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(label, GUILayout.MinWidth(FIELD_WIDTH));
			float n = 0;
        try
        {
				n = Convert.ToSingle(GUILayout.TextField(val.ToString("0.0000")));
        }
        catch
        { }
        GUILayout.EndHorizontal();

        return n;
    }

    public static void labelField(string label, string val)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(label, GUILayout.MinWidth(FIELD_WIDTH));
        GUILayout.Label(val);
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Unlike intField and floatField, uses TryParse, so a component that fails to parse keeps its
    /// previous value instead of becoming 0.
    /// </summary>
    public static Vector3 vector3Field(string label, Vector3 val)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(label, GUI.skin.GetStyle(LABELS_STYLE), GUILayout.MinWidth(FIELD_WIDTH));
        Vector3 vec = val;
        float f;
        if (float.TryParse(GUILayout.TextField(val.x.ToString("0.0000")), out f)) vec.x = f;
        if (float.TryParse(GUILayout.TextField(val.y.ToString("0.0000")), out f)) vec.y = f;
        if (float.TryParse(GUILayout.TextField(val.z.ToString("0.0000")), out f)) vec.z = f;
        GUILayout.EndHorizontal();

        return vec;
    }

    /// <summary>
    /// One end of the line is the variable window's position plus socketPos plus (12,12). The other
    /// is the element's position plus the centre of the probe's saved rect. If any rect is missing,
    /// the exception is swallowed and nothing is drawn.
    /// </summary>
    public static void drawGraphVariableProbeLink(LEGraphElement element, LEVInternalLink probe)
    {
        if(probe.linkedVariable != null)
        {
            try
            {
                Vector2 var_coords = getRect(probe.linkedVariable).Value.position + LEVariableInspector.socketPos + new Vector2(12, 12);
                Vector2 prop_coords = getRect(element).Value.position + getRect(probe).Value.center;
                LogicEngineEditor.connectWithLine(prop_coords, var_coords, Color.red, true, 8);
            }
            catch
            {}
        }
        
    }

    public static void drawGraphPropertyLink(LEGraphElement element, LEBProperty prop)
    {
        if(prop.linkedVariable != null)
        {
            try
            {
                Vector2 var_coords;
                // A plain variable is located from its own window rect. An external link's saved
                // rect is added to its parent's rect, so it is treated as an offset inside the
                // parent.
                if(prop.linkedVariable.GetType() != typeof(LEVExternalLink))
                {
                    var_coords = getRect(prop.linkedVariable).Value.position + LEVariableInspector.socketPos + new Vector2(12, 12);
                }
                else
                {
                    var_coords = getRect(((LEVExternalLink)prop.linkedVariable).parent).Value.position + ((Rect)getRect(prop.linkedVariable)).position + new Vector2(12, 12);
                }
                Vector2 prop_coords = ((Rect)getRect(element)).position + ((Rect)getRect(prop)).center;
					LogicEngineEditor.connectWithLine(prop_coords, var_coords, Color.red, false, 2);
            }
            catch
            {}
        }
    }

    /// <summary>
    /// Right-clicking the slot unlinks the variable and marks the graph modified, while any other
    /// button passes the click to editor.propertyClicked. The 16x16 rect saved here is where
    /// drawGraphPropertyLink places the property end of the line.
    /// </summary>
    public static void drawGraphProperty(int xpos, int ypos, LEGraphElement parentElement, LEBProperty prop, LogicEngineEditor editor)
    {
        if(prop.canLinkVaraible)
        {
            if (PropertySlot(xpos-12, ypos))
            {
				if(Event.current.button == 1)
				{
					prop.unlinkVariable();
					editor.currentGraph.modified = true;
				}
				else
				{
                	editor.propertyClicked(parentElement, prop);
				}
            }
        }


        Rect rc = new Rect(xpos-5, ypos, 16, 16);
        saveRect(prop, rc);

        rc.x += 10;
        rc.width = 200;
        string style = "PropertyLabel";
        // The label switches to an error style when the linked variable is not compatible with the
        // property.
        if(!prop.isLinkedVariableCompatible())
        {
            style = "PropertyErrorLabel";
        }
        GUI.Label(rc, prop.name, GUI.skin.GetStyle(style));
    }

    public delegate void OnPropertyChange(string name);

    /// <summary>
    /// Draws one row per property: a "T" type-change button or a spacer, a type-specific editor,
    /// and an optional expose toggle. Each editor saves the old value, draws the field and
    /// compares; on a change it marks the editor's graph as modified and calls onChange with the
    /// property name.
    /// </summary>
    public static void drawPropertyList(List<LEBProperty> plist, LogicEngineEditor editor, LEIPropertiesContainer container, bool drawExposed = true, OnPropertyChange onChange = null)
    {
        if(plist == null || plist.Count == 0) return;
        GUILayout.Space(16);

        foreach(var vkpr in plist)
        {
            LEBProperty kpr = vkpr;
            GUILayout.BeginHorizontal();
            if(kpr.canChangeType)
            {
                if(GUILayout.Button("T", GUILayout.Width(20)))
                {
                    LEBProperty prop = kpr;
                    openNameSelector("Change property type", (name, param) =>
                    {
                        // The chosen name always comes from GetNames of the same enum, so Parse
                        // receives a valid member name.
                        prop.propertyType = (LEBlockPropertyType)System.Enum.Parse(typeof(LEBlockPropertyType), name);
                        if(editor != null)
                            editor.currentGraph.modified = true;
                        if(onChange != null)
                            onChange(prop.name);
                    }, System.Enum.GetNames(typeof(LEBlockPropertyType)));
                }
            }
            else
            {
                GUILayout.Space(15);
            }
            string[] options = null;
            switch(kpr.propertyType)
            {
                case LEBlockPropertyType.PTFloat:
                    float valueF = kpr.floatValue;
                    kpr.floatValue = LEGUIHelper.floatField(kpr.name, kpr.floatValue);
                    if(valueF != kpr.floatValue)
                    {
                        if(editor != null)
                            editor.currentGraph.modified = true;
                        if(onChange != null)
                            onChange(kpr.name);
                    }
                    break;
                case LEBlockPropertyType.PTInt:
                    int valueI = kpr.intValue;
                    kpr.intValue = LEGUIHelper.intField(kpr.name, kpr.intValue);
                    if(valueI != kpr.intValue)
                    {
                        if(editor != null)
                            editor.currentGraph.modified = true;
                        if(onChange != null)
                            onChange(kpr.name);
                    }
                    break;
                case LEBlockPropertyType.PTBool:
                    bool valueB = kpr.boolValue;
                    kpr.boolValue = LEGUIHelper.boolField(kpr.name, kpr.boolValue);
                    if(valueB != kpr.boolValue)
                    {
                        if(editor != null)
                            editor.currentGraph.modified = true;
                        if(onChange != null)
                            onChange(kpr.name);
                    }
                    break;
                case LEBlockPropertyType.PTString:
                    string value = kpr.stringValue;
                    kpr.stringValue = LEGUIHelper.stringField(kpr.name, kpr.stringValue);
                    if(value != kpr.stringValue)
                    {
                        if(editor != null)
                            editor.currentGraph.modified = true;
                        if(onChange != null)
                            onChange(kpr.name);
                    }
                    // When the container supplies options for this property, a "..." button is
                    // added after the text box. The picked option is written through param, which
                    // is this same property.
                    if(container != null)
                    {
                        options = container.getPropertyOptions(kpr.name);
                        if(options != null)
                        {
                            listField(kpr.name, kpr.stringValue, options, (optValue, param) =>
                                {
                                    LEBProperty prop = (LEBProperty)param;
                                    string vs = prop.stringValue;
                                    prop.stringValue = optValue;
                                    if(vs != prop.stringValue)
                                    {
                                        if(editor != null)
                                            editor.currentGraph.modified = true;
                                        if(onChange != null)
                                            onChange(kpr.name);
                                    }
                                }, false, kpr);
                        }
                    }
                    break;
                case LEBlockPropertyType.PTVector3:
                    Vector3 valueV = kpr.vector3Value.ToVector3();
                    // The field's Vector3 result is written back into the stored vector with Set,
                    // then compared with the old value.
                    kpr.vector3Value.Set(LEGUIHelper.vector3Field(kpr.name, kpr.vector3Value.ToVector3()));
                    if(valueV != kpr.vector3Value.ToVector3())
                    {
                        if(editor != null)
                            editor.currentGraph.modified = true;
                        if(onChange != null)
                            onChange(kpr.name);
                    }
                    break;
                
                case LEBlockPropertyType.PTGameUnit:
                    string valueU = kpr.stringValue;
                    kpr.stringValue = LEGUIHelper.stringField(kpr.name, kpr.stringValue);
                    if(valueU != kpr.stringValue)
                    {
                        if(editor != null)
                            editor.currentGraph.modified = true;
                        if(onChange != null)
                            onChange(kpr.name);
                    }
                    // The game-unit picker button is shown only while SceneManager.Self exists;
                    // otherwise the property is edited as plain text.
                    if(SceneManager.Self != null)
                    {
                        gameUnitField(kpr.name, kpr.stringValue, kpr.gameUnitFilter, (optValue, param) =>
                        {
                            LEBProperty prop = (LEBProperty)param;
                            string vs = prop.stringValue;
                            prop.stringValue = optValue;
                            if(vs != prop.stringValue)
                            {
                                if(editor != null)
                                    editor.currentGraph.modified = true;
                                if(onChange != null)
                                    onChange(prop.name);
                            }
                        }, false, kpr);
                    }
                    break;
                case LEBlockPropertyType.PTMethod:
                    // A method property is drawn only when a container is given, and its "..."
                    // button appears only if the container returns options for it.
                    if(container != null)
                    {
                        string value1 = kpr.stringValue;
                        kpr.stringValue = LEGUIHelper.stringField(kpr.name, kpr.stringValue);
                        if(value1 != kpr.stringValue)
                        {
                            if(editor != null)
                                editor.currentGraph.modified = true;
                            if(onChange != null)
                                onChange(kpr.name);
                        }
                            options = container.getPropertyOptions(kpr.name);
                            if(options != null)
                            {
                                listField(kpr.name, kpr.stringValue, options, (optValue, param) =>
                                    {
                                        LEBProperty prop = (LEBProperty)param;
                                        string vs = prop.stringValue;
                                        prop.stringValue = optValue;
                                        if(vs != prop.stringValue)
                                        {
                                            if(editor != null)
                                                editor.currentGraph.modified = true;
                                            if(onChange != null)
                                                onChange(prop.name);
                                        }
                                    }, false, kpr);
                            }
                    }
                    break;
                case LEBlockPropertyType.PTCatalog:
                    catalogField(kpr.name, kpr.stringValue, (key, param) =>
                    {
                        LEBProperty prop = (LEBProperty)param;
                        string vs = prop.stringValue;
                        prop.stringValue = key;
                        if (vs != prop.stringValue)
                        {
                            if (editor != null)
                                editor.currentGraph.modified = true;
                            if (onChange != null)
                                onChange(prop.name);
                        }
                    }, kpr);
                    break;
            }
            // Method properties never get the expose toggle. This branch reads editor.currentGraph
            // without a null check, so drawExposed needs a non-null editor.
            if(drawExposed && kpr.propertyType != LEBlockPropertyType.PTMethod)
            {
                bool wasExposed = editor.currentGraph.graphToEdit.isPropertyExposed(kpr);
                bool exposed = GUILayout.Toggle(wasExposed, "Exp.");
                if(wasExposed != exposed)
                {
                    // Exposing first asks for a name. Because the toggle reads isPropertyExposed
                    // on every frame, it stays unchecked until a name is confirmed, and Cancel
                    // leaves the property hidden.
                    if(exposed)
                    {
                        LEBProperty pr = kpr;
                        openNameSelector("Give a meaningful name!", (name, param) =>
                            {
                                editor.currentGraph.graphToEdit.exposeProperty(pr, name);
                            });
                    }
                    else
                    {
                        editor.currentGraph.graphToEdit.hideProperty(kpr);
                    }
                }
            }
            GUILayout.EndHorizontal();
        }
    }
}
