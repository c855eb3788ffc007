/*
 * Lets an actor supply a weight multiplier for each material number.
 */
using UnityEngine;

using BelnoTec.Utils;

namespace BelnoTec.Pathfind.NavMesh
{
    public interface IPathfindActor
    {
        float getMaterialWeightMul(int material);
    }
}
