/*
 * Draws a variable element of the logic graph, both in the side inspector and as a node window.
 * drawInspector shows a title bar with a delete button and then the property list with expose
 * toggles. drawWindowInternals finds the variable by window id and draws its output socket, info
 * text and property slots, and postDrawElement afterwards draws a link line for each property.
 * getPanelSize uses the same vertical steps as drawVariable, so the window's height fits its rows.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class LEVariableInspector : LEElementInspector
{
    /// <summary>
    /// Static, so every variable inspector shares one scroll position.
    /// </summary>
    protected static Vector2 scrollPos;
	public LEVariableInspector(LogicEngineEditor _editor) : base(_editor)
    {
    }
    protected static bool blkOpen = false;
    protected static string selectedGroup = string.Empty;

    /// <summary>
    /// Position of the output socket inside the variable window. LEGUIHelper's link drawers add it
    /// to the window position to place line endpoints.
    /// </summary>
    public static Vector2 socketPos = new Vector2(179, 2);

	public override bool drawInspector(LEGraphElement selectedElement)
    {
		LEVariable var = selectedElement as LEVariable;
		GUILayout.BeginHorizontal(GUI.skin.GetStyle("InspectorTitlebar"));
        	GUILayout.Label("Variable: "+var.name, GUI.skin.GetStyle("InspectorTitlebarLabel"));
        	if(GUILayout.Button("DEL", GUI.skin.GetStyle("DeleteButton")))
        	{
				// Delete
				var.parentGraph.removeGraphElement(var);
				// Returns right after removing the variable, so nothing further is drawn for it.
				return false;
        	}

		GUILayout.EndHorizontal();  
        
         LEGUIHelper.labelField("Variable:", var.name);
        scrollPos = GUILayout.BeginScrollView(scrollPos);

        // Copies the dictionary's values into a list because drawPropertyList takes a List.
        List<LEBProperty> providerPropsList = new List<LEBProperty>(var.properties.Values);
        LEGUIHelper.drawPropertyList(providerPropsList, editor, var, true);
        
        GUILayout.EndScrollView();

		return true;
    }

    public override void drawWindowInternals(int windowID)
    {
		// The window id indexes the current graph's drawn elements.
		LEVariable currentVariable = editor.currentGraph.drawnElements[windowID] as LEVariable;

		drawVariable(currentVariable, editor.socketClicked, editor.currentGraph.drawnConnectors, editor.currentGraph.socketColors);

        GUI.DragWindow ();
    }

    public override void postDrawElement(LEGraphElement st)
    {
        
		LEVariable var = st as LEVariable;
		foreach(KeyValuePair<string, LEBProperty> kpr in var.properties)
		{
			LEGUIHelper.drawGraphPropertyLink(st, kpr.Value);
		}
    }

    public override int getPanelSize(LEGraphElement _sta)
    {
        
		// Returns 36 plus 16 per property plus 20 per info line. For example, 3 properties and a
		// two-line info string give 36 + 48 + 40 = 124.
		return 36 + ((LEVariable)_sta).properties.Count * 16 + (((LEVariable)_sta).getInfo().Split('\n').Length*20);
    }

    public void drawVariable(LEVariable currentVariable, onSocketClicked socketClicked, List<LEConnector> drawnConnectors, Dictionary<LESocket, Color> sColors)
	{
        int curYpos = 18;

		Rect socketRect = new Rect(socketPos.x, socketPos.y, 20, 20);

		if(GUI.Button(socketRect, string.Empty, GUI.skin.GetStyle("VariableOut")))
		{
			// Right-clicking unlinks every property connected to this variable. The loop runs over
			// an array copy, so it does not depend on changes unlinkVariable may make to
			// connectedProperties.
			if(Event.current.button == 1)
			{
				LEBProperty[] connProps = currentVariable.connectedProperties.ToArray();
				foreach(LEBProperty lpr in connProps)
				{
					lpr.unlinkVariable();
				}
				editor.currentGraph.modified = true;
			}
			else
			{
				editor.variableClicked(null, currentVariable);
			}
		}

        string inf = ((LEVariable)currentVariable).getInfo();
        GUI.Label(new Rect(5, curYpos, 200, 20), inf);
        // Property rows start below the info text, allowing 20 px for each line.
        curYpos += inf.Split('\n').Length * 20;

		foreach (KeyValuePair<string, LEBProperty> kpr in currentVariable.properties)
		{
			LEGUIHelper.drawGraphProperty(12, curYpos, currentVariable, kpr.Value, editor);
			curYpos += 16;
		}
        
        // The tooltip is captured only during Repaint, when GUI.tooltip holds the hovered
        // control's text.
        if(Event.current.type == EventType.Repaint && GUI.tooltip != string.Empty)
        {
            tooltip = GUI.tooltip;
        }
	}
    
    public override string getWindowSkinName()
    {
        return "VariableWin";
    }

    public override Color getWindowColor(bool selected)
    {
        // A selected window is tinted half-transparent green, and an unselected one
        // half-transparent white.
        if(selected)
            return new Color32(100, 255, 100, 128);
        else
            return new Color32(255, 255, 255, 128);
    }
}
