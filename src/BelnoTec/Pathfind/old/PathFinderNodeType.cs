/*
 * Node roles for debug reporting; each value is a separate bit.
 */
namespace BelnoTec.Pathfind.old
{
    public enum PathFinderNodeType
    {
        Start = 1,
        End = 2,
        Open = 4,
        Close = 8,
        Current = 16,
        Path = 32
    }
}
