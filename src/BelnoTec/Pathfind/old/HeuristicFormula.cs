/*
 * Selects which distance estimate a path search uses, numbered from 1.
 */
namespace BelnoTec.Pathfind.old
{
    public enum HeuristicFormula
    {
        Manhattan = 1,
        MaxDXDY = 2,
        DiagonalShortCut = 3,
        Euclidean = 4,
        EuclideanNoSQR = 5,
        Custom1 = 6
    }
}
