/*
 * Inspects an LEProbe. The inspector names it as input or output and shows the value type of its
 * one socket, or void when the type is null. Its graph window holds only that socket.
 */
using System;

using UnityEngine;


public class LEProbeInspector : LEElementInspector
{
	public LEProbeInspector(LogicEngineEditor _editor) : base(_editor)
    {
    }

	public override bool drawInspector(LEGraphElement selectedElement)
    {
		LEProbe probe = selectedElement as LEProbe;
        string title = probe.mode == ProbeMode.InputProbe ? "Input: " : "Output: ";
        if(!LEStateInspector.drawTitle(editor, title + probe.name, probe))
            return false;

        string vtype = probe.inoutSocket.valueType != null ? probe.inoutSocket.valueType.ToString() : "void";
        LEGUIHelper.labelField("Type:", vtype);
		return true;
    }

    public override void drawWindowInternals(int windowID)
    {
		LEProbe probe = editor.currentGraph.drawnElements[windowID] as LEProbe;

        LEStateInspector.socketInput(editor, probe.inoutSocket, LEGUIHelper.probeSlot(2, LEStateDiagram.HEADER_SIZE, probe.inoutSocket));

        // The tooltip is copied only on Repaint and only when it is not empty, so an empty tooltip
        // never clears the one already kept.
        if(Event.current.type == EventType.Repaint && GUI.tooltip != string.Empty)
        {
            tooltip = GUI.tooltip;
        }

        GUI.DragWindow();
    }

    public override int getPanelSize(LEGraphElement _sta)
    {
		// The header, one 16-pixel socket row and 8 more pixels below it.
		return LEStateDiagram.HEADER_SIZE + 16 + 8;
    }
}
