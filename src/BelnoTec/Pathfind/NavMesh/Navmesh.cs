/*
 * Builds a grid navigation graph by flood-filling outward from the ground below the object, using
 * sphere casts to decide which grid points are walkable and how they link. generate seeds a stack
 * of pending points. parsingLoop pops each point and calls scanPosition, which stores the cell in
 * cells and pushes up to eight neighbours, each flagged to be scanned one level lower, at the same
 * level or one higher. Hits on geometry owned by another Navmesh count as open and are stored as
 * portals to that mesh's id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace BelnoTec.Pathfind.NavMesh {
    public class Navmesh : MonoBehaviour {
        /// <summary>
        /// Physics layers that the sphere casts in raycastPoint test against.
        /// </summary>
        public LayerMask layers;

        /// <summary>
        /// Set in Start to the first unparented Navmesh and cleared in OnDestroy; GetRootNavMesh
        /// and raycastPoint fall back to it.
        /// </summary>
        public static Navmesh rootNavmesh;
        /// <summary>
        /// Registry of live meshes by id, filled in Start and emptied in OnDestroy; portal lists
        /// hold these ids.
        /// </summary>
        public static Dictionary<uint, Navmesh> dictionay = new Dictionary<uint, Navmesh>();

        /// <summary>
        /// Stays null until Start assigns the lowest free id. A preset id must be unused, because
        /// Dictionary.Add throws on a duplicate key.
        /// </summary>
        public uint? id = null;

        /// <summary>
        /// Grid coordinate in this transform's local space: x and z count cellSize steps, y counts
        /// cellHeight steps.
        /// </summary>
        [System.Serializable]
        public struct Key {
            public int x;
            public int y;
            public int z;

            public Key(int x, int y, int z) {
                this.x = x;
                this.y = y;
                this.z = z;
            }

            public override bool Equals(object obj) {
                try { return this == (Key)obj; } catch { return false; }
            }

            public override int GetHashCode() {
                return base.GetHashCode();
            }

            public override string ToString() {
                return "(" + x + "," + y + "," + z + ")";
            }

            public static bool operator ==(Key c1, Key c2)
            {
                return c1.x == c2.x && c1.y == c2.y && c1.z == c2.z;
            }

            public static bool operator !=(Key c1, Key c2)
            {
                return c1.x != c2.x || c1.y != c2.y || c1.z != c2.z;
            }
        }

        /// <summary>
        /// One pending scan: the cell to scan, the cell it links back to, and flags that decide
        /// which level parsingLoop scans.
        /// </summary>
        [System.Serializable]
        struct ParsingPoint
        {
            public Key key;
            public Key origin;
            public bool up;
            public bool down;

            public override bool Equals(object obj)
            {
                return this == (ParsingPoint)obj;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// Equality looks only at key; origin and the flags are ignored.
            /// </summary>
            public static bool operator ==(ParsingPoint c1, ParsingPoint c2)
            {
                return c1.key.x == c2.key.x && c1.key.y == c2.key.y && c1.key.z == c2.key.z;
            }

            public static bool operator !=(ParsingPoint c1, ParsingPoint c2)
            {
                return c1.key.x != c2.key.x || c1.key.y != c2.key.y || c1.key.z != c2.key.z;
            }
        }

        /// <summary>
        /// True from generate until parsingLoop finds the stack already empty; Update keeps calling
        /// parsingLoop while it is set.
        /// </summary>
        protected bool generating = false;
        protected float startTime = 0;

        /// <summary>
        /// An absent key means never scanned, null means scanned and blocked, and a list holds the
        /// linked neighbours.
        /// </summary>
        public Dictionary<Key, List<Key>> cells = new Dictionary<Key, List<Key>>();
        /// <summary>
        /// Per-cell tags; the renderer only checks whether a cell has an entry.
        /// </summary>
        public Dictionary<Key, List<int>> cellTags = new Dictionary<Key, List<int>>();
        /// <summary>
        /// Ids of other Navmesh objects hit by sphere casts from cells that were scanned with this
        /// cell as their origin.
        /// </summary>
        public Dictionary<Key, List<uint>> portals = new Dictionary<Key, List<uint>>();
        /// <summary>
        /// How many dynamic-area samples currently cover each cell. Entries drop out at zero, and
        /// clear leaves this map untouched.
        /// </summary>
        public Dictionary<Key, short> dynamicLayer = new Dictionary<Key, short>();
        /// <summary>
        /// A stack, so the flood fill runs depth-first.
        /// </summary>
        Stack<ParsingPoint> toParse = new Stack<ParsingPoint>();

        Key start = new Key(), end = new Key();

        float _cellSize = 1;
        float _cellHeight = 0.5f;

        /// <summary>
        /// Changing either size wipes the graph, because stored keys were computed with the old
        /// size; init sets both sizes without clearing.
        /// </summary>
        public float cellSize { get {return _cellSize;} set { _cellSize = value; clear(); } }
        public float cellHeight { get {return _cellHeight;} set { _cellHeight = value; clear();} }

        public NavMeshRenderer meshRenderer;

        bool started;

        public void init(float cellSize, float cellHeight) {
            _cellSize = cellSize;
            _cellHeight = cellHeight;
        }

        public virtual void onSave() {}

        public void Awake() {
            meshRenderer = new NavMeshRenderer(this);
        }

        public virtual void merge(Navmesh other) {
            Debug.LogError("NOT IMPLEMENTED");
        }

        /// <summary>
        /// Returns pos's own key at distance 0 if that cell is walkable, without checking
        /// dynamicLayer or pathFinder. Otherwise it keeps the closest walkable, unoccupied,
        /// pathFinder-accepted sample, measured from pos and below range*2 world units. If no
        /// sample qualifies, it logs an error and returns pos's own key.
        /// </summary>
        public virtual Key findNearestKey(Vector3 pos, int range, out float nearestFoundRange, PathFinder pathFinder = null) {
            nearestFoundRange = range * 2;
            if (cells.ContainsKey(getKey(pos)) && cells[getKey(pos)] != null) {
                nearestFoundRange = 0;
                return getKey(pos);
            }

            Key? nearestFound = null;

            for (int x = 0; x <= range * 2; x++)
                for (int z = 0; z <= range * 2; z++)
                    for (int y = 0; y <= range * 2; y++) {
                        // Example: range 2 runs x, y and z from 0 to 4, giving offsets from -2 to
                        // 2 and 125 samples.
                        int _x = (x - range), _y = (y - range), _z = (z - range);

                        Vector3 _pos = pos + new Vector3(cellSize * _x, cellHeight * _y, cellSize * _z);
                        Key k = getKey(_pos);
                        if (cells.ContainsKey(k) && cells[k] != null) {
                            if (dynamicLayer.ContainsKey(k) && dynamicLayer[k] > 0)
                                continue;

                            if (Vector3.Distance(_pos, pos) < nearestFoundRange) {
                                if (pathFinder == null || pathFinder.walkableNode(k)) {
                                    nearestFoundRange = Vector3.Distance(_pos, pos);
                                    nearestFound = k;
                                }
                            }
                        }
                }

            if(nearestFound.HasValue)
                return nearestFound.Value;

            Debug.LogError("no key found at pos: " + pos);
            return getKey(pos);
        }

        /// <summary>
        /// Rounds local coordinates to the nearest grid step. Example with cellSize 1 and
        /// cellHeight 0.5: local (2.4, 1.3, -0.8) gives (2, 3, -1), since 1.3 / 0.5 = 2.6.
        /// </summary>
        public Key getKey(Vector3 pos) {
            pos = transform.InverseTransformPoint(pos);
            Key tmp;
            tmp.x = Mathf.RoundToInt(pos.x / cellSize);
            tmp.y = Mathf.RoundToInt(pos.y / cellHeight);
            tmp.z = Mathf.RoundToInt(pos.z / cellSize);
            return tmp;
        }

        /// <summary>
        /// Inverse of getKey for grid points: with cellSize 1 and cellHeight 0.5, key (2, 3, -1) is
        /// local (2, 1.5, -1), which is then moved to world space.
        /// </summary>
        public Vector3 getPos(int x, int y, int z) {
            Vector3 tmp = new Vector3();
            tmp.x = x * cellSize;
            tmp.y = y * cellHeight;
            tmp.z = z * cellSize;

            return transform.TransformPoint(tmp);
        }

        public Vector3 getPos(Key k) { return getPos(k.x, k.y, k.z); }

        /// <summary>
        /// Returns null both for a key that was never scanned and for a blocked cell.
        /// </summary>
        public List<Key> getAdjacents(Key k) {
            List<Key> _tmp;
            cells.TryGetValue(k, out _tmp);
            return _tmp;
        }

        public short getDynamicLayer(Key k) {
            if (dynamicLayer.ContainsKey(k)) return dynamicLayer[k];
            return 0;
        }

        /// <summary>
        /// Wipes the graph, the pending work and the drawn lines but keeps dynamicLayer, so
        /// obstacle counts survive regeneration.
        /// </summary>
        public void clear() {
            cells.Clear();
            cellTags.Clear();
            toParse.Clear();
            portals.Clear();
            meshRenderer.clear();
        }

        /// <summary>
        /// Restarts the graph from scratch: it finds the ground straight below the transform, seeds
        /// one point and drains the stack at once.
        /// </summary>
        public virtual void generate() {
            startTime = Time.time;
            clear();
            generating = true;
            Navmesh unmanaged = null;

            Vector3 startPos = transform.position;
            // Needs a hit on this mesh's own geometry within 100 units below; otherwise
            // raycastPoint returns null and .Value throws.
            Vector3 realStart = raycastPoint(startPos, startPos - Vector3.up * 100, ref unmanaged).Value;

            Navmesh.Key startKey = getKey(realStart);
            // Starts one cell height above the ground cell, and the seed point is its own origin.
            startKey.y++;
            parse(startKey.x, startKey.y, startKey.z, false, false, startKey);
            parsingLoop();
        }

        /// <summary>
        /// Drains the whole stack in one call, so generate's call does the work. The next Update
        /// call then finds zero steps, and that is what ends generation and redraws.
        /// </summary>
        protected virtual void parsingLoop() {
            int steps = 0;
            while (toParse.Count > 0) {
                ++steps;
                ParsingPoint p = toParse.Pop();

                // Down-flagged points try one level lower first and fall back to their own level.
                // Up-flagged points scan only one level higher, and unflagged points scan their
                // own level.
                if (p.down && scanPosition(p.key.x, p.key.y - 1, p.key.z, p.origin)) continue;
                if (p.up || !scanPosition(p.key.x, p.key.y, p.key.z, p.origin))
                    if (p.up)
                        scanPosition(p.key.x, p.key.y + 1, p.key.z, p.origin);
            }

            // Zero steps means the stack was empty on entry, so completion is reported one call
            // after the last point is processed.
            if (steps == 0) {
                generating = false;
                Debug.Log("completed in " + (Time.time - startTime).ToString());
                if (meshRenderer.enabled)
                    meshRenderer.enable();
            }
        }

        void parse(int x, int y, int z, bool up, bool down, Key origin) {
            ParsingPoint p = new ParsingPoint();
            p.key.x = x;
            p.key.y = y;
            p.key.z = z;
            p.up = up;
            p.down = down;
            p.origin = origin;
            toParse.Push(p);
        }

        /// <summary>
        /// Adds destination's id once per cell. destination must already have an id from Start,
        /// since id.Value throws while it is null.
        /// </summary>
        void addPortal(Key k, Navmesh destination) {
            if (portals.ContainsKey(k)) {
                if (!portals[k].Contains(destination.id.Value))
                    portals[k].Add(destination.id.Value);
            } else {
                List<uint> result = new List<uint>();
                result.Add(destination.id.Value);
                portals.Add(k, result);
            }
        }

        /// <summary>
        /// Returns true when the key was already scanned or is new and walkable, and false when it
        /// is new and blocked. A known walkable key is only linked both ways with origin; a known
        /// blocked key stays blocked.
        /// </summary>
        bool scanPosition(int x, int y, int z, Key origin) {
            Navmesh unmanaged = null, unmanaged2 = null, unmanaged3 = null;
            Key k;
            k.x = x;
            k.y = y;
            k.z = z;

            if (cells.ContainsKey(k)) {
                List<Key> tmp = cells[k];
                if (tmp != null) {
                    tmp.Add(origin);
                    cells[origin].Add(k);
                }
                return true;
            }

            Vector3 pos = getPos(x, y, z);
            // The point is blocked when nothing of this mesh lies within cellSize below (no
            // floor), or when there is floor and also something within cellSize above (no
            // headroom).
            bool down = !raycastPoint(pos, pos - Vector3.up * cellSize, ref unmanaged).HasValue;
            bool up = !down && raycastPoint(pos, pos + Vector3.up * cellSize, ref unmanaged2).HasValue;

            if (down || up) {
                if (unmanaged != null) addPortal(origin, unmanaged);
                if (unmanaged2 != null) addPortal(origin, unmanaged2);
                // Rays that hit another mesh count as misses, so a point over foreign floor is
                // blocked here while origin gets a portal to that mesh.
                cells.Add(k, null);
                return false;
            }

            List<Key> l = new List<Key>();
            l.Add(origin);
            cells.Add(k, l);
            if (cells.ContainsKey(origin)) {
                // A null entry for origin is replaced by a new list before linking.
                if (cells[origin] == null) cells[origin] = new List<Key>();
                cells[origin].Add(k);
            }

            unmanaged = null; unmanaged2 = null; unmanaged3 = null;
            up = false; down = false;
            bool raycast = false;
            // Each of the eight directions is probed with rays toward the neighbour: first one
            // level down, then level, then one level up. A miss on the lower ray queues the
            // neighbour with the down flag. Otherwise a clear level ray queues it unflagged, or a
            // clear upper ray queues it with the up flag. If all three rays hit, nothing is
            // queued.
            raycast = !raycastPoint(pos, getPos(x + 1, y - 1, z), ref unmanaged).HasValue;
            if (!raycast) {
                down = !raycastPoint(pos, getPos(x + 1, y, z), ref unmanaged2).HasValue;
                if (!down) up = !raycastPoint(pos, getPos(x + 1, y + 1, z), ref unmanaged3).HasValue;
            }
            if (down || up || raycast) parse(x + 1, y, z, up, raycast, k);
            // Portals found by these rays are stored on origin, not on k.
            if(unmanaged != null)   addPortal(origin, unmanaged);
            if(unmanaged2 != null)   addPortal(origin, unmanaged2);
            if(unmanaged3 != null)   addPortal(origin, unmanaged3);

            unmanaged = null; unmanaged2 = null; unmanaged3 = null;
            down = false; up = false;
            raycast = !raycastPoint(pos, getPos(x, y - 1, z + 1), ref unmanaged).HasValue;
            if (!raycast) {
                down = !raycastPoint(pos, getPos(x, y, z + 1), ref unmanaged2).HasValue;
                if (!down) up = !raycastPoint(pos, getPos(x, y + 1, z + 1), ref unmanaged3).HasValue;
            }
            if (down || up || raycast) parse(x, y, z + 1, up, raycast, k);
            // Uses Unity's implicit bool on an Object, which is true for a non-null reference that
            // has not been destroyed.
            if (unmanaged) 
                addPortal(origin, unmanaged);
            if(unmanaged2 != null)   addPortal(origin, unmanaged2);
            if(unmanaged3 != null)   addPortal(origin, unmanaged3);

            unmanaged = null; unmanaged2 = null; unmanaged3 = null;
            down = false; up = false;
            raycast = !raycastPoint(pos, getPos(x - 1, y - 1, z), ref unmanaged).HasValue;
            if (!raycast) {
                down = !raycastPoint(pos, getPos(x - 1, y, z), ref unmanaged2).HasValue;
                if (!down) up = !raycastPoint(pos, getPos(x - 1, y + 1, z), ref unmanaged3).HasValue;
            }
            if (down || up || raycast) parse(x - 1, y, z, up, raycast, k);
            if(unmanaged != null)
                addPortal(origin, unmanaged);
            if(unmanaged2 != null)   addPortal(origin, unmanaged2);
            if(unmanaged3 != null)   addPortal(origin, unmanaged3);

            unmanaged = null; unmanaged2 = null; unmanaged3 = null;
            down = false; up = false;
            raycast = !raycastPoint(pos, getPos(x, y - 1, z - 1), ref unmanaged).HasValue;
            if (!raycast) {
                down = !raycastPoint(pos, getPos(x, y, z - 1), ref unmanaged2).HasValue;
                if (!down) up = !raycastPoint(pos, getPos(x, y + 1, z - 1), ref unmanaged3).HasValue;
            }
            if (down || up || raycast) parse(x, y, z - 1, up, raycast, k);
            if(unmanaged != null)
                addPortal(origin, unmanaged);
            if(unmanaged2 != null)   addPortal(origin, unmanaged2);
            if(unmanaged3 != null)   addPortal(origin, unmanaged3);

            unmanaged = null; unmanaged2 = null; unmanaged3 = null;
            up = false; down = false;
            raycast = !raycastPoint(pos, getPos(x + 1, y - 1, z + 1), ref unmanaged).HasValue;
            if (!raycast) {
                down = !raycastPoint(pos, getPos(x + 1, y, z + 1), ref unmanaged2).HasValue;
                if (!down) up = !raycastPoint(pos, getPos(x + 1, y + 1, z + 1), ref unmanaged3).HasValue;
            }
            if (down || up || raycast) parse(x + 1, y, z + 1, up, raycast, k);
            if(unmanaged != null)
                addPortal(origin, unmanaged);
            if(unmanaged2 != null)   addPortal(origin, unmanaged2);
            if(unmanaged3 != null)   addPortal(origin, unmanaged3);

            unmanaged = null; unmanaged2 = null; unmanaged3 = null;
            down = false; up = false;
            raycast = !raycastPoint(pos, getPos(x - 1, y - 1, z + 1), ref unmanaged).HasValue;
            if (!raycast) {
                down = !raycastPoint(pos, getPos(x - 1, y, z + 1), ref unmanaged2).HasValue;
                if (!down) up = !raycastPoint(pos, getPos(x - 1, y + 1, z + 1), ref unmanaged3).HasValue;
            }
            if (down || up || raycast) parse(x - 1, y, z + 1, up, raycast, k);
            if(unmanaged != null)
                addPortal(origin, unmanaged);
            if(unmanaged2 != null)   addPortal(origin, unmanaged2);
            if(unmanaged3 != null)   addPortal(origin, unmanaged3);

            unmanaged = null; unmanaged2 = null; unmanaged3 = null;
            down = false; up = false;
            raycast = !raycastPoint(pos, getPos(x - 1, y - 1, z - 1), ref unmanaged).HasValue;
            if (!raycast) {
                down = !raycastPoint(pos, getPos(x - 1, y, z - 1), ref unmanaged2).HasValue;
                if (!down) up = !raycastPoint(pos, getPos(x - 1, y + 1, z - 1), ref unmanaged3).HasValue;
            }
            if (down || up || raycast) parse(x - 1, y, z - 1, up, raycast, k);
            if(unmanaged != null)
                addPortal(origin, unmanaged);
            if(unmanaged2 != null)   addPortal(origin, unmanaged2);
            if(unmanaged3 != null)   addPortal(origin, unmanaged3);

            unmanaged = null; unmanaged2 = null; unmanaged3 = null;
            up = false; down = false;
            raycast = !raycastPoint(pos, getPos(x + 1, y - 1, z - 1), ref unmanaged).HasValue;
            if (!raycast) {
                down = !raycastPoint(pos, getPos(x + 1, y, z - 1), ref unmanaged2).HasValue;
                if (!down) up = !raycastPoint(pos, getPos(x + 1, y + 1, z - 1), ref unmanaged3).HasValue;
            }
            if (down || up || raycast) parse(x + 1, y, z - 1, up, raycast, k);
            if(unmanaged != null)
                addPortal(origin, unmanaged);
            if(unmanaged2 != null)   addPortal(origin, unmanaged2);
            if(unmanaged3 != null)   addPortal(origin, unmanaged3);

            return true;
        }

        /// <summary>
        /// Walks from obj up through its parents and, at each level, returns the first direct child
        /// that carries a Navmesh. Example: a collider C under parent P, where P also has a child N
        /// with a Navmesh, resolves to N. Falls back to rootNavmesh.
        /// </summary>
        public static Navmesh GetRootNavMesh(Transform obj) {
            for(Transform curTransform = obj; curTransform != null; curTransform = curTransform.parent)
                foreach(Transform child in curTransform) {
                    Navmesh found = child.GetComponent<Navmesh>();
                    if(found != null) return found;
                }

            return rootNavmesh;
        }

        /// <summary>
        /// Returns the hit point only when the hit lies inside this mesh's parent hierarchy (or
        /// anywhere, if it has no parent) and resolves to no Navmesh or to this one. A hit owned by
        /// another mesh returns null and reports that mesh through unmanaged; a miss returns null.
        /// </summary>
        public virtual Vector3? raycastPoint(Vector3 origin, Vector3 destination, ref Navmesh unmanaged) {
            unmanaged = null;
            Vector3 dir = destination - origin;
            Ray r = new Ray(origin, dir.normalized);
            RaycastHit hit;
			// Uses radius 0.1 and a length equal to the segment, so the cast can touch geometry up
			// to 0.1 to the side of the line.
			if (Physics.SphereCast (r, 0.1f, out hit, dir.magnitude, layers)) {
                Navmesh otherNavmesh = GetRootNavMesh(hit.transform);
                if (transform.parent == null || hit.transform.IsChildOf(transform.parent)) {
                    if (otherNavmesh == null || otherNavmesh == this) return hit.point;
                    else {
                        if (otherNavmesh != null) unmanaged = otherNavmesh;
                        else if(rootNavmesh != null) unmanaged = rootNavmesh;

                        return null;
                    }
                } else {
                    if (otherNavmesh != null) unmanaged = otherNavmesh;
                    else if(rootNavmesh != null) unmanaged = rootNavmesh;

                    return null;
                }
			} else
				return null;
        }

        /// <summary>
        /// Returns the lowest id not in the registry: with 0, 1 and 3 taken, it returns 2.
        /// </summary>
        uint getFreeId() {
            uint freeId = 0;
            while (true) {
                if (!dictionay.ContainsKey(freeId)) {
                    break;
                }
                freeId++;
            }
            return freeId;
        }

        public void OnMarker() { Object.Destroy(this); }

        /// <summary>
        /// Runs once. An unparented mesh becomes root unless a root already exists, in which case
        /// it only logs an error. A parented mesh with a root present is passed to the root's
        /// merge, and its game object is destroyed without registering. Any mesh that continues
        /// turns its renderer on and registers.
        /// </summary>
        public void Start() {
            if (started) return;
            started = true;
            if(transform.parent == null) {
                if(rootNavmesh != null) {
                    Debug.LogError("Root navmesh alredy present, please parent this navmesh");
                }
                else
                    rootNavmesh = this;
            } else if(rootNavmesh != null)
            {
                rootNavmesh.merge(this);
                rootNavmesh.meshRenderer.enable();
                Object.Destroy(gameObject);
                return;
            }

            meshRenderer.enabled = true;

            if (id == null)
                id = getFreeId();
            dictionay.Add(id.Value, this);
        }

        public void OnDestroy() {
            if (id != null)
                dictionay.Remove(id.Value);
            if (this == rootNavmesh)
                rootNavmesh = null;
        }
        public void Update() {
            if (generating)
                parsingLoop();
        }

        /// <summary>
        /// Undoes fillDynamicArea for the same pos, rot and size by revisiting the same sample
        /// points and lowering each hit cell's count. Entries are removed at zero, and cells
        /// without an entry are left alone, so stored counts never go below one.
        /// </summary>
        public void clearDynamicArea(Vector3 pos, Quaternion rot, Vector3 size) {
            for (float x = 0; x <= size.x; x += cellSize / 2)
                for (float y = 0; y <= size.y; y += cellHeight / 2)
                    for (float z = 0; z <= size.z; z += cellSize / 2) {
                        Vector3 tmp = pos;
                        tmp += rot * ((new Vector3(x, y, z) - size / 2));
                        Navmesh.Key k = getKey(tmp);
                        if (cells.ContainsKey(k))
                        {
                            if (dynamicLayer.ContainsKey(k))
                            {
                                --dynamicLayer[k];
                                if (dynamicLayer[k] <= 0) dynamicLayer.Remove(k);
                            }
                        }
                    }
        }

        /// <summary>
        /// Samples a box of the given size, centred on pos and turned by rot, every half step on
        /// each axis, and adds 1 per sample to each known cell, blocked ones included. Several
        /// samples can land in one cell. Example: size.x 1 with cellSize 1 gives x offsets -0.5, 0
        /// and 0.5.
        /// </summary>
        public void fillDynamicArea(Vector3 pos, Quaternion rot, Vector3 size) {
            for (float x = 0; x <= size.x; x += cellSize / 2)
                for (float y = 0; y <= size.y; y += cellHeight / 2)
                    for (float z = 0; z <= size.z; z += cellSize / 2) {
                        Vector3 tmp = pos;
                        tmp += rot * ((new Vector3(x, y, z) - size / 2));
                        Navmesh.Key k = getKey(tmp);
                        if (cells.ContainsKey(k))
                            if (dynamicLayer.ContainsKey(k))
                                ++dynamicLayer[k];
                            else
                                dynamicLayer.Add(k, 1);
                    }
        }
    }
}
