/*
 * Turns a mouse drag on a Gizmo's handles into moves or turns of the gizmo's object and its
 * targets. OnMouseDown raycasts the gizmo layer and maps the hit handle's name to an axis index
 * through Gizmo.axisNames. It then builds the plane to drag on and records the start point and
 * each dragged transform's start position and rotation. While the left button stays down, Update
 * recomputes every pose from those starts, so the steps of a drag don't pile up. An axis of -1
 * means no drag is under way.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTec.Utils
{
    /// <summary>
    /// Drags a Gizmo: the click picks the axis under the mouse, then, while the button is held, the targets
    /// slide along that axis or turn around it.
    ///</summary>

    public class GizmoHandle : MonoBehaviour
    {
        public Gizmo gizmo;

        int axis = -1;
        Vector3 origin;
        Vector3 direction;
        Plane plane;
        Vector3 startPoint;
        List<Transform> dragged = new List<Transform>();
        List<Vector3> startPositions = new List<Vector3>();
        List<Quaternion> startRotations = new List<Quaternion>();

        public void OnMouseDown()
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (!Physics.Raycast(ray, out hit, 10000f, 1 << GameOptions.gizmoLayer))
                return;
            axis = System.Array.IndexOf(Gizmo.axisNames, hit.collider.name);
            if (axis < 0)
                return;

            origin = gizmo.transform.position;
            Vector3 a = Vector3.zero;
            a[axis] = 1;
            direction = gizmo.axesRotation * a;
            if (gizmo.mode == GizmoMode.Position)
            {
                // the plane through the axis that faces the camera most
                Vector3 normal = Vector3.Cross(direction, Vector3.Cross(ray.direction, direction));
                // Looking straight down the axis makes the normal vanish, so the view ray stands
                // in for it.
                if (normal.sqrMagnitude < 0.0001f)
                    normal = ray.direction;
                plane = new Plane(normal.normalized, origin);
            }
            else
            {
                // Rotating uses the plane across the axis, so the mouse point circles round the
                // origin.
                plane = new Plane(direction, origin);
            }
            if (!pointOnPlane(out startPoint))
            {
                axis = -1;
                return;
            }

            // The gizmo itself is always entry 0, which is the start position that snap works from
            // in Update.
            dragged.Clear();
            dragged.Add(gizmo.transform);
            dragged.AddRange(gizmo.targets);
            startPositions.Clear();
            startRotations.Clear();
            foreach (Transform t in dragged)
            {
                startPositions.Add(t.position);
                startRotations.Add(t.rotation);
            }
        }

        bool pointOnPlane(out Vector3 point)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            float enter;
            point = Vector3.zero;
            if (!plane.Raycast(ray, out enter))
                return false;
            point = ray.GetPoint(enter);
            return true;
        }

        void Update()
        {
            if (axis < 0 || gizmo == null)
                return;
            if (!Input.GetMouseButton(0))
            {
                axis = -1;
                return;
            }
            Vector3 point;
            if (!pointOnPlane(out point))
                return;

            if (gizmo.mode == GizmoMode.Position)
            {
                Vector3 offset = direction * Vector3.Dot(point - startPoint, direction);
                // Only the gizmo's own position is snapped. The same snapped offset then moves
                // every target, so they keep their spacing.
                offset = gizmo.snap(startPositions[0] + offset) - startPositions[0];
                for (int i = 0; i < dragged.Count; i++)
                {
                    if (dragged[i] != null)
                        dragged[i].position = startPositions[i] + offset;
                }
            }
            else
            {
                Vector3 from = startPoint - origin;
                Vector3 to = point - origin;
                // Vector3.Angle is unsigned, from 0 to 180. The cross product against the axis
                // gives the sign: from (1,0,0) to (0,0,1) about up, the cross is (0,-1,0), so the
                // angle is -90, and AngleAxis(-90, up) turns (1,0,0) onto (0,0,1).
                float angle = Vector3.Angle(from, to);
                if (Vector3.Dot(Vector3.Cross(from, to), direction) < 0)
                    angle = -angle;
                Quaternion turn = Quaternion.AngleAxis(angle, direction);
                for (int i = 0; i < dragged.Count; i++)
                {
                    if (dragged[i] == null)
                        continue;
                    // Each object swings round the gizmo origin and turns by the same amount, so
                    // it keeps its place relative to the pivot.
                    dragged[i].position = origin + turn * (startPositions[i] - origin);
                    dragged[i].rotation = turn * startRotations[i];
                }
            }
        }
    }
}
