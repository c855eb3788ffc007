using System.Collections.Generic;
using UnityEngine;

namespace BelnoTec.Utils
{
    /// <summary>
    /// The editor's move/rotate handles on the selected objects. The handles (gizmoObj) are an object of their
    /// own on the gizmo layer, kept on the target every frame; its GizmoHandle drags the targets.
    ///</summary>

    public class Gizmo : MonoBehaviour
    {
        public static readonly string[] axisNames = new string[] { "GizmoX", "GizmoY", "GizmoZ" };

        public bool localSpace = true;
        public GameObject gizmoObj;
        public GizmoMode mode = GizmoMode.Position;
        public EditorGrid grid;

        // the objects moved with this one (the rest of the selection)
        public List<Transform> targets = new List<Transform>();

        public void setType(GizmoMode _mode)
        {
            if (mode == _mode)
                return;
            mode = _mode;
            if (gizmoObj != null)
            {
                removeGizmo();
                addGizmo();
            }
        }

        public void addTarget(Transform target)
        {
            if (!targets.Contains(target))
                targets.Add(target);
        }

        public void setGrid(EditorGrid _grid)
        {
            grid = _grid;
        }

        // three handles, one along each axis: long bars to move, flat plates across the axis to rotate
        public static GameObject buildAxes(string name, GizmoMode mode)
        {
            GameObject axes = new GameObject(name);
            axes.layer = GameOptions.gizmoLayer;
            for (int i = 0; i < 3; i++)
            {
                GameObject handle = GameObject.CreatePrimitive(PrimitiveType.Cube);
                handle.name = axisNames[i];
                handle.layer = GameOptions.gizmoLayer;
                handle.transform.parent = axes.transform;
                Vector3 size = Vector3.one * (mode == GizmoMode.Position ? 0.1f : 1.5f);
                Vector3 position = Vector3.zero;
                if (mode == GizmoMode.Position)
                {
                    size[i] = 1f;
                    position[i] = 0.5f;
                }
                else
                {
                    size[i] = 0.05f;
                }
                handle.transform.localScale = size;
                handle.transform.localPosition = position;
            }
            return axes;
        }

        public void addGizmo()
        {
            if (gizmoObj != null)
                return;
            gizmoObj = buildAxes("Gizmo", mode);
            gizmoObj.AddComponent<ScaleToCameraDistance>();
            gizmoObj.AddComponent<GizmoHandle>().gizmo = this;
            LateUpdate();
        }

        public void removeGizmo()
        {
            if (gizmoObj == null)
                return;
            Destroy(gizmoObj);
            gizmoObj = null;
        }

        public Quaternion axesRotation
        {
            get { return localSpace ? transform.rotation : Quaternion.identity; }
        }

        void LateUpdate()
        {
            if (gizmoObj == null)
                return;
            gizmoObj.transform.position = transform.position;
            gizmoObj.transform.rotation = axesRotation;
        }

        // a position on the editor's grid, when the grid is on
        public Vector3 snap(Vector3 position)
        {
            if (grid == null || grid.cellWidth <= 0)
                return position;
            Vector3 local = grid.inverseTransformPosition(position);
            local = Vector3Extension.SnapToGrid(local, grid.cellWidth, grid.offset, new Vector3(1, 0, 1));
            return grid.transformPosition(local);
        }
    }
}
