/*
 * Inspects a LELinkGraph. Its sockets and variables go to the sub-graph drawing as Links. Its
 * inspector shows the linked unit's id, an Edit button offered only when the unit's graph was
 * found, and a Reload button.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


// a link to the graph of another unit of the scene: drawn as a sub graph
public class LELinkGraphInspector : LESubGraphInspector
{
	public LELinkGraphInspector(LogicEngineEditor _editor) : base(_editor)
    {
    }

    protected override Links getLinks(LEGraphElement element)
    {
        LELinkGraph link = (LELinkGraph)element;
        return new Links(link.inSockets, link.outSockets, link.inVariables, link.outVariables);
    }

	public override bool drawInspector(LEGraphElement selectedElement)
    {
		LELinkGraph link = selectedElement as LELinkGraph;
        if(!LEStateInspector.drawTitle(editor, "Link: " + link.rpgUnitId, link))
            return false;

        if(link.myGraph == null)
        {
            GUILayout.Label("unit not found");
        }
        GUILayout.BeginHorizontal();
        if(link.myGraph != null && GUILayout.Button("Edit"))
        {
            editGraph(link.myGraph, link.name, null);
        }
        if(GUILayout.Button("Reload"))
        {
            // Reload runs init on the link again and marks the edited graph as modified, so the
            // change is there to be saved.
            link.init();
            editor.currentGraph.modified = true;
        }
        GUILayout.EndHorizontal();

		return true;
    }
}
