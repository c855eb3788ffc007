/*
 * Draws a subgraph element in the logic editor, both as its side inspector and as its node window.
 * The inspector shows the file, and its Edit button pushes the element's graph onto the editor's
 * graph stack so it becomes the graph being edited. Reload refreshes the element from its file.
 * The node window lays out two columns of 16-pixel rows: incoming sockets and variables on the
 * left, outgoing ones from x = 180. All of these row lists come from getLinks, and getPanelSize
 * sizes the window to the longer column.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class LESubGraphInspector : LEElementInspector
{
    /// <summary>
    /// Static, so one scroll position is kept across every element this inspector shows.
    /// </summary>
    protected static Vector2 scrollPos;
	public LESubGraphInspector(LogicEngineEditor _editor) : base(_editor)
    {
    }

    // the sockets and variables an element leads into its graph and out of it
    protected class Links
    {
        public List<LESocket> inSockets, outSockets;
        public List<LEVInternalLink> inVariables;
        public List<LEVExternalLink> outVariables;

        public Links(List<LESocket> _inSockets, List<LESocket> _outSockets, List<LEVInternalLink> _inVariables, List<LEVExternalLink> _outVariables)
        {
            inSockets = _inSockets;
            outSockets = _outSockets;
            inVariables = _inVariables;
            outVariables = _outVariables;
        }
    }

    /// <summary>
    /// Casts to LESubGraph; since the method is virtual, a subclass can supply the link lists of
    /// another element type.
    /// </summary>
    protected virtual Links getLinks(LEGraphElement element)
    {
        LESubGraph sub = (LESubGraph)element;
        return new Links(sub.inSockets, sub.outSockets, sub.inVariables, sub.outVariables);
    }

    // opens the element's graph in the editor, on top of the stack
    protected void editGraph(LogicEngineGraph graph, string stackName, LESubGraph parent)
    {
        if(graph == null)
            return;
        GraphData data = new GraphData(graph, stackName, parent);
        // Starts the counter one past the highest draw state ID in the graph, so a highest ID of 7
        // gives 8.
        data.instanceCounter = graph.getMaxDrawStateID() + 1;
        // Pushing the graph onto the stack before making it current leaves the outer graphs below
        // it on the stack.
        editor.graphStack.Add(data);
        editor.currentGraph = data;
    }

	public override bool drawInspector(LEGraphElement selectedElement)
    {
		LESubGraph sub = selectedElement as LESubGraph;
        if(!LEStateInspector.drawTitle(editor, "SubGraph: " + sub.name, sub))
            return false;

        LEGUIHelper.labelField("File:", sub.fileName);
        GUILayout.BeginHorizontal();
        if(GUILayout.Button("Edit"))
        {
            editGraph(sub.myGraph, sub.name, sub);
        }
        if(GUILayout.Button("Reload"))
        {
            sub.refresh(true);
            // Marks the graph that holds the element as modified, not the subgraph itself.
            editor.currentGraph.modified = true;
        }
        GUILayout.EndHorizontal();

        scrollPos = GUILayout.BeginScrollView(scrollPos);
        LEGUIHelper.drawPropertyList(sub.myGraph.exposedProperties, editor, null, false);
        GUILayout.EndScrollView();

		return true;
    }

    public override void drawWindowInternals(int windowID)
    {
		LEGraphElement element = editor.currentGraph.drawnElements[windowID];
        Links links = getLinks(element);

        // Left-column rows start under the header, one every 16 pixels.
        int curYpos = LEStateDiagram.HEADER_SIZE;
        foreach(LESocket sk in links.inSockets)
        {
            LEStateInspector.socketInput(editor, sk, LEGUIHelper.InSlot(2, curYpos, sk));
            GUI.Label(new Rect(20, curYpos, 80, 16), sk.name);
            curYpos += 16;
        }
        foreach(LEVInternalLink link in links.inVariables)
        {
            Rect rc = new Rect(2, curYpos, 16, 16);
            LEGUIHelper.saveRect(link, rc);
            if(GUI.Button(rc, new GUIContent(" ", link.getInfo()), GUI.skin.GetStyle("PropertyIn")))
            {
                // A right click (button 1) clears the link; any other click opens the variable
                // probe.
                if(Event.current.button == 1)
                {
                    link.linkedVariable = null;
                    editor.currentGraph.modified = true;
                }
                else
                    editor.variableProbeClicked(element, link);
            }
            GUI.Label(new Rect(20, curYpos, 80, 16), link.name);
            curYpos += 16;
        }

        // The right column restarts at the header so both columns line up.
        curYpos = LEStateDiagram.HEADER_SIZE;
        foreach(LESocket sk in links.outSockets)
        {
            LEStateInspector.socketInput(editor, sk, LEGUIHelper.OutSlot(180, curYpos, sk, LEStateInspector.socketColor(editor, sk)));
            curYpos += 16;
        }
        foreach(LEVExternalLink link in links.outVariables)
        {
            Rect rc = new Rect(180, curYpos, 16, 16);
            LEGUIHelper.saveRect(link, rc);
            if(GUI.Button(rc, new GUIContent(link.name, link.getInfo()), GUI.skin.GetStyle("VariableOut")))
            {
                if(Event.current.button == 1)
                {
                    // Iterating over a copy keeps the loop valid even if unlinkVariable removes
                    // entries from connectedProperties.
                    foreach(LEBProperty lpr in link.connectedProperties.ToArray())
                        lpr.unlinkVariable();
                    editor.currentGraph.modified = true;
                }
                else
                {
                    editor.variableClicked(element, link);
                }
            }
            curYpos += 16;
        }

        // The tooltip is only read during Repaint, when GUI.tooltip holds the hovered control's
        // text.
        if(Event.current.type == EventType.Repaint && GUI.tooltip != string.Empty)
        {
            tooltip = GUI.tooltip;
        }

        // Called after the controls, so the buttons above receive their clicks first.
        GUI.DragWindow();
    }

    public override void postDrawElement(LEGraphElement st)
    {
        Links links = getLinks(st);
		foreach(LEVInternalLink link in links.inVariables)
		{
			LEGUIHelper.drawGraphVariableProbeLink(st, link);
		}
    }

    public override int getPanelSize(LEGraphElement _sta)
    {
        Links links = getLinks(_sta);
        // With 2 in-sockets and 1 in-variable against 1 out-socket and 4 out-variables, the count
        // is 5, giving 5*16 + 16 + HEADER_SIZE + 2.
        int maxCount = Mathf.Max(links.inSockets.Count + links.inVariables.Count, links.outSockets.Count + links.outVariables.Count);
		return maxCount * 16 + 16 + LEStateDiagram.HEADER_SIZE + 2;
    }
}
