/*
 * Presents a draggable window for browsing and picking three kinds of content: game unit
 * blueprints, game prefabs from Resources, and scene prefab files from the streaming assets
 * folder. The constructor builds the unit and scene prefab lists at once. It also starts a
 * coroutine that adds game prefabs over several frames and rebuilds the filtered arrays after each
 * one. The host calls OnGui each GUI pass, and DoWindow draws a mode toolbar, a name filter,
 * removable static filters and a virtualized grid of icon buttons. A click records the element's
 * index and forwards the element to the matching delegate passed to the constructor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.XPath;
using System.IO;

public class GUIGameObjectSelector
{
    
    public float height;

    private float scrollViewHeight  = 0;
    string mouseOver;
    public Rect windowRect;

    /// <summary>
    /// The window width, the rows in drawElement and the paging math in DoWindow all depend on this
    /// count.
    /// </summary>
    int buttonsPerLine = 3; //fixed
    float buttonSize = 70;
    Vector2 slider = Vector2.zero;

    /// <summary>
    /// LoadGamePrefabsCoroutine fills this after construction, so it may still be growing while the
    /// window is drawn; each entry's index equals its position here.
    /// </summary>
    public List<GamePrefabInfo> gamePrefabs;
    GameUnitInfo[] gameUnits;
    ScenePrefabInfo[] scenePrefabs;

    /// <summary>
    /// The filtered arrays hold the same info objects as the full collections, so each element
    /// keeps its index into the unfiltered collection; selection and highlighting use that index.
    /// </summary>
    GamePrefabInfo[] gamePrefabsFiltered;
    GameUnitInfo[] gameUnitsFiltered;
    ScenePrefabInfo[] scenePrefabsFiltered;

    /// <summary>
    /// The mode index selects the collection: 0 shows game units, 1 game prefabs, 2 scene prefabs.
    /// </summary>
    string[] modes = new string[] { "GUnits", "Statics", "Prefabs" };
    List<string> staticFilters = new List<string>();
    string filter = string.Empty;
    int mode = 0;

    public class GameElementInfo
    {
        public int index;
        public UnityEngine.Object obj;
        public string idPath;
        public Texture2D icon;
        public List<string> tags;
        public editorPrefabType prefabType;   
        public bool hide;
        public GameElementInfo()
        {
            tags = new List<string>();
        }
        /// <summary>
        /// setTags stores tags upper-cased and this lookup is exact, so callers must pass an
        /// upper-case tag, as filterElement does.
        /// </summary>
        public bool isTaggedAs(string tag)
        {
            return tags.Contains(tag);
        }
        public void setTags(List<string> tg)
        {
            tags.Clear();
            foreach (string t in tg)
            {
                tags.Add(t.ToUpper());
            }
        }
        /// <summary>
        /// Merges this element's tags into the given list in upper case, adding each only if it is
        /// not already present.
        /// </summary>
        public void fillTagCollection(List<string> oldTagList)
        {
            foreach (string t in tags)
            {
                if (!oldTagList.Contains(t.ToUpper())) oldTagList.Add(t.ToUpper());
            }
        }
    }
    
    public class GameUnitInfo : GameElementInfo
    {
        public GameUnitInfo()
            : base()
        {
            prefabType = editorPrefabType.GameUnit;
        }      
    }

    public class GamePrefabInfo : GameElementInfo
    {
        public GamePrefabInfo()
            : base()
        {
            prefabType = editorPrefabType.GamePrefab;
        }        
    }

    public class ScenePrefabInfo : GameElementInfo
    {
        public ScenePrefabInfo()
            : base()
        {
            prefabType = editorPrefabType.ScenePrefab;
        }       
    }

    public GUIGameObjectSelector(GameUnitSelectorDelegate _onGameUnitSelection,
                                GamePrefabSelectorDelegate _onGamePrefabSelection,
                                ScenePrefabSelectionDelegate _onScenePrefabSelection)
    {       
        onGameUnitSelection = _onGameUnitSelection;
        onGamePrefabSelection = _onGamePrefabSelection;       
        onScenePrefabSelection = _onScenePrefabSelection;

        // Each blueprint id becomes a unit info whose index is its position in the blueprint list,
        // which selectGameUnit uses to find it again.
        string[] blueprints = GameUnitFactory.getBlueprintsList();
        gameUnits = new GameUnitInfo[blueprints.Length];
        for (int i = 0; i < blueprints.Length; i++)
        {
            gameUnits[i] = new GameUnitInfo();
            gameUnits[i].index = i;
            gameUnits[i].idPath = blueprints[i];            
                       
            // Icon           
            string bname = Path.GetFileName(GameUnitFactory.getBlueprintPrefabName(blueprints[i]));
            // The icon comes from Items/Icons/<prefab file name>_Icon, with Preview/<prefab file
            // name> as the fallback; if neither loads, the button has no image.
            string iconPath = "Items/Icons/" + bname + "_Icon";
            gameUnits[i].icon = (Texture2D)Resources.Load(iconPath, typeof(Texture2D));
            if (gameUnits[i].icon == null)
            {
                iconPath = "Preview/" + bname;
                gameUnits[i].icon = (Texture2D)Resources.Load(iconPath, typeof(Texture2D));
            }
            
            GameObject obj = (GameObject)Resources.Load(GameUnitFactory.getBlueprintPrefabName(blueprints[i]));
            if (obj != null)
            {
                // Tags come from a ResourceTag component on the blueprint prefab, otherwise from
                // ResourceTag.getGuTags; if the prefab does not load, the unit gets no tags.
                ResourceTag rt = obj.GetComponent<ResourceTag>();
                if (rt != null)
                {
                    gameUnits[i].setTags(rt.tags);
                }
                else
                {
                    List<string> tags = ResourceTag.getGuTags(blueprints[i]);
                    if (tags != null)
                    {
                        gameUnits[i].setTags(tags);
                    }                    
                }
            }          
        }

        // Game prefabs are asynchronously loaded
        gamePrefabs = new List<GamePrefabInfo>();
        // The coroutine runs on the EasingManager instance, and the prefab list is partial until
        // it finishes.
        EasingManager.Self.StartCoroutine(LoadGamePrefabsCoroutine());



        // Scene prefabs are loaded the old way
        string path = Application.streamingAssetsPath + @"/Prefabs/";
        if (!File.Exists(path))
        {
            System.IO.Directory.CreateDirectory(path);
        }
        DirectoryInfo dir = new DirectoryInfo(path);
        FileInfo[] filesScenePrefabs = dir.GetFiles("*.scene");

        scenePrefabs = new ScenePrefabInfo[filesScenePrefabs.Length];
        for (int i = 0; i < filesScenePrefabs.Length; i++)
        {          
            scenePrefabs[i] = new ScenePrefabInfo();
            scenePrefabs[i].index = i;
            scenePrefabs[i].idPath = filesScenePrefabs[i].Name;                               
            if (File.Exists(path + filesScenePrefabs[i].Name + ".png"))
            {
                scenePrefabs[i].icon = new Texture2D(1, 1);
                scenePrefabs[i].icon.LoadImage(File.ReadAllBytes(path + filesScenePrefabs[i].Name + ".png"));
                scenePrefabs[i].icon.filterMode = FilterMode.Point;
                
            }           
        }

        // With 70 px buttons and 3 per line this is 15 + 75 * 3 + 20 = 260 px, and the window sits
        // against the right screen edge.
        float width = 15 + (5 + buttonSize) * buttonsPerLine + 20;

        windowRect = new Rect(Screen.width - width, 10f, width, height);
        // Builds the filtered arrays once so DoWindow has data before any input; the prefab part
        // stays empty until the coroutine adds entries.
        rebuildFilter();
    }

    /// <summary>
    /// Resets the game prefab and game unit selections to -1, meaning none; the scene prefab
    /// selection is left unchanged.
    /// </summary>
    public void clearSelection()
    {
        selectedGamePrefabI = -1;
        selectedGameUnitI = -1;
    }

    public string selectedGameUnitName
    {
        get
        {
            if (selectedGameUnitI >= 0)
            {                
                return gameUnits[selectedGameUnitI].idPath;
            }
            else
            {
                return string.Empty;
            }
        }
    }

    public GameObject selectedGamePrefab
    {
        get
        {
            if (selectedGamePrefabI >= 0)
            {
                return (GameObject)gamePrefabs[selectedGamePrefabI].obj;
            }
            else
            {
                return null;
            }
        }
    }

    public string selectedScenePrefab
    {
        get
        {
            if (selectedScenePrefabI >= 0)
            {
                
                return scenePrefabs[selectedScenePrefabI].idPath;
            }
            else
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Takes one index entry at a time: skip blank lines, load the asset asynchronously with
    /// ".prefab" removed, then load Preview/&lt;asset name&gt; as its icon.
    /// </summary>
    IEnumerator LoadGamePrefabsCoroutine()
    {
        int i = 0;
        foreach (string l in EditorResourcesIndexer.Self.editorPrefabIndex)
        {
            // Load prefab and its icon in a single step
            if (l == string.Empty) continue;
            GamePrefabInfo gpi = new GamePrefabInfo();
            // i counts only successful loads, so gpi.index matches the entry's position in
            // gamePrefabs; failed entries are logged and skipped without advancing it.
            gpi.index = i;
            ResourceRequest request = Resources.LoadAsync(l.Replace(".prefab", string.Empty));
            yield return request;
            gpi.obj = request.asset;
            if (gpi.obj == null)
            {
                Debug.LogError("cant load resource: " + l);
                continue;
            } else
            {
                string uri = "Preview/" + gpi.obj.name;
                ResourceRequest iconRequest = Resources.LoadAsync(uri);
                yield return iconRequest;
                gpi.icon = (Texture2D)iconRequest.asset;

                ResourceTag rt = ((GameObject)gpi.obj).GetComponent<ResourceTag>();
                if (rt != null)
                {
                    gpi.setTags(rt.tags);
                }

                // Prefabs that are also game unit prefabs are still added but flagged hidden, so
                // filterElement never shows them.
                if (GameUnitFactory.isGameUnitPrefab(gpi.obj.name))
                {
                    // Hide sufaces and gameUnits levels
                    gpi.hide = true;
                }

                i++;
                gamePrefabs.Add(gpi);
            }
            // Rebuilding after each added prefab shows new entries while loading continues, and
            // the end-of-frame wait spreads the work across frames.
            rebuildFilter();
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// -1 means nothing is selected in that collection; otherwise the value indexes the unfiltered
    /// array or list.
    /// </summary>
    int selectedGameUnitI = -1;
    int selectedGamePrefabI = -1;
    int selectedScenePrefabI = -1;

    public delegate void GameUnitSelectorDelegate(string selected);
    public delegate void GamePrefabSelectorDelegate(UnityEngine.Object selected);
    public delegate void ScenePrefabSelectionDelegate(string filename);

    public GameUnitSelectorDelegate onGameUnitSelection;
    public GamePrefabSelectorDelegate onGamePrefabSelection;
    public ScenePrefabSelectionDelegate onScenePrefabSelection;

    /// <summary>
    /// All three match GenericPrefabSelectFunction, so drawElement can call any of them; each
    /// stores the element's index, invokes its delegate and returns the index.
    /// </summary>
    int selectGameUnit(GameElementInfo info)
    {
        selectedGameUnitI = info.index;
        onGameUnitSelection(gameUnits[selectedGameUnitI].idPath);
        return selectedGameUnitI;
    }
    int selectGamePrefab(GameElementInfo info)
    {
        selectedGamePrefabI = info.index;
        onGamePrefabSelection(gamePrefabs[selectedGamePrefabI].obj);
        return selectedGamePrefabI;
    }
    int selectScenePrefab(GameElementInfo info)
    {
        selectedScenePrefabI = info.index;
        onScenePrefabSelection(scenePrefabs[selectedScenePrefabI].idPath);
        return selectedScenePrefabI;
    }

    /// <summary>
    /// Input.mousePosition has its origin at the bottom-left while GUI rectangles use the top-left,
    /// so y is flipped before the test.
    /// </summary>
    public bool MouseHover()
    {
        Vector2 mousePos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        if (windowRect.Contains(mousePos))
        {          
            return true;
        }
        else
        {           
            return false;
        }
    }

    public void OnGui()
    {      
        // Storing the returned rectangle back in windowRect is what keeps a dragged window at its
        // new position.
        windowRect = GUI.Window(666, windowRect, DoWindow, new GUIContent("Game Units", "Game Units"));
       
    }

    // Filtering
    void rebuildFilter()
    {
        // Recomputes all three filtered arrays from the full collections; the unit with id
        // LogicEngineDummy is always left out.
        List<GameUnitInfo> gui = new List<GameUnitInfo>();
        for (int i = 0; i < gameUnits.Length; i++)
        {
            if (gameUnits[i].idPath == "LogicEngineDummy") continue;
            if (filterElement(gameUnits[i], gameUnits[i].idPath))
            {
                gui.Add(gameUnits[i]);
            }
        }
        gameUnitsFiltered = gui.ToArray();

        List<GamePrefabInfo> gpi = new List<GamePrefabInfo>();
        for (int i = 0; i < gamePrefabs.Count; i++)
        {
            if (filterElement(gamePrefabs[i], gamePrefabs[i].obj.name))
            {
                gpi.Add(gamePrefabs[i]);
            }
        }
        gamePrefabsFiltered = gpi.ToArray();

        List<ScenePrefabInfo> spi = new List<ScenePrefabInfo>();
        for (int i = 0; i < scenePrefabs.Length; i++)
        {
            if (filterElement(scenePrefabs[i], scenePrefabs[i].idPath))
            {
                spi.Add(scenePrefabs[i]);
            }
        }
        scenePrefabsFiltered = spi.ToArray();
    }

    /// <summary>
    /// Passes when the name contains the typed filter (case-insensitive), the element is not
    /// hidden, and either every static filter holds as a tag test or the name contains every static
    /// filter's text. Example: with TREE and -BIG, an element tagged TREE but not BIG passes the
    /// tag test. One tagged both fails it, and would then need a name containing "TREE" and "-BIG".
    /// With no static filters, both flags stay true.
    /// </summary>
    public bool filterElement(GameElementInfo element, string name)
    {
        bool stf = true;
        bool fil = true;
        foreach (string s in staticFilters)
        {
            if (s.StartsWith("-"))
            {
                stf &= !element.isTaggedAs(s.TrimStart(new char[] { '-' }).ToUpper());
            } else
            {                
                stf &= element.isTaggedAs(s.ToUpper());                
            }
            fil &= name.ToUpper().Contains(s.ToUpper());            
        }
        if (!name.ToUpper().Contains(filter.ToUpper()))
        {
            return false;
        }
        if (element.hide) return false;
        if (!(stf | fil)){ return false; }
        return true;
    }

    public delegate int GenericPrefabSelectFunction(GameElementInfo info);

    /// <summary>
    /// position is the cell within the drawn page: cells 0, 3, 6 open a row and 2, 5, 8 close one,
    /// so the caller must close a partial last row. The green tint marks the element whose original
    /// index equals selectedIndex, and it is reset before the label is drawn.
    /// </summary>
    public void drawElement(GameElementInfo element, string name, int position, int gameUnitIndex, int selectedIndex, GenericPrefabSelectFunction onSelectPrefab)
    {
        int w = position % buttonsPerLine;

        if (w == 0)
        {
            GUILayout.BeginHorizontal ();
        }
                
        Color prevColor = GUI.color;
        if (selectedIndex == gameUnitIndex)
        {            
            GUI.color = Color.green;            
        }

        GUILayout.BeginVertical();

        if (GUILayout.Button(new GUIContent(element.icon, string.Empty), GUILayout.Width(buttonSize), GUILayout.Height(buttonSize)))
        {
            if (onSelectPrefab != null)
            {
                onSelectPrefab(element);
            }            
        }

        GUI.color = prevColor;
        GUILayout.Label(name, GUILayout.Width(buttonSize), GUILayout.Height(25)); 
        GUILayout.EndVertical();
        if (w == buttonsPerLine - 1)
        {
            GUILayout.EndHorizontal();
        }
    }

    void DoWindow (int windowID)
    {
        GUI.DragWindow(new Rect(0, 0, 10000, 20));
        int pMode = mode;
        GUILayout.BeginVertical();
        
        mode = GUILayout.Toolbar(mode, modes, GUILayout.ExpandWidth(true));
        GUILayout.BeginHorizontal();
        GUILayout.Label("Name:", GUILayout.Width(40));
        // The field leaves room for the 40 px label and the two 20 px buttons; GUI.changed is also
        // set by the toolbar, so a mode switch rebuilds too.
        filter = GUILayout.TextField(filter, GUILayout.Width(windowRect.width - 30 - 40-60));
        if (GUI.changed) rebuildFilter();

        // "v" turns the typed text into a static filter, ignoring duplicates and empty text, then
        // clears the field.
        if (GUILayout.Button("v", GUILayout.Width(20)))
        {
            if (!staticFilters.Contains(filter) && filter != string.Empty)
            {
                staticFilters.Add(filter);
            }
            filter = string.Empty;
            rebuildFilter();
        }

        if (GUILayout.Button("x", GUILayout.Width(20)))
        {
            filter = string.Empty;
            rebuildFilter();
        }


        GUILayout.EndHorizontal();

        // Static tags buttons
        List<string> toRemove = new List<string>();
        // Each static filter is a button that removes it; removals are collected first because the
        // list cannot change while it is being enumerated.
        foreach (string s in staticFilters)
        {
            if (GUILayout.Button(s))
            {
                toRemove.Add(s);
            }
        }
        if (toRemove.Count > 0)
        {
            foreach (string s in toRemove)
            {
                staticFilters.Remove(s);
            }
            toRemove.Clear();
            rebuildFilter();
        }



        if (mode != pMode)
        {
            slider = Vector2.zero;
        }
        int fontSize = GUI.skin.label.fontSize;
        // Labels under the icons use size 10, and the previous size is restored at the end of the
        // window.
        GUI.skin.label.fontSize = 10;
        
	    scrollViewHeight = windowRect.height - 50;
        // The scroll position is taken only from non-Repaint events, so the repaint pass draws
        // with the value the layout pass used.
        if (Event.current.type != EventType.Repaint)
        {
            slider = GUILayout.BeginScrollView(slider, GUILayout.Width(windowRect.width - 15));
        }
        else
        {
            GUILayout.BeginScrollView(slider, GUILayout.Width(windowRect.width - 15));
        }
        
        int pos = 0;
        int sep = 90; // iconSize + fontSize

        // Only visible rows are drawn, each sep = 90 px tall: start is the first cell of the first
        // visible row and p is the number of cells that fit. Example: a 500 px window gives 450,
        // so p = 450 / 90 * 3 = 15; with slider.y = 200, start = 6.
        int start = Mathf.FloorToInt(slider.y / sep) * buttonsPerLine;
        int p = Mathf.FloorToInt(scrollViewHeight) / sep * buttonsPerLine;
        int lastCell = 0;
        

        // This space stands in for the skipped rows (180 px in that example) so the scroll view
        // keeps its full height.
        GUILayout.Space(((int)((float)start / buttonsPerLine) * sep));
        
        if (mode == 0)
        {
            for (int i = start; i < gameUnitsFiltered.Length; i++)
            {
                string name = gameUnitsFiltered[i].idPath;
                drawElement(gameUnitsFiltered[i], name, pos, gameUnitsFiltered[i].index, selectedGameUnitI, selectGameUnit);
                pos++;

                if (pos >= p)
                {
                    // The undrawn rows below are replaced by space: with 30 elements and a stop at
                    // i = 20, (30 - 20) / 3 floors to 3 rows, 270 px.
                    lastCell = (int) Mathf.Floor((float)(gameUnitsFiltered.Length - i) / buttonsPerLine) * sep;
                    break;
                }
            }
        }

        if (mode == 1)
        {            
            for (int i = start; i < gamePrefabsFiltered.Length; i++)
            {
                string name = gamePrefabsFiltered[i].obj.name;
                drawElement(gamePrefabsFiltered[i], name, pos, gamePrefabsFiltered[i].index, selectedGamePrefabI, selectGamePrefab);
                pos++;

                if (pos >= p)
                {
                    lastCell = (int)Mathf.Floor((float)(gamePrefabsFiltered.Length - i) / buttonsPerLine) * sep;
                    break;
                }
            }

        }

        if (mode == 2)
        {
            for (int i = start; i < scenePrefabsFiltered.Length; i++)
            {
                string name = scenePrefabsFiltered[i].idPath;
                drawElement(scenePrefabsFiltered[i], name, pos, scenePrefabsFiltered[i].index, selectedScenePrefabI, selectScenePrefab);
                pos++;

                if (pos >= p)
                {
                    lastCell = (int)Mathf.Floor((float)(scenePrefabsFiltered.Length - i) / buttonsPerLine) * sep;
                    break;
                }
            }
        }

        // Closes a row left open by drawElement when the last cell drawn was not at the end of a
        // line.
        if ((pos > 0) && (pos % buttonsPerLine != 0))
        {
            GUILayout.EndHorizontal();
        }

        GUILayout.Space(lastCell);
        GUILayout.EndScrollView();

        
       
        GUILayout.EndVertical();
        GUI.skin.label.fontSize = fontSize;       
        if (Event.current.type == EventType.Repaint)
        {
            mouseOver = GUI.tooltip;
        }

    }
}
