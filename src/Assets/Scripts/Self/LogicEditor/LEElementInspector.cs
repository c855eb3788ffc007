/*
 * Draws graph elements as draggable GUI windows for the logic editor and keeps each element's
 * window layout in the edited graph, keyed by element name. Subclasses supply the colors, skin,
 * height and window contents through the virtual members.
 */
using UnityEngine;

public class LEElementInspector {
    public const int HEADER_SIZE = 30;

    public LogicEngineEditor editor;
    public Rect temporaryStateWinRect;

    private float gridSize = 5.0f;

    protected string tooltip = string.Empty;

    public LEElementInspector(LogicEngineEditor _editor) {
        editor = _editor;
    }

    /// <summary>
    /// Creates draw info on first request, with the next window ID from instanceCounter and a 200
    /// by 200 rect at 100,100. Each name then keeps a stable ID for as long as its entry exists.
    /// </summary>
    public LEElementDrawInfo getStateDrawInfo(LEGraphElement st) {
        LEElementDrawInfo dr = null;
        if(!editor.currentGraph.graphToEdit.elementDrawInfo.ContainsKey(st.name)) {
            dr = new LEElementDrawInfo();
            dr.windowID = editor.currentGraph.instanceCounter++;
            dr.positionAndSize.r = new Rect(100, 100, 200, 200);
            editor.currentGraph.graphToEdit.elementDrawInfo[st.name] = dr;
        }
        return editor.currentGraph.graphToEdit.elementDrawInfo[st.name];
    }

    public delegate void onSocketClicked(LESocket clickedSocket);


    public virtual bool drawInspector(LEGraphElement selectedElement) { return false; }

    // =============
    // draw states
    // =============
    public virtual void drawElement(LEGraphElement st) {
        LEElementDrawInfo dr = getStateDrawInfo(st);
        editor.currentGraph.drawnElements[dr.windowID] = st;
        Color textColor = GUI.color;

        // The normal color applies unless debug mode shows an active element in green or, outside
        // debug mode, the element is selected. Alpha is then forced to 1.
        GUI.color = getWindowColor(false);
        if(editor.debug && st.active)
            GUI.color = Color.green;
        if(st == editor.currentGraph.selectedElement && !editor.debug)
            GUI.color = getWindowColor(true);
        GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1.0f);

        // calc size -- !!!!
        float calc_size = getPanelSize(st);

        // spostamento grafico
        dr.positionAndSize.r = new Rect(dr.positionAndSize.r.x + editor.offset.x, dr.positionAndSize.r.y + editor.offset.y, dr.positionAndSize.r.width, calc_size);

        temporaryStateWinRect = dr.positionAndSize.r;

        Event e = Event.current;
        // The right mouse button over the window opens the element in the inspector.
        if(e.button == 1 && dr.positionAndSize.r.Contains(e.mousePosition)) {
            editor.inspectObject(st);
        }

        Rect originR = new Rect(dr.positionAndSize.r);

        dr.positionAndSize.r = GUI.Window(dr.windowID, dr.positionAndSize.r, drawWindowInternals, st.label, GUI.skin.GetStyle(getWindowSkinName()));
        // Snaps the window to a 5-unit grid. For example, x = 103 gives 103/5 = 20.6, which rounds
        // to 21, so x becomes 105.
        dr.positionAndSize.r = new Rect( Mathf.Round(dr.positionAndSize.r.x/gridSize) * gridSize, Mathf.Round(dr.positionAndSize.r.y/gridSize) * gridSize, dr.positionAndSize.r.width, dr.positionAndSize.r.height);

        if(tooltip != string.Empty) {
            GUI.depth = -2;
            // The box is 9 pixels wide per tooltip character and sits at the mouse, with screen y
            // flipped into GUI coordinates.
            GUI.Box(new Rect(Input.mousePosition.x,Screen.height -Input.mousePosition.y -20.0f, tooltip.Length*9, 20), tooltip);
        }

        // Cleared on every Layout event, so the tooltip shows only while something keeps setting
        // it.
        if(Event.current.type == EventType.Layout)
            tooltip = string.Empty;

        // Any change marks the graph modified, including a change from the offset or from the
        // height given by getPanelSize.
        if(originR != dr.positionAndSize.r) {
            editor.currentGraph.modified = true;
        }

        LEGUIHelper.saveRect(st, dr.positionAndSize.r);

        GUI.color = textColor;

        postDrawElement(st);
    }

    public virtual void postDrawElement(LEGraphElement st) { 

    }

    public virtual Color getWindowColor(bool selected) {
        if(selected) {
            return new Color32(200, 200, 255, 255);
        }
        return new Color32(255, 255, 255, 255);
    }

    public virtual string getWindowSkinName() { return "window"; }

    public virtual int getPanelSize(LEGraphElement _sta) {
        return 10;
    }

    // --

    public virtual void drawWindowInternals(int windowID) { }
}
