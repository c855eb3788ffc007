/*
 * Marks a placed object with the name of a tile map and registers it with TileMap3dManager on
 * Start. In the editor, OnMarker sets the marker window, and OnMarkerGUI draws that window (its
 * contents come from drawEditorGui) and reports window rects through info.windows. OnMarkerPlace
 * stamps the placed copy with the current map. The map name is saved and loaded under one property
 * key.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Xml.Serialization;

public class Tilemap3dObjectBehaviour : MonoBehaviour {

  
    [HideInInspector]
    public string map;

    Rect windowRect;
    bool isMarker;
    
    // Use this for initialization
    void Start()
    {
        Vector3 pos = transform.position;
        transform.position = pos;
        
        TileMap3dManager.Self.registerObject(this);
    }
  
    void OnMarkerGUI(EditorGui.MarkerGuiInfo info)
    {
        LEGUIHelper.updateGUI();
        GUI.Window(11023, windowRect, doWindow, string.Empty);
        // Slot 0 holds this window and slot 1 the name selector, so their indices stay fixed
        // between frames.
        if (info.windows.Count < 1)
            info.windows.Add(windowRect);
        else
            info.windows[0] = windowRect;

        if (LEGUIHelper.nameSelectorOpened)
        {
            if (info.windows.Count < 2)
                info.windows.Add(LEGUIHelper.nameSelectorRect);
            else
                info.windows[1] = LEGUIHelper.nameSelectorRect;
        }
    }
    void OnMarkerPlace(GameObject placed)
    {
        Tilemap3dObjectBehaviour component = placed.GetComponent<Tilemap3dObjectBehaviour>();
        component.map = TileMap3dManager.Self.currentMap;
    }
    void OnMarker()
    {
        isMarker = true;
        // The window is 440×480, its right edge 260 px from the screen's right edge and its top 40
        // px down.
        windowRect = new Rect(Screen.width - 440 - 260, 40, 440, 480);
    }
  
    public void OnSaveScene(SavedataProperties properties)
    {
       
        properties.setString("TileMap3dObject.map", map);

    }
    public void OnLoadScene(SavedataProperties properties)
    {
        try
        {

            // A missing key yields null. Any exception is swallowed and leaves map unchanged.
            map = properties.getString("TileMap3dObject.map", null);
        }
        catch
        {

        }
    }

    void doWindow(int id)
    {
        TileMap3dManager.Self.drawEditorGui();
    }
}
