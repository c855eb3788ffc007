/*
 * Test engine that, on Start, builds an empty graph bound to itself and draws that graph's editor
 * at the origin on each GUI pass.
 */
using UnityEngine;

public class LogicTest : LogicEngine {
    LogicEngineEditor editor;

    public float panx;
    public float pany;
    public float scale;

    void Start()
    {
        logicGraph = new LogicEngineGraph();
        logicGraph.myEngine = this;        
        editor = new LogicEngineEditor(logicGraph, this);
    }
    public void OnGUI() 
    {
 

        editor.drawEditor(0,0);

    }
}
