using System.Collections.Generic;
using UnityEngine;

namespace BelnoTec.Pathfind.NavMesh
{
    // A* search over the cells of a navmesh for an actor, a slice at a time: requestPath sets it up,
    // elaborate goes on with it (call it every frame) and hands back the path once the search is over.
    // A cell is walkable when it is in the navmesh, free of dynamic objects, and none of its materials
    // weighs zero for the actor; a material's weight divides the cost of stepping on the cell.
    public class PathFinder
    {
        public class Path
        {
            public List<Navmesh.Key> nodes = new List<Navmesh.Key>();
            Navmesh navmesh;

            public Path(Navmesh navmesh)
            {
                this.navmesh = navmesh;
            }

            // The positions of the path's cells, from the start cell on (or the one after it).
            public List<Vector3> getPoints(bool includeStart, Space space)
            {
                List<Vector3> points = new List<Vector3>();
                for (int i = includeStart ? 0 : 1; i < nodes.Count; i++)
                {
                    Vector3 p = navmesh.getPos(nodes[i]);
                    points.Add(space == Space.World ? p : navmesh.transform.InverseTransformPoint(p));
                }
                return points;
            }
        }

        /// <summary>
        /// At most this many queue entries are taken off per call to elaborate; a larger value ends
        /// a search in fewer frames but costs more in each.
        /// </summary>
        public int nodesPerStep = 256;

        Navmesh navmesh;
        IPathfindActor actor;
        Navmesh.Key target;
        bool searching;
        /// <summary>
        /// A cell can be queued several times with different priorities, since a cheaper route just
        /// enqueues it again; the older entries are dropped when they come out.
        /// </summary>
        PriorityQueue<Navmesh.Key, float> open = new PriorityQueue<Navmesh.Key, float>();
        HashSet<Navmesh.Key> closed = new HashSet<Navmesh.Key>();
        Dictionary<Navmesh.Key, float> costs = new Dictionary<Navmesh.Key, float>();
        Dictionary<Navmesh.Key, Navmesh.Key> cameFrom = new Dictionary<Navmesh.Key, Navmesh.Key>();

        public PathFinder(Navmesh navmesh, IPathfindActor actor)
        {
            this.navmesh = navmesh;
            this.actor = actor;
        }

        public bool walkableNode(Navmesh.Key k)
        {
            return navmesh.getAdjacents(k) != null && navmesh.getDynamicLayer(k) <= 0 && weight(k) > 0;
        }

        float weight(Navmesh.Key k)
        {
            float w = 1f;
            List<int> tags;
            if (actor != null && navmesh.cellTags.TryGetValue(k, out tags))
                foreach (int tag in tags)
                    w *= actor.getMaterialWeightMul(tag);
            return w;
        }

        // Starts a search; false when either end is not a cell one can stand on.
        public bool requestPath(Navmesh.Key start, Navmesh.Key target)
        {
            // Everything is cleared before the checks, so a refused request leaves nothing of the
            // previous search behind.
            open.Clear();
            closed.Clear();
            costs.Clear();
            cameFrom.Clear();
            searching = false;
            // The start only has to be in the navmesh; unlike the target, it may hold dynamic
            // objects or a zero-weight material, so an actor can still leave the cell it stands
            // on.
            if (navmesh.getAdjacents(start) == null || !walkableNode(target))
                return false;
            this.target = target;
            costs[start] = 0;
            open.Enqueue(start, heuristic(start));
            searching = true;
            return true;
        }

        float heuristic(Navmesh.Key k)
        {
            return Vector3.Distance(navmesh.getPos(k), navmesh.getPos(target));
        }

        // Null while the search goes on; then the path, with no nodes when there is none.
        public Path elaborate()
        {
            // With no search under way this is an empty path, never null, so a caller waiting for
            // a non-null result does not wait forever.
            if (!searching)
                return new Path(navmesh);
            for (int n = 0; n < nodesPerStep; n++)
            {
                if (open.Count == 0)
                    return finish(false);
                Navmesh.Key current = open.Dequeue();
                // A cell already closed was expanded through a cheaper entry; this one is
                // outdated.
                if (!closed.Add(current))
                    continue;
                if (current == target)
                    return finish(true);
                foreach (Navmesh.Key next in navmesh.getAdjacents(current))
                {
                    if (closed.Contains(next) || !walkableNode(next))
                        continue;
                    // Example: a step of 2 units onto a cell of weight 0.5 costs 4, onto one of
                    // weight 2 costs 1. The weight is above zero here because walkableNode was
                    // checked.
                    float cost = costs[current] + Vector3.Distance(navmesh.getPos(current), navmesh.getPos(next)) / weight(next);
                    float known;
                    if (costs.TryGetValue(next, out known) && known <= cost)
                        continue;
                    costs[next] = cost;
                    cameFrom[next] = current;
                    open.Enqueue(next, cost + heuristic(next));
                }
            }
            return null;
        }

        Path finish(bool found)
        {
            searching = false;
            Path path = new Path(navmesh);
            if (found)
            {
                Navmesh.Key k = target;
                path.nodes.Add(k);
                // The start has no cameFrom entry, so the walk ends on it; reversing puts the
                // start first and the target last.
                while (cameFrom.TryGetValue(k, out k))
                    path.nodes.Add(k);
                path.nodes.Reverse();
            }
            return path;
        }
    }
}
