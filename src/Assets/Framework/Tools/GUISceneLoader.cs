/*
 * Shows a modal browser for the scene and prefab files under StreamingAssets, letting the user
 * open, delete or create one, and reports the choice through the onOpen and onNew callbacks. open
 * creates the host GameObject and stores the callbacks. Start scans both folders into SceneInfo
 * arrays with optional preview images, while OnGUI and onWindow draw the list on each pass and
 * hand dialogs to LEGUIHelper's name selector. getSelection turns the chosen name into a relative
 * path and destroys the host, so any open or create ends the browser.
 */
using System;
using System.Collections.Generic;


using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;


public class GUISceneLoader : MonoBehaviour
{
    /// <summary>
    /// mode tells which tab the choice came from, filename is the relative path from getSelection,
    /// and unityScene is the chosen base scene or "prefab".
    /// </summary>
    public delegate void OnNewDelegate(EditorGui.Mode mode, string filename, string unityScene);
    public delegate void OnOpenDelegate(EditorGui.Mode mode, string filename);

    SceneInfo[] scenes;
    SceneInfo[] prefabs;

    int width = 250, height = 350;
    Vector2 slider = Vector2.zero;
    string selected = String.Empty;
    GUIStyle style;

    OnNewDelegate onNew;
    OnOpenDelegate onOpen;

    bool initModal = false;

    public string unityScene = String.Empty;

    private List<string> baseScenes = new List<string>();

    public EditorGui.Mode mode = EditorGui.Mode.Prefab;

    public static void open(OnNewDelegate onNew, OnOpenDelegate onOpen)
    {
        GameObject go = new GameObject("SceneLoader");
        GUISceneLoader gs = go.AddComponent<GUISceneLoader>();
        gs.onNew = onNew;
        gs.onOpen = onOpen;
    }

    /// <summary>
    /// Also called again after a delete to rescan both folders, rebuilding the arrays from scratch.
    /// </summary>
    void Start()
    {
        width = 500;
        // The window size is overridden here: 500 pixels wide and 220 pixels shorter than the
        // screen.
        height = Screen.height - 220;

        //init scenes

        string basepath = Application.streamingAssetsPath + "/Scenes/";
        if (!File.Exists(basepath))
        {
            Directory.CreateDirectory(basepath);
        }

        DirectoryInfo d = new DirectoryInfo(basepath);
        FileInfo[] Files = d.GetFiles("*.scene");
        // SceneInfo is a struct, so its fields are written directly through the array element;
        // each entry starts with a null preview.
        scenes = new SceneInfo[Files.Length];
        for (int i = 0; i < Files.Length; i++)
        {
            scenes[i].info = Files[i];

            // A preview is the file name plus .png, as Town.scene.png for Town.scene; LoadImage
            // resizes the 1x1 texture to the image, and without such a file the entry has no
            // preview.
            if (File.Exists(basepath + Files[i].Name + ".png"))
            {
                scenes[i].preview = new Texture2D(1, 1);
                scenes[i].preview.LoadImage(File.ReadAllBytes(basepath + Files[i].Name + ".png"));
                scenes[i].preview.filterMode = FilterMode.Point;
            }
        }

        //init prefabs

        basepath = Application.streamingAssetsPath + "/Prefabs/";
        if (!Directory.Exists(basepath))
        {
            Directory.CreateDirectory(basepath);
        }
        d = new DirectoryInfo(basepath);
        Files = d.GetFiles("*.scene");
        prefabs = new SceneInfo[Files.Length];
        for (int i = 0; i < Files.Length; i++)
        {
            prefabs[i].info = Files[i];

            if (File.Exists(basepath + Files[i].Name + ".png"))
            {
                prefabs[i].preview = new Texture2D(1, 1);
                prefabs[i].preview.LoadImage(File.ReadAllBytes(basepath + Files[i].Name + ".png"));
                prefabs[i].preview.filterMode = FilterMode.Point;
            }
        }

        this.name = "SceneSelector";
        // The Contains check keeps a rescan from adding "void" twice; it is the only base scene
        // offered when creating a scene.
        if (!baseScenes.Contains("void"))
            baseScenes.Add("void");
    }


    void OnGUI()
    {
        if (style == null)
        {
            style = new GUIStyle(GUI.skin.button);
            style.padding = new RectOffset(2, 2, 2, 2);
        }

        // Recomputed on every pass, so the window stays centered on screen.
        Rect windowRect = new Rect(Screen.width / 2 - width / 2, Screen.height / 2 - height / 2, width, height);

        // While the name selector is open, this window becomes non-modal so the selector's window
        // can take input, and the selector's GUI is driven from here; the first such pass only
        // sets initModal, which this class does not clear again.
        if (!LEGUIHelper.nameSelectorOpened)
        {
            GUI.ModalWindow(99201, windowRect, onWindow, string.Empty);
        }
        else
        {
            GUI.Window(99202, windowRect, onWindow, string.Empty);

            if (initModal)
            {
                LEGUIHelper.updateGUI();
            }
            else
            {
                initModal = true;
            }
        }


    }



    string searchString = string.Empty;

    void onWindow(int id)
    {
        GUILayout.BeginVertical();
        // Toolbar index 0 is Scenes and 1 is Prefabs, cast to and from EditorGui.Mode; mode also
        // picks the list shown and the path prefix in getSelection.
        mode = (EditorGui.Mode)GUILayout.Toolbar((int)mode, new string[] { "Scenes", "Prefabs" });


        GUILayout.BeginHorizontal();
        GUILayout.Label("Search");
        GUI.SetNextControlName("searchField");
        searchString = GUILayout.TextField(searchString);
        // Keeps keyboard focus on the search field on every pass unless a name selector is open.
        if (!LEGUIHelper.nameSelectorOpened)
            GUI.FocusControl("searchField");

        GUILayout.EndHorizontal();

        slider = GUILayout.BeginScrollView(slider);

        SceneInfo[] tmp = scenes;
        if (mode == EditorGui.Mode.Prefab)
            tmp = prefabs;

        foreach (var s in tmp)
        {
            // Files whose names start with a dot are hidden; the search is case-insensitive and
            // matches anywhere in the file name.
            if (s.info.Name[0] == '.')
                continue;

            if (!s.info.Name.ToUpper().Contains(searchString.ToUpper()))
                continue;

            string sceneName = Path.GetFileNameWithoutExtension(s.info.Name);

            GUILayout.BeginHorizontal();

            // Clicking the preview opens the entry: getSelection returns "Scenes/Town.scene" for
            // Town.scene in scene mode and destroys this browser.
            if (GUILayout.Button(s.preview, style, GUILayout.Width(64), GUILayout.Height(64)))
            {
                selected = sceneName;
                onOpen(mode, getSelection());
            }

            GUILayout.Label(sceneName);

            GUILayout.FlexibleSpace();

            if (GUILayout.Button("Delete", GUILayout.Width(50)))
            {
                // Asks for confirmation with the single option "yes"; only that answer deletes the
                // file, after which Start reruns to refresh the list.
                LEGUIHelper.openNameSelector("Delete " + sceneName, delegate (string name, object param)
                {
                    if (name == "yes")
                    {
                        EditorGui.deleteScene(s.info.Name, mode);
                        Start();
                    }
                }, new string[] { "yes" });
            }


            GUILayout.EndHorizontal();

        }

        GUILayout.EndScrollView();


        GUILayout.BeginHorizontal();

        if (GUILayout.Button("Create new"))
        {
            // Scene creation asks for a base scene first and then for a name, calling onNew only
            // after both answers; prefab creation asks only for a name and uses "prefab" as the
            // base.
            if (mode == EditorGui.Mode.Scene)
            {
                LEGUIHelper.openNameSelector("Base scene", delegate (string name, object param)
                {
                    unityScene = name;

                    LEGUIHelper.openNameSelector("Name", delegate (string filename, object param2)
                    {
                        selected = filename;
                        onNew(mode, getSelection(), unityScene);
                    });
                },
                baseScenes.ToArray());
            }
            else
            if (mode == EditorGui.Mode.Prefab)
            {
                LEGUIHelper.openNameSelector("Name", delegate (string name, object param)
                {
                    selected = name;
                    unityScene = "prefab";
                    onNew(mode, getSelection(), unityScene);
                });
            }
        }

        if (GUILayout.Button("Cancel"))
            Destroy(this.gameObject);

        GUILayout.EndHorizontal();

        GUILayout.Space(5);

        GUILayout.EndVertical();
    }





    public string getSelection()
    {
        // Unity defers Destroy to the end of the frame, so the path below is still computed and
        // returned.
        Destroy(this.gameObject);

        // An empty selection yields an empty path; otherwise the mode picks the folder, as
        // "Prefabs/Door.scene" for a prefab named Door.
        if (selected == String.Empty)
            return String.Empty;

        if (mode == EditorGui.Mode.Scene)
            return "Scenes/" + selected + ".scene";
        else
            return "Prefabs/" + selected + ".scene";
    }

    /// <summary>
    /// Pairs a .scene file with its optional preview texture.
    /// </summary>
    struct SceneInfo
    {
        public FileInfo info;
        public Texture2D preview;
    }
}
