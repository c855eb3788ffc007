using UnityEngine;
using System.Globalization;
using System.IO;
using System.Text;

// Wavefront OBJ files of the editor's objects.
public static class OBJLoader {

	// Appends the meshes of an object and its children to an OBJ stream, in world space, one group
	// per mesh. vertexOffset is the count of vertices the stream holds already (OBJ faces count
	// vertices across the whole file); returns the count after this object's.
	public static int ExportGameObject(GameObject obj, Stream stream, int vertexOffset) {
		StringBuilder sb = new StringBuilder();
		// Invariant culture keeps the decimal point a '.' whatever the machine's locale, as OBJ
		// readers expect.
		CultureInfo ci = CultureInfo.InvariantCulture;
		foreach (MeshFilter mf in obj.GetComponentsInChildren<MeshFilter>()) {
			Mesh mesh = mf.sharedMesh;
			if (mesh == null)
				continue;
			Transform t = mf.transform;
			Vector3[] vertices = mesh.vertices;
			Vector3[] normals = mesh.normals;
			Vector2[] uv = mesh.uv;
			// A mesh may have no normals or UVs; these are written as they are only when there is
			// one per vertex.
			bool hasNormals = normals.Length == vertices.Length;
			bool hasUv = uv.Length == vertices.Length;

			sb.Append("g ").Append(mf.gameObject.name).Append('\n');
			foreach (Vector3 v in vertices) {
				Vector3 w = t.TransformPoint(v);
				// OBJ is right-handed: x is mirrored
				sb.AppendFormat(ci, "v {0} {1} {2}\n", -w.x, w.y, w.z);
			}
			if (hasNormals) {
				foreach (Vector3 n in normals) {
					Vector3 w = t.TransformDirection(n);
					sb.AppendFormat(ci, "vn {0} {1} {2}\n", -w.x, w.y, w.z);
				}
			} else {
				// unreferenced entries keep the vn indices in step with the v indices
				for (int k = 0; k < vertices.Length; k++)
					sb.Append("vn 0 0 0\n");
			}
			if (hasUv) {
				foreach (Vector2 u in uv)
					sb.AppendFormat(ci, "vt {0} {1}\n", u.x, u.y);
			} else {
				// unreferenced entries keep the vt indices in step with the v indices
				for (int k = 0; k < vertices.Length; k++)
					sb.Append("vt 0 0\n");
			}
			for (int s = 0; s < mesh.subMeshCount; s++) {
				int[] tris = mesh.GetTriangles(s);
				for (int i = 0; i + 2 < tris.Length; i += 3) {
					// the mirrored x turns the winding around
					sb.Append('f');
					foreach (int index in new int[] { tris[i], tris[i + 2], tris[i + 1] }) {
						// OBJ indices start at 1 and count from the start of the file; e.g. with
						// vertexOffset 24, index 0 becomes 25.
						int n = index + 1 + vertexOffset;
						sb.Append(' ').Append(n);
						// With neither UVs nor normals a corner is "n"; with normals but no UVs it
						// is "n//n".
						if (hasUv || hasNormals)
							sb.Append('/').Append(hasUv ? n.ToString() : string.Empty);
						if (hasNormals)
							sb.Append('/').Append(n);
					}
					sb.Append('\n');
				}
			}
			// This lets the next mesh's faces point past this mesh's vertices.
			vertexOffset += vertices.Length;
		}
		byte[] bytes = Encoding.UTF8.GetBytes(sb.ToString());
		stream.Write(bytes, 0, bytes.Length);
		return vertexOffset;
	}
}
