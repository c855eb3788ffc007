/*
 * Draws the navmesh graph in the editor as coloured line segments, one for each stored neighbour
 * link, grouped into Lines3D batches that are parented under the navmesh. enable rebuilds every
 * batch from cells, portals and cellTags, while disable and clear destroy the batches. Navmesh
 * calls enable again after generation finishes if the renderer is on.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BelnoTec.Pathfind.NavMesh {
    public class NavMeshRenderer {
        Navmesh navMesh;
        bool _enabled;
        Material material;
        List<Lines3D> lines = new List<Lines3D>();

        public NavMeshRenderer(Navmesh _navMesh) { navMesh = _navMesh; }

        /// <summary>
        /// Reading returns the flag; setting it to true rebuilds the lines even when they are
        /// already enabled.
        /// </summary>
        public bool enabled {
            get { return _enabled; }
            set {
                if (value)
                    enable();
                else
                    disable();
            }
        }

        public void enable() {
            // Outside the editor nothing is built and _enabled stays false.
            if (!Application.isEditor) return;
            if (_enabled) disable();
            _enabled = true;
            if (material == null)
                material = new Material(Shader.Find("JALVAVO/lineAlwaysTop"));

            Lines3D batch = new Lines3D();
            List<Vector3> linesToDraw = new List<Vector3>();
            List<Color32> color = new List<Color32>();
            foreach (Navmesh.Key k in navMesh.cells.Keys) {
                // The size check runs before each cell, so a batch can go past 1500 vertices by
                // that cell's links; each link adds two vertices.
                if (linesToDraw.Count > 1500) {
                    if (batch != null) {
                        batch.colors = color.ToArray();
                        batch.drawSingleLines(linesToDraw.ToArray());
                        batch.meshRenderer.material = material;
                    }
                    lines.Add(batch);
                    batch = new Lines3D();
                    linesToDraw = new List<Vector3>();
                    color = new List<Color32>();
                }
                // Blocked cells have a null list and draw nothing. Each link runs from the
                // neighbour to this cell, raised 0.02 units, with one colour per endpoint: red for
                // a portal cell, green for a tagged cell, otherwise grey-blue, all at 0.4 alpha.
                if (navMesh.cells[k] != null) {
                    foreach (Navmesh.Key o in navMesh.cells[k]) {
                        linesToDraw.Add(navMesh.getPos(o));
                        linesToDraw.Add(navMesh.getPos(k) + Vector3.up * 0.02f);
                        if (navMesh.portals.ContainsKey(o)) color.Add(new Color(1, 0, 0, 0.4f));
                        else if (navMesh.cellTags.ContainsKey(o)) color.Add(new Color(0, 1, 0, 0.4f));
                        else color.Add(new Color(0.5f, 0.5f, 0.7f, 0.4f));

                        if (navMesh.portals.ContainsKey(k)) color.Add(new Color(1, 0, 0, 0.4f));
                        else if (navMesh.cellTags.ContainsKey(k)) color.Add(new Color(0, 1, 0, 0.4f));
                        else color.Add(new Color(0.5f, 0.5f, 0.7f, 0.4f));
                    }
                }
            }

            if (batch != null) {
                batch.colors = color.ToArray();
                batch.drawSingleLines(linesToDraw.ToArray());
                if (batch.meshRenderer != null) batch.meshRenderer.material = material;
            }
            lines.Add(batch);
            // Layer and parent are set for every batch, including the last one, which is added
            // after the loop.
            foreach (Lines3D l in lines) {
                l.lineGameObject.layer = GameOptions.splinesLayer;
                l.lineGameObject.transform.parent = navMesh.transform;
            }
        }

        public void disable() { _enabled = false; clear(); }

        public void clear() {
            foreach (Lines3D l in lines)
                GameObject.Destroy(l.lineGameObject);
            lines.Clear();
        }
    }
}
