/*
 * Keeps the root navmesh's cells under this object's bounds counted as dynamically occupied, and
 * moves that mark whenever the object moves or turns. Awake measures the bounds once. Update
 * clears the previous area and fills the new one only when something changed. OnDestroy clears the
 * last area, and nothing happens while no root navmesh exists.
 */
using BelnoTec.Pathfind.NavMesh;
using UnityEngine;

public class DynamicNavmeshObject : MonoBehaviour{
    Vector3 oldPosition;
    Quaternion oldRotation;
    Bounds bounds;
    Vector3 offset;

    void Awake() {
        if (Navmesh.rootNavmesh == null)
            return;

        bounds = gameObject.CalculateBounds();
        bounds.size += new Vector3(Navmesh.rootNavmesh.cellSize, Navmesh.rootNavmesh.cellHeight, Navmesh.rootNavmesh.cellSize);
        // The centre is stored in local space so that it follows the object through later moves
        // and rotations.
        offset = transform.InverseTransformPoint(bounds.center);
    }

    void Update()
    {
        if(Navmesh.rootNavmesh == null)
            return;

        if(transform.TransformPoint(offset) != oldPosition || transform.rotation != oldRotation) {
            Navmesh.rootNavmesh.clearDynamicArea(oldPosition, oldRotation, bounds.size);

            Navmesh.rootNavmesh.fillDynamicArea(transform.TransformPoint(offset), transform.rotation, bounds.size);
        }

        oldPosition = transform.TransformPoint(offset);
        oldRotation = transform.rotation;
    }

    void OnDestroy() {
        if(Navmesh.rootNavmesh == null)
            return;

        Navmesh.rootNavmesh.clearDynamicArea(transform.TransformPoint(offset), transform.rotation, bounds.size);
    }
}
