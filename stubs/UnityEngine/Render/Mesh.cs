// Stands in for Unity's engine (UnityEngine.Mesh, CombineInstance): plain: keeps the vertices, indices and
// attributes it is given; its bounds come from the vertices, its normals from the triangles.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum MeshTopology
	{
		Triangles = 0, Quads = 2, Lines = 3
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	public partial class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Vector2[] uv2 = new Vector2[0];
		public Color[] colors = new Color[0];
		public Color32[] colors32 = new Color32[0];
		public Bounds bounds;
		List<int[]> indices = new List<int[]> { new int[0] };
		List<MeshTopology> topologies = new List<MeshTopology> { MeshTopology.Triangles };
		internal MeshFilter owner;

		public Vector3[] vertices
		{
			get { return (Vector3[])verts.Clone(); }
			set
			{
				verts = (Vector3[])value.Clone();
				RecalculateBounds();
			}
		}

		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] sub in indices)
					all.AddRange(sub);
				return all.ToArray();
			}
			set
			{
				indices = new List<int[]> { (int[])value.Clone() };
				topologies = new List<MeshTopology> { MeshTopology.Triangles };
			}
		}

		public int subMeshCount
		{
			get { return indices.Count; }
			set
			{
				while (indices.Count < value)
				{
					indices.Add(new int[0]);
					topologies.Add(MeshTopology.Triangles);
				}
				indices.RemoveRange(value, indices.Count - value);
				topologies.RemoveRange(value, topologies.Count - value);
			}
		}

		internal Mesh copy()
		{
			Mesh m = new Mesh { name = name };
			m.copyFrom(this);
			return m;
		}

		internal void copyFrom(Mesh m)
		{
			verts = m.verts;
			normals = m.normals;
			uv = m.uv;
			uv2 = m.uv2;
			colors = m.colors;
			colors32 = m.colors32;
			bounds = m.bounds;
			indices = new List<int[]>(m.indices);
			topologies = new List<MeshTopology>(m.topologies);
		}

		public int[] GetTriangles(int submesh)
		{
			return (int[])indices[submesh].Clone();
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			SetIndices(triangles, MeshTopology.Triangles, submesh);
		}

		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			if (subMeshCount <= submesh)
				subMeshCount = submesh + 1;
			// Indices are stored unchecked, while Unity rejects an index array that points past
			// the vertex count.
			this.indices[submesh] = (int[])indices.Clone();
			topologies[submesh] = topology;
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool keepVertexLayout)
		{
			// keepVertexLayout is ignored: every array is emptied and one empty triangle submesh
			// is left, whereas Unity uses the flag to keep the vertex attribute layout.
			verts = new Vector3[0];
			normals = new Vector3[0];
			uv = new Vector2[0];
			uv2 = new Vector2[0];
			colors = new Color[0];
			colors32 = new Color32[0];
			indices = new List<int[]> { new int[0] };
			topologies = new List<MeshTopology> { MeshTopology.Triangles };
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (verts.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Vector3 min = verts[0], max = verts[0];
			foreach (Vector3 v in verts)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		// Each vertex's normal is the normalised sum of the faces' normals around it.
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[verts.Length];
			for (int s = 0; s < indices.Count; s++)
			{
				if (topologies[s] != MeshTopology.Triangles)
					continue;
				int[] t = indices[s];
				for (int i = 0; i + 2 < t.Length; i += 3)
				{
					Vector3 face = Vector3.Cross(verts[t[i + 1]] - verts[t[i]], verts[t[i + 2]] - verts[t[i]]);
					n[t[i]] += face;
					n[t[i + 1]] += face;
					n[t[i + 2]] += face;
				}
			}
			for (int i = 0; i < n.Length; i++)
				n[i] = n[i].normalized;
			normals = n;
		}

		public void MarkDynamic()
		{
		}

		// Appends each instance's mesh, its vertices moved by its matrix; into one submesh or one each.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
		{
			// Only positions, normals, uv and colors are gathered, so uv2 and colors32 of the
			// inputs are lost; Unity carries those channels into the combined mesh too.
			List<Vector3> v = new List<Vector3>();
			List<Vector3> nm = new List<Vector3>();
			List<Vector2> u = new List<Vector2>();
			List<Color> c = new List<Color>();
			List<int[]> subs = new List<int[]>();
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null)
					continue;
				int offset = v.Count;
				foreach (Vector3 p in ci.mesh.verts)
					v.Add(useMatrices ? ci.transform.MultiplyPoint3x4(p) : p);
				foreach (Vector3 p in ci.mesh.normals)
					nm.Add(useMatrices ? ci.transform.MultiplyVector(p).normalized : p);
				u.AddRange(ci.mesh.uv);
				c.AddRange(ci.mesh.colors);
				subs.Add(System.Array.ConvertAll(ci.mesh.GetTriangles(ci.subMeshIndex), i => i + offset));
			}
			Clear();
			vertices = v.ToArray();
			normals = nm.ToArray();
			uv = u.ToArray();
			colors = c.ToArray();
			if (mergeSubMeshes)
			{
				List<int> all = new List<int>();
				foreach (int[] s in subs)
					all.AddRange(s);
				triangles = all.ToArray();
			}
			else
				for (int i = 0; i < subs.Count; i++)
					SetTriangles(subs[i], i);
		}
	}
}
