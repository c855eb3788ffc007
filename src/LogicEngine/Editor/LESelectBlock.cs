/*
 * Floating window for choosing a block and adding it to the selected state. open() makes the
 * window visible and resets the filter, and draw() shows it while opened is set. Each pass lists
 * the block groups and their names from LEBlocksManager, filtered by the text field. It also
 * describes the chosen block and offers an "Add" button that puts a fresh instance into the state.
 */
using UnityEngine;

public class LESelectBlock
{
    public const int SELECTBLOCK_ID = -101;

    public delegate void LESelectBlockActionDelegate();
    public LogicEngineEditor editor;
    public bool opened = false;
    public Vector2 scrollPos = new Vector2();
    public Rect selectBlockRect = new Rect(0, 0, 300, 600);
    protected string currentBlock = string.Empty;
    private bool init = false;
    private string filter = string.Empty;

    public LESelectBlock ( LogicEngineEditor _editor ) {
		editor = _editor;
    }

    public void open()
    {
        opened = true;
        // Clearing init makes the next drawSelectorWindow pass move keyboard focus to the filter
        // field.
        init = false;
        filter = string.Empty;
    }

    public void draw( )
    {
        if (opened)
            selectBlockRect = GUI.Window( SELECTBLOCK_ID, selectBlockRect, drawSelectorWindow, "Select block", GUI.skin.GetStyle("InspectorWindow") );
    }

    public void drawSelectorWindow( int windowID )
    {
        GUILayout.Space(32);

        // The name set here is what GUI.FocusControl("filter") looks up.
        GUI.SetNextControlName("filter");

        filter = GUILayout.TextField(filter);

        if (!init)
        { 
            GUI.FocusControl("filter");
            init = true;
        }
        
        scrollPos = GUILayout.BeginScrollView( scrollPos );

        foreach(string group in LEBlocksManager.getBlockGroups() )
        {
            DrawBlockGroup(group);
        }

        GUILayout.EndScrollView();

        GUILayout.Space(8);


        DrawCurrentBlock();

        GUILayout.Space(8);

        GUI.DragWindow();
    }

    public void DrawBlockGroup( string name )
    {
        GUILayout.BeginHorizontal( GUI.skin.GetStyle("InspectorTitlebar") );

        GUILayout.Label( name, GUI.skin.GetStyle("InspectorTitlebarLabel"));

        GUILayout.EndHorizontal();

        foreach( string blockName in LEBlocksManager.getBlocksForGroup(name))
        {
            // Matching ignores case and finds text anywhere in the name, so "mov" matches
            // "MoveTo"; an empty filter lists every block.
            if (filter == string.Empty || blockName.ToUpper().Contains(filter.ToUpper()))
                if (GUILayout.Button( blockName ) )
                {
                    currentBlock = blockName;
                }
        }
    }

    public void DrawCurrentBlock()
    {
        LEBlock currentBlockInstance = null;

        GUILayout.BeginVertical( GUI.skin.GetStyle("BlockSelectorBox"), GUILayout.Height(100) );

        GUILayout.Space(8);

        // While a block is chosen, a new instance is created on each GUI pass just to show its
        // description; the one from the pass where "Add" is clicked is the one added.
        if (currentBlock != null && currentBlock != string.Empty)
        {
            currentBlockInstance = LEBlocksManager.instantiateBlock( currentBlock );

            GUILayout.Label( currentBlock );

            GUILayout.Label( currentBlockInstance.getDescription() );
        }

        GUILayout.EndVertical();

        if (currentBlock != null && currentBlock != string.Empty)
        {
            if (GUILayout.Button("Add " + currentBlock) )
            {
                // The "as" cast gives the selected element as a state; the block is added to that
                // state.
                LEState state = editor.currentGraph.selectedElement as LEState;

                state.addBlock( currentBlockInstance );

                // Adding closes the window; open() has to be called again to pick another block.
                opened = false;
            }
        }
    }
}
