/*
 * Places a 3D tile object on a grid of tileSize cells and stacks it vertically by an integer
 * layer. During play, init snaps the object to its cell center; if the object carries a
 * GamePrefab, init hands it to TileMap3dManager and removes it from SceneManager. The marker
 * handlers switch the editor grid to snapping 3D mode and keep the marker half a unit below its
 * layer height. When a tile is placed, they copy the marker's layer and the current map onto the
 * placed object. Coord is an integer cell key with value equality and a hash, plus conversions and
 * arithmetic with Vector2.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Tile3dBehaviour : MonoBehaviour {

    [System.Serializable]
    public class Coord
    {
        public int x, y;

        public Coord()
        {

        }
        public Coord(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public override int GetHashCode()
        {
            // Packs x into the high 16 bits and the low 16 bits of y. For example, (2, 3) gives
            // 131072 | 3 = 131075. Coordinates beyond 16 bits can share a hash, which Equals still
            // tells apart.
            return (x << 16) | (y & 0xffff);
        }

        public override bool Equals(object obj)
        {
            return (obj is Coord) && Equals((Coord)obj);
        }

        public bool Equals(Coord p)
        {
            return x == p.x && y == p.y;
        }

        public static explicit operator Vector2(Coord c)
        {
            return new Vector2(c.x, c.y);
        }

        public static explicit operator Vector3(Coord c)
        {
            return new Vector3(c.x, c.y, 0);
        }

        public static Coord operator +(Coord b, Vector2 c)
        {
            Coord a = new Coord();
            // a.x starts at 0, so += acts as plain assignment here. Vector components are rounded
            // to the nearest integer, for example (1, 1) + (0.6, -1.4) gives (2, 0).
            a.x += b.x + Mathf.RoundToInt(c.x);
            a.y = b.y + Mathf.RoundToInt(c.y);
            return a;
        }
        public static Coord operator -(Coord b, Vector2 c)
        {
            Coord a = new Coord();
            a.x += b.x - Mathf.RoundToInt(c.x);
            a.y = b.y - Mathf.RoundToInt(c.y);
            return a;
        }
        public static Coord operator *(Coord b, int c)
        {
            Coord a = new Coord();
            a.x += b.x * c;
            a.y = b.y * c;
            return a;
        }
    }

    
    public string type;
    public string material;
    [HideInInspector]
    public TileMap3dManager.Tile tile;

    [HideInInspector]
    public string map = string.Empty;

    /// <summary>
    /// Cell index from world x, using floor so negative positions map correctly. With tileSize 2, x
    /// = -1 gives floor(-0.5) = -1.
    /// </summary>
    public int x
    {
        get
        {
            return Mathf.FloorToInt(transform.position.x / TileMap3dManager.Self.tileSize);
        }
    }

    /// <summary>
    /// The grid's second axis is world z, not y; world y carries the layer.
    /// </summary>
    public int y
    {
        get
        {
            return Mathf.FloorToInt(transform.position.z / TileMap3dManager.Self.tileSize);
        }
    }

    private short _layer;

    [HideInInspector]
    public short layer
    {
        get
        {
            return _layer;
        }
        set
        {
            _layer = value;
        }
    }

    private MeshFilter meshFileter;
    private bool isMarker = false;

	// Use this for initialization
	void Start()
    {
        // Removes the suffix that instantiation adds to copies, so every copy is named like its
        // source object.
        name = name.Replace("(Clone)", string.Empty);

        init();

        // Unity's overloaded equality makes this true once the object is destroyed. The remaining
        // steps are skipped if init led to its destruction.
        if (this == null)
            return;

        updateLayer();

        GamePrefab prefab = GetComponent<GamePrefab>();
        if (prefab != null)
        {
            prefab.save = false;
        }
	}

    public void init(bool checkRegistration = true)
    {
        // Snaps to the center of the containing cell and flattens y to 0 before updateLayer sets
        // the height. With tileSize 2 and x = 3.2, floor(1.6) = 1 gives 2, plus 1 gives 3.
        if(Application.isPlaying)
            transform.position = new Vector3(Mathf.Floor(transform.position.x / TileMap3dManager.Self.tileSize) * TileMap3dManager.Self.tileSize, 0, Mathf.Floor(transform.position.z / TileMap3dManager.Self.tileSize) * TileMap3dManager.Self.tileSize) + new Vector3(1, 0, 1) * TileMap3dManager.Self.tileSize * 0.5f;
        updateLayer();

        // Registration is done only at play time and never for a marker. The caller can also turn
        // it off through checkRegistration.
        if (!isMarker && Application.isPlaying && checkRegistration)
        {
            GamePrefab gamePrefab = gameObject.GetComponent<GamePrefab>();
            if(gamePrefab != null)
            {
                TileMap3dManager.Self.registerTile(this);
                SceneManager.Self.RemoveGamePrefab(gamePrefab, true);
            }
        }
    }

    public void updateLayer()
    {
        // Each layer step is one world unit in local y. A marker sits a further 0.5 below, so a
        // marker on layer 2 is at y = 1.5.
        transform.localPosition = new Vector3(transform.localPosition.x, layer * 1f, transform.localPosition.z);
        if(isMarker)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, layer * 1f - 0.5f, transform.localPosition.z);
        }
    }

    private void OnMarker()
    {
        EditorGui.Self.set2Dmode(false);
        EditorGui.Self.editorGrid.currentMode = 1;
        EditorGui.Self.editorGrid.snapOnGrid = true;
        EditorGui.Self.editorGrid.set2Dmode(false);
        // Setting this flag also makes init skip registration and makes updateLayer apply the
        // half-unit drop.
        isMarker = true;
    }

    private void OnMarkerUpdate()
    {
        // The half-tile shift is added on every call rather than set, so the position must be
        // snapped again before each call to avoid drifting.
        transform.position += new Vector3(1, 0, 1) * TileMap3dManager.Self.tileSize * 0.5f;
    }

    private void OnMarkerGUI(EditorGui.MarkerGuiInfo info)
    {
        // Follows the editor grid's height, truncated to a short.
        layer = (short)EditorGui.Self.editorGrid.position.y;
        updateLayer();
    }

    private void OnMarkerPlace(GameObject placed)
    {
        Tile3dBehaviour tile = placed.GetComponent<Tile3dBehaviour>();
        layer = (short)EditorGui.Self.editorGrid.position.y;
        tile.layer = layer;
        // Copies the marker's layer and the manager's current map onto the newly placed tile.
        tile.map = TileMap3dManager.Self.currentMap;
    }

    public void OnPreviewGeneration()
    {
        init();
    }
}
