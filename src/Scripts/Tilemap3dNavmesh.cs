/*
 * Generates a grid navmesh over 3D tile terrain with a depth-first flood fill. generate snaps the
 * object onto the grid just above the ground under it, seeds one point and calls parsingLoop,
 * which pops points from toParse until it is empty. scanPosition stores each ground-snapped key in
 * cells: null if blocked, or a list of linked keys otherwise. It tags the key with tile material
 * hashes and pushes the horizontal neighbours that checkWalkable accepts. checkWalkable tests a
 * move as three sub-steps against slope and character collision checks. findNearestKey and merge
 * read and fill the same cells map.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelnoTec.Pathfind.NavMesh;


public class Tilemap3dNavmesh : Navmesh
{
    /// <summary>
    /// Equality compares only the coordinates of key; origin is ignored.
    /// </summary>
    [System.Serializable]
    private struct ParsingPoint
    {
        public Key key;
        public Key origin;

        public override bool Equals(object obj)
        {
            return this == (ParsingPoint)obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static bool operator ==(ParsingPoint c1, ParsingPoint c2)
        {
            return (c1.key.x == c2.key.x) && (c1.key.y == c2.key.y) && (c1.key.z == c2.key.z);
        }

        public static bool operator !=(ParsingPoint c1, ParsingPoint c2)
        {
            return !((c1.key.x == c2.key.x) && (c1.key.y == c2.key.y) && (c1.key.z == c2.key.z));
        }
    }

    /// <summary>
    /// Points are popped in LIFO order, so the fill runs depth first. A pushed point may already be
    /// in cells; scanPosition handles that case by adding links instead of rescanning.
    /// </summary>
    private Stack<ParsingPoint> toParse = new Stack<ParsingPoint>();

    public override void onSave()
    {
        generate();
    }
    public override void generate()
    {
        layers = GameOptions.Self.characterMovementMask;
        Navmesh unmanaged = null;
        // raycastPoint returns null when nothing lies within 50 units above or below the object,
        // and .Value then throws InvalidOperationException. Ground must exist in that range.
        Vector3 initPos = raycastPoint(transform.position + Vector3.up * 50, transform.position + Vector3.down * 50, ref unmanaged).Value;
        // The position is snapped to the 1-unit grid, then moved half a unit in x and z to the
        // tile centre. Its height is set 0.4 above the ground hit.
        Vector3 meshPos = transform.position.SnapToGrid(1f, default(Vector3), default(Vector3?)) + new Vector3(.5f, 0, .5f);
        meshPos.y = initPos.y + .4f;
        transform.position = meshPos;
        // parsingLoop uses startTime for its completion log.
        startTime = Time.time;
        clear();

        generating = true;
        
        Vector3 pos = transform.position;
        
        Vector3 cPoint = raycastPoint(pos, pos - Vector3.up * 100, ref unmanaged).Value;
        Key key = snapToGround(getKey(cPoint));
        // parse snaps the key to ground again, so this extra level only survives when the downward
        // ray in snapToGround misses.
        key.y += 1;
        parse(key.x, key.y, key.z, key);

      

        parsingLoop();
    }

    public override Key findNearestKey(Vector3 pos, int range, out float nearestFoundRange, PathFinder pathFinder = null)
    {
        // range*2 acts as the upper bound for accepted distances.
        nearestFoundRange = range*2;
        
        if (cells.ContainsKey(getKey(pos)))
        {
            if (cells[getKey(pos)] != null)
            {
                nearestFoundRange = 0;
                return getKey(pos);
            }
        }

        Key? result = null;
        // Scans a cube of (2*range+1)^3 offsets; range 2 gives 125 probes. Note that y comes from
        // k and z from j. Each probe is snapped to ground. The nearest probe is kept if its cell
        // is non-null, its dynamicLayer value is zero or absent, and pathFinder (if given) accepts
        // it. Distance is measured from the unsnapped probe point p.
        for(int i = 0; i <= range*2;  i++)
        {
            for (int j = 0; j <= range*2; j++)
            {
                for (int k = 0; k <= range*2; k++)
                {
                    int x = i -  range;
                    int y = k - range;
                    int z = j - range;

                    Vector3 p = pos + new Vector3(cellSize * x, cellHeight * y, cellSize * z);
                    Key nk = getKey(p);
                    nk = snapToGround(nk);
                    if (!cells.ContainsKey(nk))
                        continue;
                    if (cells[nk] == null)
                        continue;
                    if (dynamicLayer.ContainsKey(nk) && dynamicLayer[nk] != 0)
                        continue;
                    if(Vector3.Distance(p, pos) >= nearestFoundRange)
                        continue;
                    if (pathFinder != null && !pathFinder.walkableNode(nk))
                        continue;

                    nearestFoundRange = Vector3.Distance(p, pos);
                    result = nk;
                }
            }
        }

        if (result.HasValue)
        {
           
            return result.Value;
        }
        Debug.LogError("no key found at pos: " + pos);
        // The fallback key is returned even when cells has no entry for it.
        return snapToGround(getKey(pos));
    }
    protected override void parsingLoop()
    {
        // looped counts pops. The completion branch runs only on a call that finds the stack
        // already empty.
        int looped = 0;
        while (toParse.Count > 0)
        {
            looped++;
            ParsingPoint p = toParse.Pop();
            scanPosition(p.key.x, p.key.y, p.key.z, p.origin);
        }
        if(looped == 0)
        {
            generating = false;
            Debug.Log("completed in " + (Time.time - startTime));
            if (meshRenderer.enabled)
                meshRenderer.enable();
            
        }
            

        return;
    }
    public Key snapToGround(Key k)
    {
        
        // The ray starts 50 units above level 0 of the key's column and is 100 units long. The
        // first surface hit from above sets y, so the topmost surface in the column wins. On a
        // miss, y stays unchanged.
        Ray ray = new Ray(getPos(k.x, 0, k.z) + Vector3.up * 50, Vector3.down);

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 100f,(int) layers))
        {
           k.y = getKey(hit.point).y;
        }

        
        return k;
    }
    public Vector3 snapToGround(Vector3 p)
    {
        Vector3 pp = p;
        Ray ray = new Ray(p + Vector3.up * 50, Vector3.down);

        RaycastHit hit;
        // A sphere cast of radius 0.25 can hit a point off the vertical axis near edges. On a
        // miss, p is returned unchanged.
        if (Physics.SphereCast(ray, 0.25f, out hit,  100f, (int)layers))
        {
            pp.y = hit.point.y;
        }
        return pp;
    }
    private void parse(int x, int y, int z, Key origin)
    {
        ParsingPoint p;
        p.key.x = x;
        p.key.y = y;
        p.key.z = z;
        // Keys are snapped before being pushed, so neighbours one step up or down resolve to their
        // surface level.
        p.key = snapToGround(p.key);
        p.origin = origin;
        toParse.Push(p);
    }
    bool scanPosition(int x, int y, int z, Key origin)
    {
        Key k;
        k.x = x;
        k.y = y;
        k.z = z;
        k = snapToGround(k);
        if (cells.ContainsKey(k))
        {
            
            // A key that was already scanned is not scanned again. If it is walkable, origin and k
            // are linked both ways. Each revisit appends again, so a list can hold the same key
            // more than once.
            List<Key> connections = cells[k];
            if (connections != null)
            {
                connections.Add(origin);
                cells[origin].Add(k);
            }

            return true;
        }


        Vector3 pos = getPos(x, y, z);
        
        // Both ends lie in the same column, so after ground snapping this tests whether a
        // character fits at the cell's own ground point.
        bool canMove = checkWalkable(pos, pos - Vector3.up * cellSize);
        
        if (!canMove)
        {
           // A null entry marks a scanned, blocked key so it is never rescanned.
           cells.Add(k, null);
            return false;    
        }
        
        List<Key> newConnections = new List<Key>();
        newConnections.Add(origin);
        cells.Add(k, newConnections);
        if (cells.ContainsKey(origin))
        {
            // The origin may have been stored as null; it gets a list here so the back link can be
            // added.
            if(cells[origin] == null)
                cells[origin] = new List<Key>();
            cells[origin].Add(k);
        }
            
        List<int> tags = new List<int>();
        var tiles3d = TileMap3dManager.Self.getTiles(Mathf.FloorToInt(pos.x), Mathf.FloorToInt(pos.z), null);
        if (tiles3d != null)
        {
            foreach (var tile in tiles3d)
            {
                if (!string.IsNullOrEmpty(tile.material))
                {
                    // Material names are stored as string hash codes, matching the keys of
                    // TilesMaterialManager.allMaterialsHash.
                    tags.Add(tile.material.GetHashCode());
                }
               
            }
        }
        if (tags.Count > 0)
        {
            cellTags.Add(k, tags);
        }

        // The neighbours are pushed in the order +x, +z, -x, -z, so -z is scanned first.
        if (checkWalkable(pos, getPos(x + 1, y, z)))
            parse(x + 1, y, z, k);
        if (checkWalkable(pos, getPos(x, y, z + 1)))
            parse(x, y, z + 1, k);
        if (checkWalkable(pos, getPos(x - 1, y, z)))
            parse(x - 1, y, z, k);
        if (checkWalkable(pos, getPos(x, y, z - 1)))
            parse(x, y, z - 1, k);
        
        return true;
    }

    public bool checkWalkable(Vector3 origin, Vector3 destination)
    {
        // Both ends are snapped to ground cells and ordered lowest first, so the result does not
        // depend on direction.
        origin = getPos(snapToGround(getKey(origin)));
        destination = getPos(snapToGround(getKey(destination)));

        if(origin.y > destination.y)
        {
            Vector3 b = origin;
            origin = destination;
            destination = b;
        }
        if(Mathf.Abs(origin.y - destination.y) > 1)
        {
            return false;
        }

        // Example: a rise from y 0 to y 0.9 is split into sub-steps 0–0.3, 0.3–0.6 and 0.6–0.9,
        // and each is passed to _checkWalkable.
        int steps = 3;
        for(int i = 0; i < steps; ++i)
        {
            float lastIndex = i / (float)steps;
            float currentIndex = (i + 1) / (float)steps;
            Vector3 or = Vector3.Lerp(origin, destination, lastIndex);
        
            Vector3 des = Vector3.Lerp(origin, destination, currentIndex);
            

            if (!_checkWalkable(or, des))
                return false;
        }
        return true;
    }
    public bool _checkWalkable(Vector3 origin, Vector3 destination)
    {

        origin = snapToGround(origin);
        destination = snapToGround(destination);


        // The sine of the maximum angle is compared with the absolute height change, not with a
        // slope. A maxWalkAngle of 45 gives about 0.707, so a sub-step rising 0.707 or more fails.
        if (Mathf.Abs(destination.y - origin.y) >= Mathf.Sin(GameOptions.Self.maxWalkAngle*Mathf.Deg2Rad))
        {
            return false;
        }


        Vector3 pla;
        Vector3 pl;


        // A character of radius 0.5 must fit at both ends, and the move between them must pass
        // checkPosCollisions. The out values are discarded.
        return CharacterController.checkPosition(origin, 0.5f) && CharacterController.checkPosition(destination, 0.5f) && CharacterController.checkPosCollisions(destination, origin, out pla, out pl);
    }
  
   
    public override Vector3? raycastPoint(Vector3 origin, Vector3 destination, ref Navmesh unmanaged)
    {
        // This navmesh always reports unmanaged as null and returns null on a miss.
        unmanaged = null;
        Vector3 direction = destination - origin;

        Ray ray = new Ray(origin, direction.normalized);

        RaycastHit hit;
        
        if (Physics.SphereCast(ray, 0.25f, out hit, direction.magnitude, (int) layers))
        {
            
            return hit.point;
        }
        return null;
    }


    public override void merge(Navmesh other)
    {
        foreach (Key k in other.cells.Keys)
        {
            // Keys are converted through world positions, so meshes with different cell layouts
            // can be merged.
            Key tk = getKey(other.getPos(k));
            // Keys already present are kept as they are. Blocked (null) cells from other are not
            // copied.
            if (!cells.ContainsKey(tk))
            {
                if (other.cells[k] == null)
                    continue;

                List<Key> newList = new List<Key>(other.cells[k]);
                for (int i = 0; i < newList.Count; ++i)
                {
                    newList[i] = getKey(other.getPos(newList[i]));
                }
                cells.Add(tk, newList);
                if (other.cellTags.ContainsKey(k))
                {
                    // The same tag list instance from other is stored, not a copy.
                    cellTags.Add(tk, other.cellTags[k]);
                }
            }
        }
    }
}
