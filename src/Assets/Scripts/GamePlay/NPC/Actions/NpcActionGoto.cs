/*
 * Moves the NPC along a navmesh path to its target, stopping once path points come within distance
 * of the end point. Start is refused when no navmesh encloses the NPC, the target is already
 * within distance, or the path request fails. Otherwise PathFinder.elaborate is stepped each frame
 * until it yields a path, which becomes a queue of walk points consumed in order. Stall and
 * overall timeouts end the action with failure.
 */
using BelnoTec.Pathfind.NavMesh;
using UnityEngine;

using System.Collections.Generic;

public class NpcActionGoto : CharacterController.Action
{
    public delegate void OnPathfindComplete(bool success);
    /// <summary>
    /// Receives true once a non-empty path has been turned into walk points, and false on stall,
    /// timeout or an empty path; it is not called on arrival.
    /// </summary>
    public OnPathfindComplete onPathfindComplete;

    public float distance;
    public float targetOffsetMul;

    private Navmesh navMesh;
    private PathFinder pathFinder;
    private Vector3? pathEndPoint;

    private LinkedList<WalkPoint> walkPoints = new LinkedList<WalkPoint>();
    private float pathfindStartTime;
    private float lastTimeoutTimeCheck;
    private Vector3 lastTimeoutPositionCheck;
    private float blockedTimeoutBuildupTime;
    private float pathfindBlockedMovementTimeout = 0.7f;
    private float pathfindNormalMovementTimeout = 3f;
    /// <summary>
    /// Stall check every 0.4 s: moving under 0.2*speed adds 0.4 s, and more than 0.7 s fails, which
    /// means two slow checks in a row. At speed 5 each check needs 1 unit of movement. The 3 s
    /// limit counts from the path request.
    /// </summary>
    private float pathfindMovementTimeoutCheckPeriod = 0.4f;

    /// <summary>
    /// The pathfind request runs here, so a failure keeps the action from starting at all.
    /// </summary>
    protected override bool _allowStartAction()
    {
        navMesh = Navmesh.GetRootNavMesh(controller.transform);
        if (navMesh == null)
        {
            return false;
        }

        return startPathfind();
    }

    protected override void _startAction()
    {
    }

    private bool startPathfind()
    {
        Vector3 position = this.npcController.target.getTarget(this.targetOffsetMul);
        Vector3 thisPosition = controller.transform.position;

        float startDistance;
        // Snaps the NPC's position to the nearest navmesh key; the target is snapped the same way
        // below.
        Navmesh.Key startKey = this.navMesh.findNearestKey(thisPosition, 3, out startDistance, null);

        Vector3? targetPosition = position;
        if (targetPosition == null)
        {
            this.pathEndPoint = null;
            return false;
        }

        // Already within distance, so there is nothing to do and starting is refused.
        if (Vector3.Distance(thisPosition, targetPosition.Value) <= this.distance)
        {
            this.pathEndPoint = null;
            return false;
        }

        this.pathFinder = new PathFinder(this.navMesh, this.controller);
        float targetDistance;
        Navmesh.Key targetKey = this.navMesh.findNearestKey(targetPosition.Value, 3, out targetDistance, pathFinder);
        // When the nearest key is more than 1 unit from the target, the NPC's target is moved onto
        // that key, while pathEndPoint keeps the original position.
        if (targetDistance > 1) this.npcController.target.setTarget(navMesh.getPos(targetKey), false);

        this.pathEndPoint = position;

        // Only requests the path; the search completes later through elaborate in _handleAction.
        if (!this.pathFinder.requestPath(startKey, targetKey))
        {
            this.pathFinder = null;
            this.pathEndPoint = null;
            return false;
        }

        pathfindStartTime = EvilTimer.time(0);

        return true;
    }


    protected override void _handleAction()
    {
        if (EvilTimer.time(0)>lastTimeoutTimeCheck+pathfindMovementTimeoutCheckPeriod)
        {
            lastTimeoutTimeCheck = EvilTimer.time(0);
            if (Vector3.Distance(controller.transform.position,lastTimeoutPositionCheck)< 0.5f * pathfindMovementTimeoutCheckPeriod * controller.currentSpeed)
            {
                this.blockedTimeoutBuildupTime += this.pathfindMovementTimeoutCheckPeriod;
            }
            else
            {
                this.blockedTimeoutBuildupTime = 0;
            }

            if (this.blockedTimeoutBuildupTime > this.pathfindBlockedMovementTimeout)
            {
                if (onPathfindComplete != null)
                {
                    onPathfindComplete(false);
                }
                finishAction(false);
                return;
            }

            lastTimeoutPositionCheck =controller.transform.position;
        }

        // Search time counts toward the 3 s limit as well as walking time.
        if (EvilTimer.time(0)> pathfindStartTime+ this.pathfindNormalMovementTimeout || !pathEndPoint.HasValue)
        {
            if (onPathfindComplete != null)
            {
                onPathfindComplete(false);
            }
            finishAction(false);
            return; 
        }

        if (this.pathFinder != null)
        {
            // Returns null while the search is still running, and the action waits without moving
            // until then.
            PathFinder.Path path = this.pathFinder.elaborate();
            if (path != null)
            {
                this.pathFinder = null;
                if (path.nodes.Count == 0)
                {
                    if (onPathfindComplete != null)
                    {
                        onPathfindComplete(false);
                    }
                    finishAction(false);
                    return;
                }
                walkPoints.Clear();
                // Points are taken in order until the first one within distance of the end point.
                // For example, with distance 2, points are kept until one falls under 2 units from
                // the end.
                foreach (var pathPoint in path.getPoints(false, Space.World))
                {
                    //la differenza è tra la posizione del punto corrente e raggio aggro del personaggio
                    if (Vector3.Distance(pathEndPoint.Value, pathPoint) < distance)
                    {
                        break;
                    }

                    walkPoints.AddLast(new WalkPoint(pathPoint));
                }

                // With zero distance no point is cut, and the exact end point is appended so the
                // NPC finishes on it rather than on the last mesh point.
                if (distance==0)
                {
                    walkPoints.AddLast(new WalkPoint(pathEndPoint.Value));
                }
                if (onPathfindComplete != null)
                {
                    onPathfindComplete(true);
                }
            }
        }
        // An empty queue while still searching means wait. An empty queue after the search,
        // because every point was within distance, means the NPC is already close enough.
        if (walkPoints.Count == 0)
        {
            if (this.pathFinder == null)
            {
                finishAction(true);
            }
            return;
        }


        Vector3 fromPoint = controller.transform.position;
        Vector3 targetPoint = walkPoints.First.Value.point;

        // Steering and arrival use only the horizontal plane.
        fromPoint.y = 0;
        targetPoint.y = 0;

        Vector3 direction = (targetPoint - fromPoint).normalized;
        controller.move(direction.x, direction.z);

        Vector3 actualPosition = controller.transform.position;
        actualPosition.y = 0;

        // The arrival radius is 0.25; reaching the last point ends the action with success.
        if ((actualPosition - targetPoint).magnitude < 0.25f)
        {
            if (walkPoints.Count <= 1)
            {
                walkPoints.Clear();
                finishAction(true);
                return;
            }
            else
            {
                walkPoints.RemoveFirst();
            }
        }

        npcController.setDirectionToFaceTarget();
    }

    /// <summary>
    /// Queue entry for one path point; the flag defaults to true.
    /// </summary>
    private class WalkPoint
    {
        public Vector3 point;
        public bool origialPath = true;

        public WalkPoint(Vector3 p, bool or = true)
        {
            point = p;
            origialPath = or;
        }
    }
}
