/*
 * Inspects an LEState and holds the static helpers the other inspectors share. The inspector lists
 * the state's blocks, each with buttons to move or delete it, and their properties. The graph
 * window draws the state's own in socket, then stacks for each block its name, its in sockets on
 * the left and out sockets on the right, its info text and its properties. Deleting, disconnecting
 * and reordering set the current graph's modified flag.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class LEStateInspector : LEElementInspector
{
    protected static Vector2 scrollPos;
	public LEStateInspector(LogicEngineEditor _editor) : base(_editor)
    {
    }

    // the title bar of an element's inspector, with its DEL button: false once the element is deleted
    public static bool drawTitle(LogicEngineEditor editor, string title, LEGraphElement element)
    {
		GUILayout.BeginHorizontal(GUI.skin.GetStyle("InspectorTitlebar"));
        GUILayout.Label(title, GUI.skin.GetStyle("InspectorTitlebarLabel"));
        if(GUILayout.Button("DEL", GUI.skin.GetStyle("DeleteButton")))
        {
            editor.currentGraph.graphToEdit.removeGraphElement(element);
            editor.currentGraph.modified = true;
            // The row is closed before returning, which keeps IMGUI's layout groups paired while
            // the caller stops drawing the deleted element.
            GUILayout.EndHorizontal();
            return false;
        }
		GUILayout.EndHorizontal();
        return true;
    }

    // a socket's button: a click starts or ends a connection, a right click cuts its connections;
    // the connections leaving it are drawn
    public static void socketInput(LogicEngineEditor editor, LESocket sk, bool pressed)
    {
        if(pressed)
        {
            if(Event.current.button == 1)
            {
                sk.disconnect();
                editor.currentGraph.modified = true;
            }
            else
            {
                editor.socketClicked(sk);
            }
        }
        // Connectors are collected only from sockets that are not In. The Contains check keeps a
        // single entry for each one, though this runs on every GUI event.
        if(sk.mode != LESocketMode.In)
        {
            foreach(LEConnector con in sk.activeConnectors)
            {
                if(!editor.currentGraph.drawnConnectors.Contains(con))
                    editor.currentGraph.drawnConnectors.Add(con);
            }
        }
    }

    public static Color socketColor(LogicEngineEditor editor, LESocket sk)
    {
        Color col;
        if(editor.currentGraph.socketColors.TryGetValue(sk, out col))
            return col;
        // Sockets with no colour set are drawn white.
        return Color.white;
    }

	public override bool drawInspector(LEGraphElement selectedElement)
    {
		LEState state = selectedElement as LEState;
        if(!drawTitle(editor, "State: " + state.name, state))
            return false;

        if(GUILayout.Button("Add block"))
        {
            editor.blockSelector.open();
        }

        scrollPos = GUILayout.BeginScrollView(scrollPos);
        // The loop walks a copy, because the buttons below reorder and remove blocks while it
        // runs.
        foreach(LEBlock block in state.blocks.ToArray())
        {
            GUILayout.BeginHorizontal(GUI.skin.GetStyle("InspectorTitlebar"));
            GUILayout.Label(block.getName(), GUI.skin.GetStyle("InspectorTitlebarLabel"));
            if(GUILayout.Button("^", GUILayout.Width(20)))
            {
                state.moveUp(block);
                editor.currentGraph.modified = true;
            }
            if(GUILayout.Button("v", GUILayout.Width(20)))
            {
                state.moveDown(block);
                editor.currentGraph.modified = true;
            }
            if(GUILayout.Button("DEL", GUI.skin.GetStyle("DeleteButton")))
            {
                state.removeBlock(block);
                editor.currentGraph.modified = true;
            }
            GUILayout.EndHorizontal();

            LEGUIHelper.drawPropertyList(new List<LEBProperty>(block.properties.Values), editor, block, true, block.onPropertyValueChange);
        }
        GUILayout.EndScrollView();

		return true;
    }

    public override void drawWindowInternals(int windowID)
    {
		LEState state = editor.currentGraph.drawnElements[windowID] as LEState;

        // The state's own in socket sits at the top left, inside the header.
        socketInput(editor, state.inSocket, LEGUIHelper.InSlot(2, 2, state.inSocket));

        int curYpos = LEStateDiagram.HEADER_SIZE;
        foreach(LEBlock block in state.blocks)
        {
            GUI.Label(new Rect(20, curYpos, 160, 16), block.getName());
            // In and out sockets stack in two columns starting just under the block's name, 16
            // pixels a row.
            int inYpos = curYpos + 16;
            int outYpos = curYpos + 16;
            foreach(LESocket sk in block.sockets.Values)
            {
                if(sk.mode == LESocketMode.In)
                {
                    socketInput(editor, sk, LEGUIHelper.InSlot(2, inYpos, sk));
                    inYpos += 16;
                }
                else
                {
                    socketInput(editor, sk, LEGUIHelper.OutSlot(180, outYpos, sk, socketColor(editor, sk)));
                    outYpos += 16;
                }
            }

            // Text and properties start under the taller column. E.g. a block at y with 2 in and 3
            // out sockets ends its columns at y+48 and y+64. Two info lines then fill y+64 to
            // y+96, and one property sits at y+96.
            int propYpos = Mathf.Max(inYpos, outYpos);
            string info = block.stringInfo();
            GUI.Label(new Rect(20, propYpos, 160, info.Split('\n').Length * 16), info);
            propYpos += info.Split('\n').Length * 16;
            foreach(LEBProperty prop in block.properties.Values)
            {
                LEGUIHelper.drawGraphProperty(12, propYpos, state, prop, editor);
                propYpos += 16;
            }

            // The next block starts where getBlockSize places it, not at propYpos.
            curYpos += LEStateDiagram.getBlockSize(block);
        }

        if(Event.current.type == EventType.Repaint && GUI.tooltip != string.Empty)
        {
            tooltip = GUI.tooltip;
        }

        GUI.DragWindow();
    }

    /// <summary>
    /// Draws, through LEGUIHelper, the links of every property of every block in the state.
    /// </summary>
    public override void postDrawElement(LEGraphElement st)
    {
		foreach(LEBlock block in ((LEState)st).blocks)
		{
			foreach(LEBProperty prop in block.properties.Values)
			{
				LEGUIHelper.drawGraphPropertyLink(st, prop);
			}
		}
    }

    public override int getPanelSize(LEGraphElement _sta)
    {
		return LEStateDiagram.getPanelSize((LEState)_sta);
    }
}
