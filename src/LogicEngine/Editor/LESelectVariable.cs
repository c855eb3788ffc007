/*
 * Floating window for choosing a variable type and adding a variable under a name given earlier.
 * open() stores that name and shows the window. Each pass lists LEVariablesManager's groups and
 * entries, describes the current choice and lets the user add it through the options window's
 * addElement.
 */
using UnityEngine;

public class LESelectVariable
{
    public const int SELECTVARIABLE_ID = -101;

    public delegate void OnSelection(LEVariable newVar);
    public LogicEngineEditor editor;
    public bool opened = false;
    public Vector2 scrollPos = new Vector2();
    public Rect windowRect = new Rect( 0, 0, 300, 600 );
    protected string currentVariable = string.Empty;
    protected string newElementName = string.Empty;

    public LESelectVariable ( LogicEngineEditor _editor ) {
		editor = _editor;
    }

    /// <summary>
    /// The name is kept for instantiateVariable when the user confirms.
    /// </summary>
    public void open( string _newElementName )
    {
        opened = true;
        newElementName = _newElementName;
    }

    public void draw( )
    {
        if (opened)
            windowRect = GUI.Window( SELECTVARIABLE_ID, windowRect, drawSelectorWindow, "Select block", GUI.skin.GetStyle("InspectorWindow") );
    }

    public void drawSelectorWindow( int windowID )
    {
        GUILayout.Space(32);
        
        scrollPos = GUILayout.BeginScrollView( scrollPos );

        foreach(string group in LEVariablesManager.getVariableGroups() )
        {
            DrawGroup(group);
        }

        GUILayout.EndScrollView();

        GUILayout.Space(8);


        DrawCurrent();

        GUILayout.Space(8);

        GUI.DragWindow();
    }

    public void DrawGroup( string name )
    {
        GUILayout.BeginHorizontal( GUI.skin.GetStyle("InspectorTitlebar") );

        GUILayout.Label( name, GUI.skin.GetStyle("InspectorTitlebarLabel"));

        GUILayout.EndHorizontal();

        foreach( string blockName in LEVariablesManager.getVariablesForGroup(name))
        {
            if (GUILayout.Button( blockName ) )
            {
                currentVariable = blockName;
            }
        }
    }

    public void DrawCurrent()
    {
        LEVariable currentVariableInstance = null;

        GUILayout.BeginVertical( GUI.skin.GetStyle("BlockSelectorBox"), GUILayout.Height(100) );

        GUILayout.Space(8);

        if (currentVariable != null && currentVariable != string.Empty)
        {
            // A new instance with the stored name is created on each pass while a variable is
            // chosen; the instance from the pass where "Add" is clicked goes into the graph.
            currentVariableInstance = LEVariablesManager.instantiateVariable( currentVariable, newElementName );

            GUILayout.Label( currentVariable );

            GUILayout.Label( currentVariableInstance.getDescription() );
        }

        GUILayout.EndVertical();

        if (currentVariable != null && currentVariable != string.Empty)
        {
            if (GUILayout.Button("Add " + currentVariable) )
            {
                // addElement adds the variable to the current graph, selects it and marks the
                // graph modified.
                editor.optionsWindow.addElement(currentVariableInstance);

                opened = false;
            }
        }
    }
}
