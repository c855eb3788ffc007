using UnityEngine;

// A set of 3D line segments drawn as one line mesh on a GameObject of its own, one colour per point.
public class Lines3D {
    public Color32[] colors = new Color32[0];
    public GameObject lineGameObject;
    public MeshRenderer meshRenderer;

    // Draws a segment between each pair of points (0-1, 2-3, ...).
    public void drawSingleLines(Vector3[] points) {
        if (lineGameObject == null) {
            lineGameObject = new GameObject("Lines3D");
            lineGameObject.AddComponent<MeshFilter>();
            meshRenderer = lineGameObject.AddComponent<MeshRenderer>();
        }

        // An odd trailing point gets no index, so it stays a vertex but draws nothing; for example
        // 5 points give indices 0 to 3, which is two segments.
        int[] indices = new int[points.Length - points.Length % 2];
        for (int i = 0; i < indices.Length; i++)
            indices[i] = i;

        Mesh mesh = new Mesh();
        mesh.vertices = points;
        // Colours are applied only when there is exactly one per point; otherwise the mesh has no
        // vertex colours.
        if (colors.Length == points.Length)
            mesh.colors32 = colors;
        mesh.SetIndices(indices, MeshTopology.Lines, 0);
        MeshFilter meshFilter = lineGameObject.GetComponent<MeshFilter>();
        // The mesh being replaced is destroyed so that repeated calls do not pile up meshes.
        if (meshFilter.sharedMesh != null)
            Object.Destroy(meshFilter.sharedMesh);
        meshFilter.sharedMesh = mesh;
    }
}
