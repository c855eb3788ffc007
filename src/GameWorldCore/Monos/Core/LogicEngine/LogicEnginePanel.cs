/*
 * Draws the logic graph editor's options window with Unity's immediate-mode GUI and turns its
 * buttons into edits on the editor's current graph. draw() opens the window, and drawOptionsWindow
 * lays out its contents on each GUI pass. The toolbar passes file actions to the two delegates
 * given to the constructor, and other buttons open name selectors whose callbacks build new graph
 * elements. Every created element goes through addElement, which adds it to the graph, selects it
 * for inspection and marks the graph modified. The lower part shows the graph's exposed properties
 * and an inspector for the selected element.
 */
using UnityEngine;

public class LEOptionsWindow
{
    public const int OPTIONSWIN_ID = -100;

    public delegate void LEOptionsWindowsActionDelegate(bool param);
    public LEOptionsWindowsActionDelegate onFileOpen;
    public LEOptionsWindowsActionDelegate onFileSave;
    public LogicEngineEditor editor;
    /// <summary>
    /// The default rect is 300 wide, sits 10 pixels in from the right screen edge and leaves 128
    /// pixels free at the bottom, using the screen size when the object is created.
    /// </summary>
    public Rect optionsWinRect = new Rect(Screen.width - 310, 0, 300, Screen.height-128);

    protected string newStateTitle = string.Empty;
    /// <summary>
    /// Type names offered for new input and output sockets; the picked string goes to
    /// System.Type.GetType.
    /// </summary>
    private string[] socketsValueType = new string[] { "void", "System.Boolean", "GameUnit" };

    public LEOptionsWindow ( LogicEngineEditor _editor, LEOptionsWindowsActionDelegate _onFileOpen, LEOptionsWindowsActionDelegate _onFileSave )
    {
        onFileOpen = _onFileOpen;
        onFileSave = _onFileSave;
        editor = _editor;
    }

    public void draw()
    {
        // The title is the graph's stack name, with " (modified) " appended while there are
        // unsaved changes.
        string winTitle = editor.currentGraph.stackName;
        if (editor.currentGraph.modified)
            winTitle += " (modified) ";

        optionsWinRect = GUI.Window(OPTIONSWIN_ID, optionsWinRect , drawOptionsWindow, winTitle, GUI.skin.GetStyle("InspectorWindow"));
    }

    public void focus()
    {
        GUI.BringWindowToFront(OPTIONSWIN_ID);
    }

    /// <summary>
    /// Window callback for GUI.Window, run on each GUI event; Begin and End layout calls must stay
    /// paired on every path, including the early return.
    /// </summary>
    public void drawOptionsWindow(int windowID)
    {
        GUILayout.BeginVertical();

        GUILayout.Space(32);

        GUILayout.BeginHorizontal(GUI.skin.GetStyle("InspectorTitlebar"));

        // Pressing "new" closes the open horizontal and vertical groups and returns, so nothing
        // below the toolbar is drawn on that pass.
        if (GUILayout.Button("new", GUI.skin.GetStyle("NewButton")))
        {
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
            return;
        }

        GUILayout.Space(2);

        // The delegates take a flag: Load and SaveAs pass false, Save passes true.
        if (GUILayout.Button("Load", GUI.skin.GetStyle("LoadButton")))
        {
            onFileOpen(false);
        }

        if (!editor.disableSaveAs)
        {
            GUILayout.Space(2);

            if (GUILayout.Button("SaveAs", GUI.skin.GetStyle("SaveAsButton")))
            {
                onFileSave(false);
            }
        }

        GUILayout.Space(2);

        if (GUILayout.Button("Save", GUI.skin.GetStyle("SaveButton")))
        {
            onFileSave(true);
        }

        GUILayout.Space(8);

        // Reset and TestGraph appear only when the edited graph has an engine; TestGraph starts
        // that engine at the "InitState" state.
        if (editor.currentGraph.graphToEdit.myEngine != null)
        {
            if (GUILayout.Button("Reset", GUI.skin.GetStyle("ResetButton")))
            {
                editor.currentGraph.graphToEdit.reset();
            }

            if (GUILayout.Button("TestGraph", GUI.skin.GetStyle("PlayButton")))
            {
                editor.currentGraph.graphToEdit.myEngine.startEngine("InitState");
            }
        }


        GUILayout.Space(8);

        editor.debug = GUILayout.Toggle(editor.debug, string.Empty, GUI.skin.GetStyle("DebugButton"));

        GUILayout.Space(8);

        // Zoom slider bounded to the range 0.1 to 2.0.
        editor.scale = GUILayout.HorizontalSlider(editor.scale, 0.1f, 2.0f );


        GUILayout.EndHorizontal();

        GUILayout.Space(8);

        GUILayout.BeginHorizontal();

        if (GUILayout.Button("state") )
        {
            LEGUIHelper.openNameSelector( "Add New State: select name", onNewState, null,null );
        }

        if (GUILayout.Button("var"))
        {
            LEGUIHelper.openNameSelector( "Add New Variable: select name", onNewVariable, null,null );
        }


        if (GUILayout.Button("sub.graph"))
        {
            editor.fileBrowser.Select(Application.streamingAssetsPath + "/" + GameOptions.Self.aiPath, EvilFileBrowserMode.newFile, onNewSubGraph, ".logic");
        }

        if (GUILayout.Button("Input"))
        {
            LEGUIHelper.openNameSelector( "Add New Input: select name", onNewInput, null,null );
        }

        if (GUILayout.Button("Output"))
        {
            LEGUIHelper.openNameSelector( "Add New Output: select name", onNewOutput, null,null );
        }

        if (GUILayout.Button("THIS"))
        {
            // Adds a link element with the id "[this]" directly, with no selector.
            onNewLink("[this]",null);
        }

        // The Link button is shown only in play mode, where a scene game unit can be picked; the
        // picker's callback is onNewLink.
        if (Application.isPlaying && GUILayout.Button("Link"))
        {
            GUISceneGameUnitSelector.open(string.Empty, string.Empty, onNewLink, null, true).skin = GUI.skin;
        }

        GUILayout.EndHorizontal();

        LEGUIHelper.drawPropertyList( editor.currentGraph.graphToEdit.exposedProperties, editor, null, true );

        if (editor.currentGraph.selectedElement != null)
        {
            System.Type inspectedType = editor.currentGraph.selectedElement.GetType();
            string typeName = inspectedType.Name;

            // Walks up the base types until the inspectors table has an entry. For an element
            // whose class derives from LEState, with no entry for its own name, the loop stops at
            // "LEState" and that inspector is used; if the chain ends at null, no inspector is
            // found.
            while (!editor.inspectors.ContainsKey(typeName) )
            { 
                inspectedType = inspectedType.BaseType;
                if (inspectedType == null )
                    break;

                typeName = inspectedType.Name;
            }
            
            if (editor.inspectors.ContainsKey(typeName))
            {
                // An inspector that returns false clears the selection, so it is not drawn on
                // later passes.
                if (! editor.inspectors[typeName].drawInspector(editor.currentGraph.selectedElement))
                    editor.currentGraph.selectedElement = null;
            }
            else
            {
                Debug.LogError("inspector not found for type: " + editor.currentGraph.selectedElement.GetType().Name);
            }
        }

        GUILayout.EndVertical();

        // Called last so that clicks not used by the controls above drag the window.
        GUI.DragWindow();
    }

    public void onNewState(string name, object param)
    {
        LEState newState = new LEState(name);
        addElement(newState);
    }

    public void onNewVariable(string name, object param)
    {
        editor.variableSelector.open(name);
    }

    /// <summary>
    /// Runs after the file browser returns a path; a name is then asked for, and the stored path
    /// has any "&lt;streamingAssetsPath&gt;/LogicEngine/" text removed, so
    /// ".../LogicEngine/ai/x.logic" becomes "ai/x.logic".
    /// </summary>
    public void onNewSubGraph(string path)
    {
        LEGUIHelper.openNameSelector( "Add New Subgraph: select name", (name,par) => {
            LESubGraph newSubGraph = new LESubGraph(path.Replace(Application.streamingAssetsPath + "/LogicEngine/", string.Empty), name);
            addElement(newSubGraph);
        }, null,null );
    }

    public void onNewLink(string id, object param)
    {
        LELinkGraph newLink = new LELinkGraph(id);
        addElement(newLink);
    }

    /// <summary>
    /// Two-stage choice: "socket" asks for a value type and makes an LEProbe, while "variable"
    /// makes an LEVProbe set up with the given name.
    /// </summary>
    public void onNewInput(string name, object param)
    {
        LEGUIHelper.openNameSelector("Add New Input", (option, par) => {
	        if (option == "socket")
	        {
	            LEGUIHelper.openNameSelector( "Add New Input: socket type", (valueType, par2) => {
		            LEProbe newSocket = new LEProbe(name, ProbeMode.InputProbe, System.Type.GetType(valueType));
					addElement(newSocket);
	            }, socketsValueType, null );
	        }

	        if (option == "variable")
	        {
	            LEVProbe newVProbe = new LEVProbe(ProbeMode.InputProbe);
	            newVProbe.setup(name);
	            addElement(newVProbe);
	        }
        }, new string[2]{ "socket", "variable" }, null );
    }

    /// <summary>
    /// Same flow as onNewInput, but the probes are built in OutputProbe mode.
    /// </summary>
    public void onNewOutput(string name, object param)
    {
        LEGUIHelper.openNameSelector("Add New Input", (option, par) => {
	        if (option == "socket")
	        {
	            LEGUIHelper.openNameSelector( "Add New Output: socket type", (valueType, par2) => {
		            LEProbe newSocket = new LEProbe(name, ProbeMode.OutputProbe, System.Type.GetType(valueType));
					addElement(newSocket);
	            }, socketsValueType, null );
	        }

	        if (option == "variable")
	        {
	            LEVProbe newVProbe = new LEVProbe(ProbeMode.OutputProbe);
	            newVProbe.setup(name);
	            addElement(newVProbe);
	        }
        }, new string[2]{ "socket", "variable" }, null );
    }

    /// <summary>
    /// The element is added to the graph and selected for inspection before init() is called on it.
    /// </summary>
    public void addElement(LEGraphElement element)
    {
        editor.currentGraph.graphToEdit.addGraphElement(element);
        editor.inspectObject(element);
        editor.currentGraph.modified = true;
        element.init();
    }
}
