/*
 * Draws a ribbon behind a set of points by keeping their positions for the last historyLen frames
 * and stitching consecutive frames into a mesh. Each frame the history shifts, and the newest
 * sample stores local positions together with the current local-to-world matrix. Every sample is
 * then pulled toward the convergence height according to its age on each point's curve. The mesh
 * lives on a separate object placed at the world origin, so its vertices are world positions.
 */
using UnityEngine;
using System.Collections.Generic;

public class EvilTrail : MonoBehaviour
{

    //serializable
    public EvilTrailPoint[] points;//trust unity
    public int historyLen = 10;
    public Transform convergencePoint;
    public Material material;

    //hidden
    State[] history;

    GameObject dummy;
    MeshFilter meshFilter;
    MeshRenderer meshRenderer;
    Mesh mesh;

    void Start()
    {
        history = new State[historyLen];

        dummy = new GameObject();
        dummy.transform.position = Vector3.zero;
        meshFilter = dummy.AddComponent<MeshFilter>();
        meshRenderer = dummy.AddComponent<MeshRenderer>();

        meshRenderer.sharedMaterial = material;

        mesh = new Mesh();
        mesh.MarkDynamic();

        meshFilter.sharedMesh = mesh;

        foreach (EvilTrailPoint e in points)
        {
            // deltaY is the height above the convergence point; with a curve value of 1, a sample
            // drops fully to that height.
            e.deltaY = e.transform.localPosition.y - convergencePoint.localPosition.y;
        }
    }

    void Update()
    {
        for (int i = historyLen - 1; i > 0; i--)
        {
            history[i] = history[i - 1];
        }
        int j2 = 0;
        Vector3[] v = new Vector3[points.Length];
        foreach (EvilTrailPoint e in points)
        {
            v[j2] = e.transform.localPosition;
            j2++;
        }
        // Positions are local to this transform and converted with the matrix recorded for that
        // frame, so old samples stay where they were in the world.
        history[0]= new State(v, transform.localToWorldMatrix);

        for (int i = historyLen - 1; i >= 0; i--)
        {
            if (history[i] == null)
            {
                continue;
            }
            for (int j = 0; j < history[i].positions.Length; j++)
            {
                // Age fraction: with historyLen 10, the sample at index 5 uses curve time 0.5, and
                // the newest uses 0.
                float x = (float)i/(float)historyLen;
                    history[i].positions[j] = history[i].lToW.MultiplyPoint(history[i].startPositions[j] - new Vector3(0,points[j].convergenceCurve.Evaluate(x) * points[j].deltaY,0));
            }
        }
        List<Vector3> vertices = new List<Vector3>();
        List<int> toi = new List<int>();
        int index = 0;
        // Each pair of neighbouring samples and points becomes a quad of two triangles with six
        // unshared vertices. A full history of 10 with 4 points therefore gives 9*3*6 = 162
        // vertices; stitching stops at the first empty sample.
        for (int i = 0; i < history.Length-1; i++)
        {
            for (int j = 0; j < points.Length-1; j++)
            {
                if (history[i + 1] == null)
                {
                    break;
                }

                vertices.Add(history[i].positions[j]);
                vertices.Add(history[i + 1].positions[j]);
                vertices.Add(history[i].positions[j + 1]);
                vertices.Add(history[i + 1].positions[j]);
                vertices.Add(history[i + 1].positions[j + 1]);
                vertices.Add(history[i].positions[j + 1]);

                toi.Add(index++);
                toi.Add(index++);
                toi.Add(index++);
                toi.Add(index++);
                toi.Add(index++);
                toi.Add(index++);
            }
        }

        mesh.vertices = vertices.ToArray();
        mesh.SetIndices(toi.ToArray(),MeshTopology.Triangles,0);

    }

    void OnDestroy()
    {
        Destroy(mesh);
    }

    class State
    {
        /// <summary>
        /// startPositions is an untouched copy, while positions shares the captured array and is
        /// rewritten every frame.
        /// </summary>
        public Vector3[] startPositions;
        public Vector3[] positions;
        public Matrix4x4 lToW;

        public State(Vector3[] _positions,Matrix4x4 _lToW)
        {
            startPositions = (Vector3[])_positions.Clone();
            positions = _positions;
            lToW = _lToW;
        }
    }
}
