/*
 * Draws one square per grid coordinate as a single dynamic quad-topology mesh. Start creates the
 * mesh and binds it and the material to this object's MeshFilter and Renderer; rebuild then
 * replaces the geometry from a coordinate array.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer), typeof(MeshFilter))]
public class QuadsRenderer : MonoBehaviour
{
    private Mesh mesh;
    public Material material;
    public float quadSize = 1f;
    public Quaternion rotation = Quaternion.identity;
    public Vector3 offset = Vector3.zero;

    void Start()
    {
        mesh = new Mesh();
        mesh.MarkDynamic();
        GetComponent<MeshFilter>().sharedMesh = mesh;
        GetComponent<Renderer>().sharedMaterial = material;
    }


    public void rebuild(Tile3dBehaviour.Coord[] positions)
    {
        // Four vertices per position, with indices that simply count up, because each quad owns
        // its own corners.
        var quads = new Vector3[positions.Length * 4];
        int[] indicies = new int[positions.Length * 4];
        
        int index = 0;
        foreach(var position in positions)
        {
            Vector3 posF = (Vector3)position;
            // Corners go (0,0), (s,0), (s,s), (0,s) in the local XY plane, shifted by position
            // times quadSize, rotated about the origin and then offset. With quadSize 2 and
            // position (1,0,3), the corners before rotation are (2,0,6), (4,0,6), (4,2,6) and
            // (2,2,6).
            quads[index * 4] = rotation * ((new Vector3(0, 0, 0) + posF * quadSize)) + offset;
            quads[index * 4 + 1] = rotation * ((new Vector3(quadSize, 0, 0) + posF * quadSize)) + offset;
            quads[index * 4 + 2] = rotation * ((new Vector3(quadSize, quadSize, 0) + posF * quadSize)) + offset;
            quads[index * 4 + 3] = rotation * ((new Vector3(0, quadSize, 0) + posF * quadSize)) + offset;

            indicies[index * 4] = index * 4;
            indicies[index * 4 + 1] = index * 4 + 1;
            indicies[index * 4 + 2] = index * 4 + 2;
            indicies[index * 4 + 3] = index * 4 + 3;

            index++;
        }

        // mesh is null until Start runs, so a rebuild before then builds the arrays but changes
        // nothing.
        if (mesh != null)
        {
            // Clearing first drops the old indices, so assigning a shorter vertex array does not
            // leave indices that point past its end.
            mesh.Clear();
            mesh.vertices = quads;
            mesh.SetIndices(indicies, MeshTopology.Quads, 0);
        }
    }
}
