// Stands in for Unity's engine (UnityEngine.Renderer and its kinds, MeshFilter): plain: keeps the state it is
// given and draws nothing. Reading .material makes this renderer its own copy of the shared material, as in Unity;
// the copy remembers whose it is, so that a copy of the renderer makes its own again.
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off, On
	}
}

namespace UnityEngine
{
	public partial class Renderer : Component
	{
		public bool enabled = true;
		public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
		public bool receiveShadows = true;
		Material[] shared = new Material[0];

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set
			{
				if (shared.Length == 0)
					shared = new Material[1];
				shared[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set { shared = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		public Material material
		{
			get { return materials.Length > 0 ? shared[0] : null; }
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < shared.Length; i++)
					if (shared[i] != null && shared[i].owner != this)
						shared[i] = new Material(shared[i]) { owner = this };
				return (Material[])shared.Clone();
			}
			set { sharedMaterials = value; }
		}

		// The world box around the object's position: the size of what it draws is not kept.
		public Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}

	public partial class MeshRenderer : Renderer
	{
	}

	public partial class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;

		// The posed mesh is the shared mesh as it is: nothing is skinned.
		public void BakeMesh(Mesh mesh)
		{
			if (sharedMesh != null)
				mesh.copyFrom(sharedMesh);
			else
				mesh.Clear();
		}
	}

	public partial class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public partial class LineRenderer : Renderer
	{
		public float startWidth = 1f;
		public float endWidth = 1f;
		Vector3[] points = new Vector3[0];

		public int positionCount
		{
			get { return points.Length; }
			set { System.Array.Resize(ref points, value); }
		}

		public void SetVertexCount(int count)
		{
			positionCount = count;
		}

		public void SetPosition(int index, Vector3 position)
		{
			points[index] = position;
		}

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}
	}

	public partial class MeshFilter : Component
	{
		public Mesh sharedMesh;

		// Reading .mesh makes this filter its own copy of the shared mesh, as in Unity.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null || sharedMesh.owner != this)
				{
					sharedMesh = sharedMesh == null ? new Mesh() : sharedMesh.copy();
					sharedMesh.owner = this;
				}
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}
}
