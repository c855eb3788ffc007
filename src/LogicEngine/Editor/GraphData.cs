/*
 * Holds the editor state for one graph on the edit stack: the graph being edited, the subgraph it
 * was opened from (null at the top level), the current selection, a dirty flag and per-draw caches
 * of connectors, elements and socket colors.
 */
using System.Collections.Generic;
using UnityEngine;

public class GraphData
{
    public List<LEConnector> drawnConnectors = new List<LEConnector>();
    public Dictionary<int, LEGraphElement> drawnElements = new Dictionary<int, LEGraphElement>();

    public Dictionary<LESocket, Color> socketColors = new Dictionary<LESocket, Color>();

    public LEGraphElement selectedElement;
    public LogicEngineGraph graphToEdit;
    public LESubGraph parentSubGraph;
    public int instanceCounter;
    /// <summary>
    /// Label for this level of the stack; the options window uses it as its title.
    /// </summary>
    public string stackName;

    public bool modified;

    public GraphData(LogicEngineGraph graph, string _stackName, LESubGraph parent = null )
    { 
        graphToEdit = graph;
        parentSubGraph = parent;
        drawnConnectors.Clear();
        drawnElements.Clear();
        socketColors.Clear();
        selectedElement = null;
        instanceCounter = 0;
        stackName = _stackName;
    }
}
