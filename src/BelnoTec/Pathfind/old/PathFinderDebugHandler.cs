/*
 * Callback that reports a node a path search visits, with its costs.
 */
namespace BelnoTec.Pathfind.old
{
    public delegate void PathFinderDebugHandler(int fromX, int fromY, int x, int y, PathFinderNodeType type, int totalCost, int cost);
}
