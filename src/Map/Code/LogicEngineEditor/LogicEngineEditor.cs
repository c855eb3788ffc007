/*
 * Runs an immediate-mode editor for logic graphs, keeping a stack of graphs being edited with the
 * last entry as the current one. drawEditor runs each GUI pass. It draws the stack bar, the
 * options window, each element through the inspector for its type, the queued connectors and a
 * line to the mouse. Clicks on sockets, properties, variables and variable probes drive a state
 * machine in actualEditorState. A first click records a selection and a waiting state, and a
 * matching second click makes the connection and returns to idle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LogicEngineEditor
{
    public bool debug;

    /// <summary>
    /// Zoom factor applied around the screen centre and also handed to LineGuiHelper.
    /// </summary>
    public float scale = 1f;

    public bool showOptionWindow = true;

    public bool disableSaveAs;

    /// <summary>
    /// Alt-drag mouse delta for the current GUI pass; drawEditor resets it to zero at the end.
    /// </summary>
    public Vector2 offset = Vector2.zero;

    /// <summary>
    /// editNew and revertEditStackTo keep currentGraph as the last entry of this list.
    /// </summary>
    public List<GraphData> graphStack = new List<GraphData>();

    public LEOptionsWindow optionsWindow;

    public LESelectBlock blockSelector;

    public LESelectVariable variableSelector;

    public GraphData currentGraph;

    /// <summary>
    /// Keyed by short type name; drawEditor falls back to base type names when an element's own
    /// type has no entry.
    /// </summary>
    public Dictionary<string, LEElementInspector> inspectors;

    public LogicEngine parentEngine;

    /// <summary>
    /// Records which kind of click completes the pending selection; idle means nothing is selected.
    /// </summary>
    protected LEEditorState actualEditorState;

    protected LESocket selectedSocket;

    protected LEBProperty selectedProperty;

    protected LEGraphElement selectedPropertyParentElement;

    protected LEVInternalLink selectedVariableProbe;

    protected LEVariable selectedVariable;

    public EvilFileBrowser fileBrowser;

    protected GUISkin editorSkin;

    /// <summary>
    /// Loads the skin named LogicEngineEditorSkin from Resources and pushes the given graph as the
    /// first stack entry, labelled with its filename.
    /// </summary>
    public LogicEngineEditor(LogicEngineGraph _graphToEdit, LogicEngine _parentEngine = null)
    {
        this.fileBrowser = new EvilFileBrowser();
        this.editorSkin = (Resources.Load("LogicEngineEditorSkin") as GUISkin);
        this.optionsWindow = new LEOptionsWindow(this, new LEOptionsWindow.LEOptionsWindowsActionDelegate(this.openFile), new LEOptionsWindow.LEOptionsWindowsActionDelegate(this.saveFile));
        this.blockSelector = new LESelectBlock(this);
        this.variableSelector = new LESelectVariable(this);
        this.editNew(_graphToEdit.filename, _graphToEdit, _parentEngine);
        this.inspectors = new Dictionary<string, LEElementInspector>();
        this.inspectors["LEState"] = new LEStateInspector(this);
        this.inspectors["LESubGraph"] = new LESubGraphInspector(this);
        this.inspectors["LEProbe"] = new LEProbeInspector(this);
        this.inspectors["LELinkGraph"] = new LELinkGraphInspector(this);
        this.inspectors["LEVariable"] = new LEVariableInspector(this);
    }

    public void editNew(string stackName, LogicEngineGraph _graphToEdit, LogicEngine _parentEngine = null)
    {
        this.parentEngine = _parentEngine;
        this.currentGraph = new GraphData(_graphToEdit, stackName, null);
        this.graphStack.Add(this.currentGraph);
        // Starting one past the highest draw-state ID in the graph keeps newly assigned IDs from
        // repeating existing ones.
        this.currentGraph.instanceCounter = this.currentGraph.graphToEdit.getMaxDrawStateID() + 1;
    }

    /// <summary>
    /// Keeps entries 0 to pos and drops the rest. For example, with four entries and pos 1,
    /// removeCount is 2, entries 2 and 3 go, and entry 1 becomes current. The log shows pos + 1
    /// under the pos label.
    /// </summary>
    public void revertEditStackTo(int pos)
    {
        int count = this.graphStack.Count;
        int removeCount = count - pos - 1;
        UnityEngine.Debug.Log(string.Concat(new object[]
        {
            "Count: ",
            count,
            " pos: ",
            pos + 1,
            " len: ",
            removeCount
        }));
        this.graphStack.RemoveRange(pos + 1, removeCount);
        this.currentGraph = this.graphStack[this.graphStack.Count - 1];
    }

    public void drawEditor(int offsetX = 0, int offsetY = 0)
    {
        Event current = UnityEngine.Event.current;
        // Alt+D while an element whose exact type is LEState is selected asks for a name and adds
        // a copy of that state under it.
        if (current.type == EventType.KeyDown && current.alt && current.keyCode == KeyCode.D && this.currentGraph.selectedElement != null && this.currentGraph.selectedElement.GetType() == typeof(LEState))
        {
            LEGUIHelper.openNameSelector("New state", delegate (string name, object param)
            {
                LEState currentState = (LEState)this.currentGraph.selectedElement;
                LEState lestate = new LEState(name);
                foreach (LEBlock bl in currentState.blocks)
                {
                    // Each block is recreated from its class name and gets fresh copies of the
                    // properties. unlinkVariable on each copy keeps the duplicate from sharing
                    // variable links with the original.
                    LEBlock leblock = LEBlocksManager.instantiateBlock(bl.GetType().Name);
                    leblock.properties = new Dictionary<string, LEBProperty>();
                    foreach (LEBProperty lebproperty in bl.properties.Values)
                    {
                        LEBProperty lebproperty2 = new LEBProperty(lebproperty.name);
                        lebproperty2.readFrom(lebproperty);
                        lebproperty2.unlinkVariable();
                        leblock.properties.Add(lebproperty.name, lebproperty2);
                    }
                    lestate.addBlock(leblock);
                }

                this.optionsWindow.addElement(lestate);
            }, null, null);
        }
        GUI.skin = this.editorSkin;
        this.handleInput();
        this.drawStack(offsetX, offsetY);
        if (this.showOptionWindow)
            this.optionsWindow.draw();
        // The stack bar and options window are drawn before this call changes the GUI matrix, so
        // they stay unscaled. The elements and lines drawn after it are scaled around the screen
        // centre.
        this.handleScaleAndPan();

        if (this.currentGraph.graphToEdit.graphElements != null)
        {
            foreach (KeyValuePair<string, LEGraphElement> keyValuePair in this.currentGraph.graphToEdit.graphElements)
            {
                Type type = keyValuePair.Value.GetType();
                string text = type.Name;
                // Walks up the base types until a registered name is found; for example, an
                // LEState subclass without its own entry uses the LEState inspector. Walking past
                // object ends the loop without a match, which logs an error.
                while (!this.inspectors.ContainsKey(text))
                {
                    type = type.BaseType;
                    if (type == null)
                    {
                        break;
                    }
                    text = type.Name;
                }
                if (this.inspectors.ContainsKey(text))
                {
                    this.inspectors[text].drawElement(keyValuePair.Value);
                }
                else
                {
                    UnityEngine.Debug.LogError("inspector not found for type: " + keyValuePair.Value.GetType().Name);
                }
            }
        }
        this.drawConnectors();
        this.drawFreeLine(Color.red);
        LEGUIHelper.updateGUI();
        this.optionsWindow.focus();
        this.fileBrowser.OnGUI();
        this.blockSelector.draw();
        this.variableSelector.draw();
        // Clearing offset makes a pan delta apply to a single GUI pass only.
        this.offset = Vector2.zero;
    }

    public void drawStack(int offsetX = 0, int offsetY = 0)
    {
        int index = 0;
        // A 32-pixel strip across the screen width; the horizontal group is sized at 64 pixels per
        // stack entry.
        GUILayout.BeginArea(new Rect((float)offsetX, (float)offsetY, (float)Screen.width, 32f));
        GUILayout.BeginHorizontal(new GUILayoutOption[]
        {
            GUILayout.Height(32f),
            GUILayout.Width((float)(64 * this.graphStack.Count))
        });
        int clickedIndex = -1;
        foreach (GraphData graphData in this.graphStack)
        {
            // The last entry is the graph being edited and shows as a plain label; earlier entries
            // are buttons.
            if (index == this.graphStack.Count - 1)
            {
                GUILayout.Label(graphData.stackName, new GUILayoutOption[0]);
            }
            else if (GUILayout.Button(graphData.stackName, new GUILayoutOption[0]))
            {
                clickedIndex = index;
            }
            index++;
        }
        // Reverting after the loop avoids changing graphStack while it is being enumerated, which
        // would throw.
        if (clickedIndex != -1)
        {
            this.revertEditStackTo(clickedIndex);
        }
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }

    public void handleScaleAndPan()
    {
        GUIUtility.ScaleAroundPivot(new Vector2(this.scale, this.scale), new Vector2((float)(Screen.width / 2), (float)(Screen.height / 2)));
        LineGuiHelper.scale = this.scale;
    }

    public void handleInput()
    {
        // Alt plus left button on any mouse event other than MouseDown, such as a drag, stores
        // that event's delta as the pan offset.
        if (UnityEngine.Event.current.alt && UnityEngine.Event.current.button == 0 && UnityEngine.Event.current.isMouse && UnityEngine.Event.current.type != EventType.MouseDown)
        {
            this.offset = UnityEngine.Event.current.delta;
        }
    }

    public void inspectObject(LEGraphElement st)
    {
        this.currentGraph.selectedElement = st;
    }

    public void openFile(bool param)
    {
        this.fileBrowser.Select(Application.streamingAssetsPath + "/" + GameOptions.Self.aiPath, EvilFileBrowserMode.openFile, delegate (string path)
        {
            // Strips the AI folder prefix so the stored filename is relative, and the last path
            // segment becomes the stack label. For example, a file at units/guard.logic under that
            // folder gives filename units/guard.logic and label guard.logic.
            path = path.Replace(Application.streamingAssetsPath + "/" + GameOptions.Self.aiPath + "/", string.Empty);
            string[] array = path.Split(new char[]
            {
                '/'
            });
            this.currentGraph.stackName = array[array.Length - 1];
            this.currentGraph.graphToEdit.filename = path;
            // The loaded graph replaces the one in the current stack entry, so the counter is
            // recomputed from it and the entry is marked unmodified.
            this.currentGraph.graphToEdit = LogicEngineGraph.loadFromFile(path, this.parentEngine);
            this.currentGraph.instanceCounter = this.currentGraph.graphToEdit.getMaxDrawStateID() + 1;
            this.currentGraph.modified = false;
            UnityEngine.Debug.Log(path);
        }, ".logic");
    }

    public void saveFile(bool param)
    {
        bool dialog = false;
        // With param true and a non-empty filename the graph is saved in place; otherwise the file
        // browser asks for a new file, and its path becomes the filename and label.
        if (param && !dialog && this.currentGraph.graphToEdit.filename != null && this.currentGraph.graphToEdit.filename != string.Empty)
        {
            LogicEngineGraph.saveToFile(this.currentGraph.graphToEdit.filename, this.currentGraph.graphToEdit);
            this.currentGraph.modified = false;
        }
        else
        {
            this.fileBrowser.Select(Application.streamingAssetsPath + "/" + GameOptions.Self.aiPath, EvilFileBrowserMode.newFile, delegate (string path)
            {
                path = path.Replace(Application.streamingAssetsPath + "/" + GameOptions.Self.aiPath + "/", string.Empty);
                string[] array = path.Split(new char[]
                {
                    '/'
                });
                LogicEngineGraph.saveToFile(path, this.currentGraph.graphToEdit);
                this.currentGraph.stackName = array[array.Length - 1];
                this.currentGraph.graphToEdit.filename = path;
                this.currentGraph.modified = false;
                // When the engine being edited is a GameUnitConnector, its aiFileName is updated
                // to the new path.
                if (this.parentEngine is GameUnitConnector)
                {
                    ((GameUnitConnector)this.parentEngine).aiFileName = path;
                }
            }, ".logic");
        }
    }

    /// <summary>
    /// From idle, remembers the socket and waits for an output. While waiting for an input or for
    /// either kind, it connects the remembered socket to this one and returns to idle. Clicking the
    /// remembered socket again keeps waiting, and in waitingForOutputSlot the click is ignored.
    /// </summary>
    public void inputClicked(LESocket clickedSocket)
    {
        LEEditorState leeditorState = this.actualEditorState;
        if (leeditorState != LEEditorState.idle)
        {
            if (leeditorState == LEEditorState.waitingForInputSlot || leeditorState == LEEditorState.waitingForInOutSlot)
            {
                if (clickedSocket == this.selectedSocket)
                {
                    return;
                }
                LEConnector leconnector = new LEConnector();
                leconnector.connect(clickedSocket, this.selectedSocket);
                this.selectedSocket = null;
                this.actualEditorState = LEEditorState.idle;
                this.currentGraph.modified = true;
            }
        }
        else
        {
            this.selectedSocket = clickedSocket;
            this.actualEditorState = LEEditorState.waitingForOutputSlot;
        }
    }

    /// <summary>
    /// Mirrors inputClicked: from idle it waits for an input, and it completes only while waiting
    /// for an output or for either kind.
    /// </summary>
    public void outputClicked(LESocket clickedSocket)
    {
        LEEditorState leeditorState = this.actualEditorState;
        if (leeditorState != LEEditorState.idle)
        {
            if (leeditorState == LEEditorState.waitingForOutputSlot || leeditorState == LEEditorState.waitingForInOutSlot)
            {
                if (clickedSocket == this.selectedSocket)
                {
                    return;
                }
                LEConnector leconnector = new LEConnector();
                leconnector.connect(clickedSocket, this.selectedSocket);
                this.selectedSocket = null;
                this.actualEditorState = LEEditorState.idle;
                this.currentGraph.modified = true;
            }
        }
        else
        {
            this.selectedSocket = clickedSocket;
            this.actualEditorState = LEEditorState.waitingForInputSlot;
        }
    }

    /// <summary>
    /// A first click on a property waits for a variable. A click that completes a variable-first
    /// selection links selectedVariable to this property. Other waiting states ignore the click.
    /// </summary>
    public void propertyClicked(LEGraphElement element, LEBProperty clickedProperty)
    {
        LEEditorState leeditorState = this.actualEditorState;
        if (leeditorState != LEEditorState.idle)
        {
            if (leeditorState == LEEditorState.waitingForPropertySlot)
            {
                clickedProperty.linkVariable(this.selectedVariable);
                this.selectedProperty = null;
                this.actualEditorState = LEEditorState.idle;
                this.currentGraph.modified = true;
            }
        }
        else
        {
            this.selectedProperty = clickedProperty;
            this.selectedVariableProbe = null;
            this.selectedPropertyParentElement = element;
            this.actualEditorState = LEEditorState.waitingForVariableSlot;
        }
    }

    /// <summary>
    /// Completes a selection that waits for a variable, checking selectedProperty first and then
    /// selectedVariableProbe. From idle it starts the opposite pairing and waits for a property or
    /// a variable probe.
    /// </summary>
    public void variableClicked(LEGraphElement element, LEVariable clickedVariable)
    {
        LEEditorState leeditorState = this.actualEditorState;
        if (leeditorState != LEEditorState.idle)
        {
            if (leeditorState == LEEditorState.waitingForVariableSlot)
            {
                if (this.selectedProperty != null)
                {
                    this.selectedProperty.linkVariable(clickedVariable);
                    this.selectedProperty = null;
                    this.actualEditorState = LEEditorState.idle;
                    this.currentGraph.modified = true;
                }
                else if (this.selectedVariableProbe != null)
                {
                    this.selectedVariableProbe.linkedVariable = clickedVariable;
                    this.selectedVariableProbe = null;
                    this.actualEditorState = LEEditorState.idle;
                    this.currentGraph.modified = true;
                }
            }
        }
        else
        {
            this.selectedVariable = clickedVariable;
            this.selectedPropertyParentElement = element;
            this.actualEditorState = LEEditorState.waitingForPropertySlot;
        }
    }

    /// <summary>
    /// Shares the waiting state used by a property click, but nulls selectedProperty so
    /// variableClicked takes the probe branch. While a variable is selected, the clicked probe's
    /// linkedVariable is set to it.
    /// </summary>
    public void variableProbeClicked(LEGraphElement element, LEVInternalLink clickedProbe)
    {
        LEEditorState leeditorState = this.actualEditorState;
        if (leeditorState != LEEditorState.idle)
        {
            if (leeditorState == LEEditorState.waitingForPropertySlot)
            {
                clickedProbe.linkedVariable = this.selectedVariable;
                this.selectedVariableProbe = null;
                this.actualEditorState = LEEditorState.idle;
                this.currentGraph.modified = true;
            }
        }
        else
        {
            this.selectedVariableProbe = clickedProbe;
            this.selectedProperty = null;
            this.selectedPropertyParentElement = element;
            this.actualEditorState = LEEditorState.waitingForVariableSlot;
        }
    }

    /// <summary>
    /// In sockets go to inputClicked and Out sockets to outputClicked. From idle, an InOut socket
    /// starts a selection that accepts either kind; otherwise it completes whichever side is
    /// pending. For example, with an output selected (waitingForInputSlot), clicking an InOut
    /// socket connects through inputClicked.
    /// </summary>
    public void socketClicked(LESocket clickedSocket)
    {
        LESocketMode mode = clickedSocket.mode;
        if (mode != LESocketMode.In)
        {
            if (mode != LESocketMode.Out)
            {
                if (mode == LESocketMode.InOut)
                {
                    LEEditorState leeditorState = this.actualEditorState;
                    if (leeditorState == LEEditorState.idle)
                    {
                        this.selectedSocket = clickedSocket;
                        this.actualEditorState = LEEditorState.waitingForInOutSlot;
                    }
                    else if (leeditorState == LEEditorState.waitingForInputSlot || leeditorState == LEEditorState.waitingForInOutSlot)
                    {
                        this.inputClicked(clickedSocket);
                    }
                    else if (leeditorState == LEEditorState.waitingForOutputSlot)
                    {
                        this.outputClicked(clickedSocket);
                    }
                }
            }
            else
            {
                this.outputClicked(clickedSocket);
                UnityEngine.Debug.Log("Output Clicked");
            }
        }
        else
        {
            this.inputClicked(clickedSocket);
            UnityEngine.Debug.Log("Input Clicked");
        }
    }

    /// <summary>
    /// Draws the line for a pending selection. It runs from the selected socket's midpoint to the
    /// mouse, or, for a selected property or variable probe, from its rect centre offset by the
    /// parent element's position.
    /// </summary>
    public void drawFreeLine(Color col)
    {
        Vector2 mousePosition = UnityEngine.Event.current.mousePosition;
        Vector2? vector = null;
        if (this.actualEditorState == LEEditorState.waitingForInputSlot || this.actualEditorState == LEEditorState.waitingForOutputSlot || this.actualEditorState == LEEditorState.waitingForInOutSlot)
        {
            vector = new Vector2?(this.getSockedMidpoint(this.selectedSocket));
        }
        // With a variable selected, the line starts at the mouse and ends at the variable. An
        // LEVExternalLink's rect is offset by its parent element's position; other variables'
        // rects are offset by LEVariableInspector.socketPos.
        if (this.actualEditorState == LEEditorState.waitingForPropertySlot)
        {
            vector = new Vector2?(mousePosition);
            if (this.selectedVariable.GetType() != typeof(LEVExternalLink))
            {
                mousePosition = LEGUIHelper.getRect(this.selectedVariable).Value.position + LEVariableInspector.socketPos;
            }
            else
            {
                mousePosition = LEGUIHelper.getRect(this.selectedVariable).Value.position + LEGUIHelper.getRect(this.selectedPropertyParentElement).Value.position;
            }
        }
        if (this.actualEditorState == LEEditorState.waitingForVariableSlot)
        {
            if (this.selectedProperty != null)
            {
                vector = new Vector2?(LEGUIHelper.getRect(this.selectedProperty).Value.center + LEGUIHelper.getRect(this.selectedPropertyParentElement).Value.position);
            }
            if (this.selectedVariableProbe != null)
            {
                vector = new Vector2?(LEGUIHelper.getRect(this.selectedVariableProbe).Value.center + LEGUIHelper.getRect(this.selectedPropertyParentElement).Value.position);
            }
        }
        // In idle, no start point is set and nothing is drawn.
        if (vector != null)
        {
            LogicEngineEditor.connectWithLine(vector.Value, mousePosition, col, false, 4);
        }
    }

    /// <summary>
    /// Draws every queued connector, then empties the list, so connectors must be queued again
    /// before each call.
    /// </summary>
    public void drawConnectors()
    {
        foreach (LEConnector leconnector in this.currentGraph.drawnConnectors)
        {
            Vector2 sockedMidpoint = this.getSockedMidpoint(leconnector.S1);
            Vector2 sockedMidpoint2 = this.getSockedMidpoint(leconnector.S2);
            // When S1 is the Out socket the ends are swapped, so the curve ends at the output
            // side.
            if (leconnector.S1.mode == LESocketMode.Out)
            {
                sockedMidpoint = this.getSockedMidpoint(leconnector.S2);
                sockedMidpoint2 = this.getSockedMidpoint(leconnector.S1);
            }
            // All connectors from one output share a colour. The Out end (S2 when S1 is not Out)
            // keys socketColors, and a random colour is kept only the first time that key is seen.
            Color color = UnityEngine.Random.ColorHSV(0f, 1f, 0.6f, 0.8f, 0.6f, 0.8f);
            LESocket key = (leconnector.S1.mode == LESocketMode.Out) ? leconnector.S1 : leconnector.S2;
            if (this.currentGraph.socketColors.ContainsKey(key))
            {
                color = this.currentGraph.socketColors[key];
            }
            else
            {
                this.currentGraph.socketColors[key] = color;
            }
            // The line is dotted when an In end belongs to a block.
            if ((leconnector.S1.mode == LESocketMode.In && leconnector.S1.parentBlock != null) || (leconnector.S2.mode == LESocketMode.In && leconnector.S2.parentBlock != null))
            {
                LogicEngineEditor.connectWithLine(sockedMidpoint, sockedMidpoint2, color, true, 4);
            }
            else
            {
                LogicEngineEditor.connectWithLine(sockedMidpoint, sockedMidpoint2, color, false, 4);
            }
        }
        this.currentGraph.drawnConnectors.Clear();
    }

    /// <summary>
    /// Builds a cubic Bezier from v1 to v2 with two inner points and hands it to
    /// LineGuiHelper.DrawBez, with a segment count based on the line's length.
    /// </summary>
    public static void connectWithLine(Vector2 v1, Vector2 v2, Color col, bool dotted, int thickness = 4)
    {
        // Mathf.Sign counts zero as positive, so the first branch runs when v1 lies at least 20
        // units right of v2. Example: v1 (300,0), v2 (100,50) gives a = (-195,50), flattened to
        // (-195,0) and capped at length 100, so both inner points sit at x 200, at heights 0 and
        // 50.
        float direction = Mathf.Sign(v1.x - v2.x - 20f);
        List<Vector2> list = new List<Vector2>();
        Vector3 a = v2 - v1;
        a.x += 5f;
        float lengthFactor = 1f;
        if (direction > 0f)
        {
            a.y = 0f;
            a = a.normalized * Mathf.Min(a.magnitude, 100f);
            Vector2 item = new Vector2(v1.x + a.x, v1.y);
            Vector2 item2 = new Vector2(v2.x - a.x, v2.y);
            list.Add(v1);
            list.Add(item);
            list.Add(item2);
            list.Add(v2);
        }
        else
        {
            // Otherwise the inner points overshoot sideways by 0.3 of the offset length and meet
            // at mid height. Example: v1 (0,0), v2 (200,50) gives a = (205,50), length about 211,
            // so the points are about (-68,25) and (268,25).
            lengthFactor = 1.5f;
            Vector2 item3 = new Vector2(v2.x - a.x - 0.3f * a.magnitude, v1.y + a.y * 0.5f);
            Vector2 item4 = new Vector2(v1.x + a.x + 0.3f * a.magnitude, v2.y - a.y * 0.5f);
            list.Add(v1);
            list.Add(item3);
            list.Add(item4);
            list.Add(v2);
        }
        // Segments are a quarter of the length times lengthFactor, then integer-divided by 3, with
        // a minimum of 8. For the previous example, about 206 / 4 * 1.5 rounds to 77, giving 25
        // segments; a 40-unit straight-branch line gives 3, which is raised to 8.
        int segments = Mathf.RoundToInt((v2 - v1).magnitude / 4f * lengthFactor);
        segments /= 3;
        if (segments <= 8)
        {
            segments = 8;
        }
        LineGuiHelper.DrawBez(list[0], list[3], list[1], list[2], segments, col, thickness, dotted);
    }

    /// <summary>
    /// The socket's rect is relative to its parent element's rect, so the midpoint is the element's
    /// origin plus the socket rect's centre. If either rect is unknown, it logs and returns (0,0).
    /// </summary>
    public Vector2 getSockedMidpoint(LESocket sk)
    {
        Rect? rect = LEGUIHelper.getRect(sk.parentElement);
        Rect? rect2 = LEGUIHelper.getRect(sk);
        if (rect == null || rect2 == null)
        {
            UnityEngine.Debug.LogError(sk.name + " socket failed to link");
            return Vector2.zero;
        }
        return new Vector2(rect.Value.x + rect2.Value.center.x, rect.Value.y + rect2.Value.center.y);
    }
}
