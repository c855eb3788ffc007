/*
 * Holds the roof sprites of a scene and fades them in or out when the editor camera toggles the
 * splines layer. Roofs shown sit at z -4; hidden roofs in the editor are moved to z 400 after the
 * fade. In editor mode, a GUI window lists the roof prefabs loaded from Resources. Picking one
 * creates a marker that follows the mouse on a 0.1 grid, and a click places a copy. With no
 * marker, clicking selects an existing roof for depth change or deletion. Roofs are saved and
 * restored by name and local position.
 */
using UnityEngine;
using System.Collections.Generic;

public class RoofBehaviour : MonoBehaviour
{

    /// <summary>
    /// Shared by all instances and loaded only once, the first time any instance starts.
    /// </summary>
    static GameObject[] roofResources = null;

    List<SpriteRenderer> roofs = new List<SpriteRenderer>();

    Rect windowRect = new Rect(100, 100, 250, 450);

    Vector2 scrollPos = Vector2.zero;

    GameObject selectedRoof;
    /// <summary>
    /// Layer index from 0 to 4; local z is -depth * 0.1, so depth 3 puts a roof at z -0.3.
    /// </summary>
    int depth;
    int selectedResource = -1;
    GameObject marker;

    bool isEditor = false;

    /// <summary>
    /// True while roofs are shown or fading in; show and hide only act when this changes.
    /// </summary>
    bool status = true;
    float changeStart;
    float transitionTime = 0.2f;
    /// <summary>
    /// Alpha of the first roof when a fade began, so a fade interrupted midway continues from its
    /// current value.
    /// </summary>
    float startAlpha;

    void Start()
    {
        if (roofResources == null)
        {
            roofResources = Resources.LoadAll<GameObject>("Roofs");
        }
    }

    void Update()
    {
        // In the editor, the splines-layer bit of the main camera's culling mask decides
        // visibility: hide when the bit is cleared, show when it is set.
        if (EditorGui.Self != null && Camera.main != null)
        {
            if ((Camera.main.cullingMask & (1 << GameOptions.splinesLayer)) == 0)
            {
                if(status)
                    hide();
            }

            if ((Camera.main.cullingMask & (1 << GameOptions.splinesLayer)) != 0)
            {
                if(!status)
                    show();
            }
        }

        // Fade progress in units of transitionTime; 0.1 s after a change, t = 0.1 / 0.2 = 0.5, so
        // alpha is halfway between startAlpha and the target.
        float t = (Time.time - changeStart) / transitionTime;

        // Shown roofs snap back to z -4 at once. Hidden roofs in the editor move to z 400 only
        // after t exceeds 1.5 (0.3 s), once the fade has finished.
        Vector3 pos = transform.position;
        if (status && pos.z != -4f)
        {
            if (status)
            {
                pos.z = -4f;
            }
            transform.position = pos;
        }
        else if (EditorGui.Self != null && !status && t > 1.5f && pos.z != 400f)
        {
            pos.z = 400f;
            transform.position = pos;
        }

        // Colors are rewritten until t passes 1.5; Clamp01 holds the alpha at its target between t
        // 1 and 1.5.
        if (t <= 1.5f)
        {
            foreach (SpriteRenderer sp in roofs)
            {
                if (!status)
                {
                    sp.color = Color.Lerp(new Color(1f, 1f, 1f, startAlpha), new Color(1f, 1f, 1f, 0f), Mathf.Clamp01(t));
                }
                else
                {
                    sp.color = Color.Lerp(new Color(1f, 1f, 1f, startAlpha), new Color(1f, 1f, 1f, 1f), Mathf.Clamp01(t));
                }
            }
        }



        if (isEditor)
        {
            if (marker != null)
            {
                marker.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                pos = marker.transform.localPosition;
                // Snaps the marker to 0.1 units in its parent's space, then forces z from the
                // selected depth so the preview matches where the roof will be placed.
                pos = pos.SnapToGrid(0.1f);
                pos.z = -depth * 0.1f;
                marker.transform.localPosition = pos;

                Vector3 currRectPos = new Vector3(Input.mousePosition.x * 2f, Screen.height ,Input.mousePosition.z * 2f);
                // A click places a roof only when the computed point falls outside windowRect and
                // the editor reports a valid mouse position.
                if (Input.GetMouseButtonDown(0) && !windowRect.Contains(currRectPos - Input.mousePosition))
                {
                    if(EditorGui.Self.validMousePosition())
                        addRoof(roofResources[selectedResource].name, marker.transform.localPosition);
                }

                // Escape cancels placement: the marker is destroyed and no prefab stays selected.
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    Destroy(marker);
                    marker = null;
                    selectedResource = -1;
                }
            }
            else
            {
                if (Input.GetMouseButtonDown(0))
                {
                    // Only colliders on the roof layer are hit, and only roofs owned by this
                    // component can be selected.
                    Collider2D collider2d = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition), 1 << GameOptions.roofLayer);
                    if (collider2d != null)
                    {
                        if (roofs.Contains(collider2d.GetComponent<SpriteRenderer>()))
                        {
                            if (selectedRoof != null)
                            {
                                selectedRoof.GetComponent<SpriteRenderer>().color = Color.white;
                            }

                            selectedRoof = collider2d.gameObject;
                            selectedRoof.GetComponent<SpriteRenderer>().color = Color.green;
                            // Recovers the depth index from local z; z -0.2 gives -(int)(-2) = 2,
                            // so the depth buttons highlight the selected roof's layer.
                            depth = -(int)(selectedRoof.transform.localPosition.z / 0.1f);
                        }
                    }
                }

                if (selectedRoof != null)
                {
                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        selectedRoof.GetComponent<SpriteRenderer>().color = Color.white;
                        selectedRoof = null;
                    }
                    if (Input.GetKeyDown(KeyCode.Delete))
                    {
                        // The renderer is removed from the list before destruction so later fades,
                        // saves and selections no longer see it.
                        roofs.Remove(selectedRoof.GetComponent<SpriteRenderer>());
                        Destroy(selectedRoof);
                        selectedRoof = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Converts the sprite's pixel rectangle to 0-1 texture coordinates; x 128 and width 64 on a
    /// 512-wide texture give 0.25 and 0.125.
    /// </summary>
    Rect getUVs(Sprite sprite)
    {
        Rect uvs = sprite.textureRect;
        uvs.x /= sprite.texture.width;
        uvs.width /= sprite.texture.width;
        uvs.y /= sprite.texture.height;
        uvs.height /= sprite.texture.height;
        return uvs;
    }

    void addRoof(string name, Vector3 position)
    {
        GameObject newRoof = (GameObject)Instantiate(Resources.Load("Roofs/" + name));
        newRoof.transform.parent = transform;
        newRoof.transform.localPosition = position;
        // The instance keeps the resource name, which OnSaveScene writes and OnLoadScene passes
        // back to Resources.Load under "Roofs/".
        newRoof.name = name;
        roofs.Add(newRoof.GetComponent<SpriteRenderer>());
    }

    public void OnEditorGUI()
    {
        windowRect = GUI.Window(674, windowRect, window, "Roof");
    }

    void window(int id)
    {
        // Only the top 20 pixels act as the drag handle, so the buttons below stay clickable.
        GUI.DragWindow(new Rect(0, 0, 10000, 20));

        scrollPos = GUILayout.BeginScrollView(scrollPos);
        GUILayout.BeginVertical();
        int i = 0;
        foreach (GameObject go in roofResources)
        {
            if (i == selectedResource)
            {
                GUI.backgroundColor = Color.green;
            }

            // Each blank button gets the prefab's sprite drawn over its rectangle. Clicking it
            // replaces any existing marker with a fresh instance of that prefab.
            if (GUILayout.Button("", GUILayout.Width(100), GUILayout.Height(100)))
            {
                selectedResource = i;
                if (marker != null)
                {
                    Destroy(marker);
                }

                marker = (GameObject)Instantiate(go);
                marker.transform.parent = transform;
            }

            GUI.DrawTextureWithTexCoords(GUILayoutUtility.GetLastRect(), go.GetComponent<SpriteRenderer>().sprite.texture, getUVs(go.GetComponent<SpriteRenderer>().sprite));


            GUI.backgroundColor = Color.white;
            i++;
        }
        GUILayout.EndVertical();
        GUILayout.EndScrollView();

        GUILayout.BeginHorizontal();
        // Five depth buttons. Choosing one also moves the selected roof to that layer at once.
        for (int i2 = 0; i2 < 5; i2++)
        {
            if (i2 == depth)
            {
                GUI.backgroundColor = Color.green;
            }

            if (GUILayout.Button(i2.ToString()))
            {
                depth = i2;
                if (selectedRoof != null)
                {
                    Vector3 pos = selectedRoof.transform.localPosition;
                    pos.z = -depth * 0.1f;
                    selectedRoof.transform.localPosition = pos;
                }
            }

            GUI.backgroundColor = Color.white;
        }
        GUILayout.EndHorizontal();
    }

    void OnEditorGUIStart()
    {
        isEditor = true;
    }
    /// <summary>
    /// Leaving the editor clears the selection highlight and destroys the placement marker.
    /// </summary>
    void OnEditorGUIStop()
    {
        isEditor = false;

        if (selectedRoof != null)
        {
            selectedRoof.GetComponent<SpriteRenderer>().color = Color.white;
        }
        selectedRoof = null;

        if (marker != null)
        {
            Destroy(marker);
        }
    }

    /// <summary>
    /// Stores a count plus indexed name and position keys; OnLoadScene reads the same keys and
    /// replays addRoof in the same order.
    /// </summary>
    public void OnSaveScene(SavedataProperties properties)
    {
        properties.setInt("RoofBehaviour.roofCount", roofs.Count);
        for (int i = 0; i < roofs.Count; i++)
        {
            properties.setString("RoofBehaviour.roofName" + i.ToString(), roofs[i].name);
            properties.setVector3("RoofBehaviour.roofPosition" + i.ToString(), roofs[i].transform.localPosition);
        }
    }

    public void OnLoadScene(SavedataProperties properties)
    {
        // A missing count reads as 0, so a scene saved without roofs loads none.
        int count = properties.getInt("RoofBehaviour.roofCount", 0);
        for (int i = 0; i < count; i++)
        {
            addRoof(
                properties.getString("RoofBehaviour.roofName" + i.ToString()),
                properties.getVector3("RoofBehaviour.roofPosition" + i.ToString())
                );
        }
    }

    /// <summary>
    /// Starting a show fade from no roofs uses startAlpha 0, while a hide fade with no roofs uses
    /// 1; either way the fade moves away from the opposite state.
    /// </summary>
    public void show()
    {
        if (status)
        {
            return;
        }
     
        status = true;
        changeStart = Time.time;
        if (roofs.Count > 0)
        {
            startAlpha = roofs[0].color.a;
        }
        else
        {
            startAlpha = 0f;
        }
    }

    public void hide()
    {
        if (!status)
        {
            return;
        }
     
        status = false;
        changeStart = Time.time;
        if (roofs.Count > 0)
        {
            startAlpha = roofs[0].color.a;
        }
        else
        {
            startAlpha = 1f;
        }

    }
}
