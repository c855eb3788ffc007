using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

// The 3d tilemap: the tiles of every map by cell, the extents they cover, the tilesets' metadata,
// and the quadtree that tells what lies in view. Tile objects of a scene register here and hand
// their place over to the tilemap, which builds their visible objects itself (through the pooler
// and the quadtree when useTilePooler is on, so that only the tiles in view exist).
public class TileMap3dManager : MonoBehaviour
{
    /// <summary>
    /// Pooled tiles are loaded from this resource folder by tile name.
    /// </summary>
    const string tilesResourcePath = "StaticObjects/Tiles/";
    const string metadataResource = "StaticObjects/Tiles/TilesetsMetadata";

    public class Tile : EQTElement
    {
        public string name;
        public string type = string.Empty;
        public string material = string.Empty;
        public short layer;
        public float rotation;
        public Tile3dBehaviour.Coord coord;
        public string map;
        public GameObject gameObject;
        // a deleted tile stays in the quadtree, which has no way out: it just builds nothing any more
        public bool removed;

        public Tile(string name, short layer, float rotation, Tile3dBehaviour.Coord coord)
        {
            this.name = name;
            this.layer = layer;
            this.rotation = rotation;
            this.coord = coord;
        }

        public override void OnEnterArea()
        {
            // A removed tile never builds again, even when the quadtree reports it in view once
            // more.
            if (gameObject == null && !removed)
                gameObject = Self.spawnTileObject(this, true);
        }

        public override void OnExitArea()
        {
            if (gameObject == null)
                return;
            // With the pooler, the object goes back to the resource manager rather than being
            // destroyed.
            ResourceManager.freeGameObject(gameObject, true);
            gameObject = null;
        }
    }

    [Serializable]
    public class TileMetadata
    {
        public enum Type { none, ground, wall, liquid, decoration, occluder, filler }

        public string name;
        public Type type;
        public string material = string.Empty;
        public short height;
        public bool generateOccluders;
    }

    [Serializable]
    public class TilesetMetadata
    {
        public string name;
        public List<TileMetadata> tiles = new List<TileMetadata>();
    }

    // Read from an xml list of tilesets; the dictionaries index it by tileset and by tile name.
    [Serializable]
    public class TilesetsMetadata
    {
        public List<TilesetMetadata> tilesets = new List<TilesetMetadata>();
        [XmlIgnore]
        public Dictionary<string, TilesetMetadata> tilesetMetadatas = new Dictionary<string, TilesetMetadata>();
        [XmlIgnore]
        public Dictionary<string, TileMetadata> tilesMetadatas = new Dictionary<string, TileMetadata>();

        /// <summary>
        /// A missing asset gives empty metadata, never null; when names repeat, the last one read
        /// wins.
        /// </summary>
        public static TilesetsMetadata load(string resource)
        {
            TilesetsMetadata result = new TilesetsMetadata();
            TextAsset asset = Resources.Load(resource, typeof(TextAsset)) as TextAsset;
            if (asset != null)
                result = (TilesetsMetadata)new XmlSerializer(typeof(TilesetsMetadata)).Deserialize(new StringReader(asset.text));
            foreach (TilesetMetadata tileset in result.tilesets)
            {
                result.tilesetMetadatas[tileset.name] = tileset;
                foreach (TileMetadata tile in tileset.tiles)
                    result.tilesMetadatas[tile.name] = tile;
            }
            return result;
        }

        public short getTileHeight(string name)
        {
            TileMetadata tile;
            // An unknown tile counts as height 0.
            return tilesMetadatas.TryGetValue(name, out tile) ? tile.height : (short)0;
        }
    }

    private static TileMap3dManager _self;
    /// <summary>
    /// Null before Awake and again after OnDestroy; Tile.OnEnterArea goes through it.
    /// </summary>
    public static TileMap3dManager Self
    {
        get { return _self; }
    }

    public float tileSize = 1f;
    public bool useTilePooler = false;
    public int quadtreeDepth = 6;
    public float clipMargin = 2f;
    public string currentMap = string.Empty;
    public RectOffset extents = new RectOffset();
    public EvilQuadTree quadtree;
    public TilesetsMetadata tilesetsMetadata;
    public HashSet<Tile3dBehaviour.Coord> selectedTiles = new HashSet<Tile3dBehaviour.Coord>();

    // called once the tiles that came with the scene have registered
    public Action onLoadComplete;

    private Dictionary<string, Dictionary<Tile3dBehaviour.Coord, List<Tile>>> maps = new Dictionary<string, Dictionary<Tile3dBehaviour.Coord, List<Tile>>>();
    private List<Tilemap3dObjectBehaviour> objects = new List<Tilemap3dObjectBehaviour>();
    private bool hasTiles;
    private bool lockExtents;
    private string newMapName = string.Empty;

    void Awake()
    {
        _self = this;
        // quadtreeDepth is read only here, so later changes have no effect.
        quadtree = new EvilQuadTree(quadtreeDepth);
        tilesetsMetadata = TilesetsMetadata.load(metadataResource);
    }

    // The level goes: so do the tile objects built for it
    void OnDestroy()
    {
        if (_self == this)
            _self = null;
        foreach (Dictionary<Tile3dBehaviour.Coord, List<Tile>> cells in maps.Values)
            foreach (List<Tile> tiles in cells.Values)
                foreach (Tile t in tiles.ToArray())
                    removeTile(t, tiles);
    }

    void Update()
    {
        // The clip area is updated even without the pooler, because checkVisibility reads it.
        quadtree.setClipArea(viewArea());
        if (useTilePooler)
            quadtree.updateTree();
    }

    // the subscribers of this frame run after the Start of the objects loaded with them
    void LateUpdate()
    {
        if (onLoadComplete == null)
            return;
        // The field is cleared before the call, so each handler runs once, and one that subscribes
        // again runs in a later frame.
        Action handlers = onLoadComplete;
        onLoadComplete = null;
        handlers();
    }

    // What the main camera sees of the ground plane, or the whole map when there is no camera.
    private Rect viewArea()
    {
        Camera cam = Camera.main;
        // Extents are in cells and inclusive, hence the + 1. Example: left 0, right 9 and tileSize
        // 2 give x from 0 to 20. The rect's y holds world z.
        Rect area = Rect.MinMaxRect(extents.left * tileSize, extents.top * tileSize, (extents.right + 1) * tileSize, (extents.bottom + 1) * tileSize);
        if (cam != null)
        {
            Plane ground = new Plane(Vector3.up, Vector3.zero);
            float xMin = float.MaxValue, zMin = float.MaxValue, xMax = float.MinValue, zMax = float.MinValue;
            for (int i = 0; i < 4; i++)
            {
                // i from 0 to 3 gives the viewport corners (0,0), (1,0), (0,1) and (1,1).
                Ray ray = cam.ViewportPointToRay(new Vector3(i % 2, i / 2, 0));
                float enter;
                // A corner ray that misses the ground, as above the horizon, falls back to the
                // whole map.
                if (!ground.Raycast(ray, out enter))
                    return expand(area);
                Vector3 p = ray.GetPoint(enter);
                xMin = Mathf.Min(xMin, p.x);
                zMin = Mathf.Min(zMin, p.z);
                xMax = Mathf.Max(xMax, p.x);
                zMax = Mathf.Max(zMax, p.z);
            }
            area = Rect.MinMaxRect(xMin, zMin, xMax, zMax);
        }
        return expand(area);
    }

    private Rect expand(Rect r)
    {
        return Rect.MinMaxRect(r.xMin - clipMargin, r.yMin - clipMargin, r.xMax + clipMargin, r.yMax + clipMargin);
    }

    public bool checkVisibility(float x, float z)
    {
        return quadtree.getClipArea().Contains(new Vector2(x, z));
    }

    public void generateTree()
    {
        quadtree.generateTree();
    }

    /// <summary>
    /// hasTiles is set so growExtents does not reset these bounds; tiles outside them are not
    /// added.
    /// </summary>
    public void enableLockExtents(int left, int right, int top, int bottom)
    {
        extents = new RectOffset(left, right, top, bottom);
        lockExtents = true;
        hasTiles = true;
    }

    private bool insideExtents(Tile3dBehaviour.Coord c)
    {
        // Inclusive on all four sides, top being the smaller y.
        return !lockExtents || (c.x >= extents.left && c.x <= extents.right && c.y >= extents.top && c.y <= extents.bottom);
    }

    private Dictionary<Tile3dBehaviour.Coord, List<Tile>> getMap(string map, bool create)
    {
        Dictionary<Tile3dBehaviour.Coord, List<Tile>> cells;
        // A null map means the current one; an unknown map is only created when asked.
        if (!maps.TryGetValue(map ?? currentMap, out cells) && create)
        {
            cells = new Dictionary<Tile3dBehaviour.Coord, List<Tile>>();
            maps.Add(map ?? currentMap, cells);
        }
        return cells;
    }

    // The tiles at a cell of the map (the current one when null), or null when there are none.
    public List<Tile> getTiles(int x, int y, string map = null)
    {
        Dictionary<Tile3dBehaviour.Coord, List<Tile>> cells = getMap(map, false);
        List<Tile> tiles;
        if (cells == null || !cells.TryGetValue(new Tile3dBehaviour.Coord(x, y), out tiles))
            return null;
        return tiles;
    }

    // The highest tile at a world position.
    public Tile getTopTile(float x, float z)
    {
        List<Tile> tiles = getTiles(Mathf.FloorToInt(x / tileSize), Mathf.FloorToInt(z / tileSize));
        Tile top = null;
        if (tiles == null)
            return null;
        foreach (Tile t in tiles)
        {
            // A tile's top is its layer plus its metadata height; on a tie the first tile is kept.
            if (top == null || t.layer + tilesetsMetadata.getTileHeight(t.name) > top.layer + tilesetsMetadata.getTileHeight(top.name))
                top = t;
        }
        return top;
    }

    public Tile getTileFromCollider(Collider collider)
    {
        Tile3dBehaviour behaviour = collider.gameObject.GetComponentInParent<Tile3dBehaviour>();
        if (behaviour != null && behaviour.tile != null)
            return behaviour.tile;
        // A collider with no linked tile falls back to the highest tile under its position.
        Vector3 p = collider.transform.position;
        return getTopTile(p.x, p.z);
    }

    // Adds a tile to a map (the current one when null), its type and material from its metadata.
    public void addTile(Tile tile, string map = null)
    {
        if (!insideExtents(tile.coord))
            return;
        TileMetadata metadata;
        // A tile name with no metadata keeps the type and material it came with.
        if (tilesetsMetadata.tilesMetadatas.TryGetValue(tile.name, out metadata))
        {
            tile.type = metadata.type.ToString();
            tile.material = metadata.material;
        }
        placeTile(tile, map);
    }

    // A tile object of the scene becomes a tile of the map: the object goes, the tilemap builds its own.
    public void registerTile(Tile3dBehaviour behaviour)
    {
        Tile3dBehaviour.Coord coord = new Tile3dBehaviour.Coord(behaviour.x, behaviour.y);
        if (!insideExtents(coord))
            return;
        Tile tile = new Tile(behaviour.name, behaviour.layer, behaviour.transform.eulerAngles.y, coord);
        tile.type = behaviour.type ?? string.Empty;
        tile.material = behaviour.material ?? string.Empty;
        placeTile(tile, behaviour.map);
    }

    public void registerObject(Tilemap3dObjectBehaviour obj)
    {
        if (!objects.Contains(obj))
            objects.Add(obj);
        // An object with no map shows on every map.
        obj.gameObject.SetActive(obj.map == null || obj.map == currentMap);
    }

    // Stores the tile in its map and builds its object, or leaves that to the quadtree with the pooler.
    private void placeTile(Tile tile, string map)
    {
        if (!string.IsNullOrEmpty(tile.material))
            TilesMaterialManager.registerMaterial(tile.material);
        tile.map = map ?? currentMap;
        Dictionary<Tile3dBehaviour.Coord, List<Tile>> cells = getMap(tile.map, true);
        List<Tile> tiles;
        if (!cells.TryGetValue(tile.coord, out tiles))
        {
            tiles = new List<Tile>();
            cells.Add(tile.coord, tiles);
        }
        tiles.Add(tile);
        if (!lockExtents)
            growExtents(tile.coord);
        // With the pooler the object is built only when the quadtree finds the tile in view.
        if (useTilePooler)
        {
            tile.initStatic(tilePosition(tile));
            quadtree.registerElement(tile);
        }
        else
        {
            tile.gameObject = spawnTileObject(tile, false);
        }
    }

    private void growExtents(Tile3dBehaviour.Coord c)
    {
        if (!hasTiles)
        {
            extents = new RectOffset(c.x, c.x, c.y, c.y);
            hasTiles = true;
            return;
        }
        extents.left = Mathf.Min(extents.left, c.x);
        extents.right = Mathf.Max(extents.right, c.x);
        extents.top = Mathf.Min(extents.top, c.y);
        extents.bottom = Mathf.Max(extents.bottom, c.y);
    }

    private Vector3 tilePosition(Tile tile)
    {
        // The centre of the cell, with the layer as height. Example: cell (3,4), tileSize 2 gives
        // (7, layer, 9).
        return new Vector3((tile.coord.x + 0.5f) * tileSize, tile.layer, (tile.coord.y + 0.5f) * tileSize);
    }

    // The visible object of a tile: its prefab without the scene-object part, so that it does not
    // register again as a new tile.
    private GameObject spawnTileObject(Tile tile, bool pooled)
    {
        Vector3 pos = tilePosition(tile);
        Quaternion rot = Quaternion.Euler(0, tile.rotation, 0);
        GameObject go;
        if (pooled)
        {
            go = ResourceManager.loadAndInstantiateGameObject(tilesResourcePath + tile.name, pos, rot);
        }
        else
        {
            // Looked for under Tiles/ first, then by bare name; with neither the tile has no
            // object.
            GameObject prefab = GamePrefabEditorSavedata.searchResource("Tiles/" + tile.name) ?? GamePrefabEditorSavedata.searchResource(tile.name);
            if (prefab == null)
                return null;
            go = Instantiate(prefab, pos, rot);
        }
        go.name = tile.name;
        GamePrefab gamePrefab = go.GetComponent<GamePrefab>();
        if (gamePrefab != null)
            DestroyImmediate(gamePrefab);
        Tile3dBehaviour behaviour = go.GetComponent<Tile3dBehaviour>();
        if (behaviour != null)
        {
            behaviour.tile = tile;
            behaviour.layer = tile.layer;
            behaviour.map = tile.map;
        }
        // Tiles of other maps are built too, but hidden.
        go.SetActive(tile.map == currentMap);
        return go;
    }

    public void deleteTile(int x, int y, short layer, string type, string map)
    {
        List<Tile> tiles = getTiles(x, y, map);
        if (tiles == null)
            return;
        foreach (Tile t in tiles.ToArray())
        {
            // Only tiles whose layer and type both match exactly are removed.
            if (t.layer == layer && t.type == type)
                removeTile(t, tiles);
        }
        // An empty cell is dropped so the tile count and the extents no longer see it.
        if (tiles.Count == 0)
            getMap(map, false).Remove(new Tile3dBehaviour.Coord(x, y));
        if (!lockExtents)
            recomputeExtents();
    }

    // Deletes the tiles of the given types (on one layer, or all when none is given) in the selected cells.
    public void deleteFromSelection(string[] types, short? layer = null)
    {
        List<string> typeList = new List<string>(types);
        foreach (Tile3dBehaviour.Coord c in selectedTiles)
        {
            // Only the current map is searched.
            List<Tile> tiles = getTiles(c.x, c.y);
            if (tiles == null)
                continue;
            foreach (Tile t in tiles.ToArray())
            {
                if (typeList.Contains(t.type) && (!layer.HasValue || t.layer == layer.Value))
                    removeTile(t, tiles);
            }
            if (tiles.Count == 0)
                getMap(null, false).Remove(c);
        }
        if (!lockExtents)
            recomputeExtents();
    }

    private void removeTile(Tile tile, List<Tile> tiles)
    {
        tiles.Remove(tile);
        // Marked before OnExitArea so the tile is never rebuilt from the pool.
        tile.removed = true;
        if (useTilePooler)
            tile.OnExitArea();
        else if (tile.gameObject != null)
            Destroy(tile.gameObject);
        tile.gameObject = null;
    }

    private void recomputeExtents()
    {
        // Extents span every map, not only the current one; with no tiles left they keep their old
        // values.
        hasTiles = false;
        foreach (Dictionary<Tile3dBehaviour.Coord, List<Tile>> cells in maps.Values)
            foreach (Tile3dBehaviour.Coord c in cells.Keys)
                growExtents(c);
    }

    // Shows the tiles and objects of the current map only.
    private void showCurrentMap()
    {
        foreach (Dictionary<Tile3dBehaviour.Coord, List<Tile>> cells in maps.Values)
            foreach (List<Tile> tiles in cells.Values)
                foreach (Tile t in tiles)
                    if (t.gameObject != null)
                        t.gameObject.SetActive(t.map == currentMap);
        // Destroyed objects compare equal to null in Unity and are dropped before SetActive
        // touches them.
        objects.RemoveAll(o => o == null);
        foreach (Tilemap3dObjectBehaviour o in objects)
            o.gameObject.SetActive(o.map == null || o.map == currentMap);
        // The selected cells belong to the previous map.
        selectedTiles.Clear();
    }

    // The editor window of the tilemap: the map being edited, and the cells selected in it.
    public void drawEditorGui()
    {
        GUILayout.BeginVertical();
        GUILayout.Label("Map: " + (currentMap == string.Empty ? "(default)" : currentMap));
        foreach (string map in maps.Keys)
        {
            if (GUILayout.Button(map == string.Empty ? "(default)" : map) && map != currentMap)
            {
                currentMap = map;
                showCurrentMap();
            }
        }
        GUILayout.BeginHorizontal();
        newMapName = GUILayout.TextField(newMapName);
        if (GUILayout.Button("New map") && newMapName != string.Empty)
        {
            currentMap = newMapName;
            // Created empty so the new map shows in the list at once.
            getMap(currentMap, true);
            showCurrentMap();
        }
        GUILayout.EndHorizontal();

        Dictionary<Tile3dBehaviour.Coord, List<Tile>> cells = getMap(null, false);
        GUILayout.Label("Tiles: " + (cells == null ? 0 : cells.Count) + "  selected: " + selectedTiles.Count);
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Select all") && cells != null)
            selectedTiles.UnionWith(cells.Keys);
        if (GUILayout.Button("Clear selection"))
            selectedTiles.Clear();
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
    }
}
