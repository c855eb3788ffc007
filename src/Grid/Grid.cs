using UnityEngine;

// The editor's grid: a square of size x size cells of cellWidth, a brighter line every macroCellPass
// cells, drawn as a line mesh in an object of its own whose position and rotation place the grid.
// A cellWidth of zero or less means no snapping, and draws no lines.
public class Grid {

	private int size;
	private Color cellColor;
	private Color macroCellColor;
	private GameObject gridObject;
	private MeshFilter meshFilter;
	private MeshRenderer meshRenderer;

	public float cellWidth;
	public int macroCellPass;

	public Grid(int size, float cellWidth, int macroCellPass, bool visible, Color cellColor, Color macroCellColor)
	{
		this.size = size;
		this.cellWidth = cellWidth;
		this.macroCellPass = macroCellPass;
		this.cellColor = cellColor;
		this.macroCellColor = macroCellColor;

		gridObject = new GameObject("EditorGrid");
		meshFilter = gridObject.AddComponent<MeshFilter>();
		meshRenderer = gridObject.AddComponent<MeshRenderer>();
		meshRenderer.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
		Resize();
		SetVisible(visible);
	}

	public Vector3 position {
		get { return gridObject.transform.position; }
		set { gridObject.transform.position = value; }
	}

	public Quaternion rotation {
		get { return gridObject.transform.rotation; }
		set { gridObject.transform.rotation = value; }
	}

	// The corner of the grid in its own space: the lattice the points snap to starts there.
	public Vector3 offset {
		get {
			float half = size * Mathf.Abs(cellWidth) * 0.5f;
			return new Vector3(-half, 0, -half);
		}
	}

	public Vector3 transformPosition(Vector3 p)
	{
		return gridObject.transform.TransformPoint(p);
	}

	public Vector3 inverseTransformPosition(Vector3 p)
	{
		return gridObject.transform.InverseTransformPoint(p);
	}

	public void SetVisible(bool visible)
	{
		meshRenderer.enabled = visible;
	}

	// Rebuilds the lines for the current cell width and macro cell pass.
	public void Resize()
	{
		Mesh mesh = new Mesh();
		mesh.name = "EditorGrid";
		if (cellWidth <= 0 || size <= 0) {
			meshFilter.sharedMesh = mesh;
			return;
		}
		int lines = size + 1;
		Vector3[] vertices = new Vector3[lines * 4];
		Color[] colors = new Color[lines * 4];
		int[] indices = new int[lines * 4];
		Vector3 o = offset;
		float length = size * cellWidth;
		for (int i = 0; i < lines; i++) {
			float d = i * cellWidth;
			Color c = (macroCellPass > 0 && i % macroCellPass == 0) ? macroCellColor : cellColor;
			vertices[i * 4] = o + new Vector3(d, 0, 0);
			vertices[i * 4 + 1] = o + new Vector3(d, 0, length);
			vertices[i * 4 + 2] = o + new Vector3(0, 0, d);
			vertices[i * 4 + 3] = o + new Vector3(length, 0, d);
			for (int j = 0; j < 4; j++) {
				colors[i * 4 + j] = c;
				indices[i * 4 + j] = i * 4 + j;
			}
		}
		mesh.vertices = vertices;
		mesh.colors = colors;
		mesh.SetIndices(indices, MeshTopology.Lines, 0);
		meshFilter.sharedMesh = mesh;
	}
}
