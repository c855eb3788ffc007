/*
 * Connects two map nodes with a spline path. Every LateUpdate it registers itself in both nodes'
 * links, keeps the path ends on the nodes and redraws a 21-vertex line. In play mode the line
 * texture and UV slider show whether both ends are unlocked. interp gives positions by arc length.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WorldMapLink : MonoBehaviour
{
	public WorldMapNode nodeA;
	public WorldMapNode nodeB;
	
	public Texture disabledTexture;
	public Texture enabledTexture;
	
	public MaterialUvSlider uvSlider;

	PathScript pathScript;
	
	public float pathLength { get { return pathScript.splineLenght; } }
	
	LineRenderer line;

    void Awake()
	{
		this.pathScript = GetComponent<PathScript>();
		this.line = GetComponentInChildren<LineRenderer>();
		if (!Application.isPlaying) return;
		Material m = line.material;
		// The link is drawn as enabled only if both ends are unlocked.
		if (!nodeA.unlocked || !nodeB.unlocked)
		{
			m.mainTexture = disabledTexture;
			this.uvSlider.enabled = false;
		}
		else
		{
			m.mainTexture = enabledTexture;
			this.uvSlider.enabled = true;
		}
		line.material = m;
	}
	
    // Update is called once per frame
	void LateUpdate()
	{
		if (nodeA!=null)
		{
			if (!nodeA.links.Contains(this))
			{
				nodeA.links.Add(this);
			}
			// The second and second-to-last control points are pinned to the nodes; the outermost
			// points are left as they are.
			pathScript.path[1].position = nodeA.transform.position;
		}
		
		if (nodeB!=null)
		{
			if (!nodeB.links.Contains(this))
			{
				nodeB.links.Add(this);
			}
			pathScript.path[pathScript.path.Count-2].position = nodeB.transform.position;
		}

		if (line==null)
			line = GetComponentInChildren<LineRenderer>();
		
		Vector3[] newPath = pathScript.getPositions();
		CRSpline mySpline=new CRSpline(newPath);
		
		int numPoints = 20;
		
		line.SetVertexCount(numPoints+1);
		for(int i =0;i<=numPoints;i++){
			float t=1.0f/numPoints*i;
			Vector3 pos=mySpline.Interp(t);
			line.SetPosition(i, pos);
		}
	}
	
	/// <summary>
	/// Negative input counts back from the end, then the value is clamped. getT turns a distance
	/// into a spline parameter; for example, a length of 10 with i at 0.3 samples at distance 3.
	/// </summary>
	public Vector3 interp(float i)
	{
		#region backward compatibility
		if (i<0) i = 1+i;
		#endregion
		i = Mathf.Clamp01(i);		
		CRSpline sampleSpline = new CRSpline(pathScript.getPositions());
		float distance = pathScript.splineLenght*i;

		return sampleSpline.Interp(pathScript.getT(distance));
	}
}
