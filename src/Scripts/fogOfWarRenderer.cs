/*
 * Builds a dynamic quad mesh for fog-of-war tiles and fades its material in or out. rebuild places
 * one quad per grid position, laid flat by the 90-degree X rotation and shifted by offset. It
 * makes a corner transparent wherever a neighbouring tile is absent, so the edges fade out. hide
 * and show record the time of the change, and Update ramps the material alpha over half a second
 * before switching the renderer on or off.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer), typeof(MeshFilter))]
public class FogOfWarRenderer : MonoBehaviour {

	Mesh mesh;
	public Material material;
	Renderer rend;
	float lastChange;
	public float quadSize=1;
	Quaternion rotation = Quaternion.Euler(90f,0,0);

	public Vector3 offset = Vector3.zero;
	bool visible=true;


	void Awake(){
		rend = GetComponent<Renderer>();
		mesh = new Mesh();
		mesh.MarkDynamic();
		GetComponent<MeshFilter>().sharedMesh = mesh;
		GetComponent<Renderer>().sharedMaterial = material;
		// Reading material after assigning sharedMaterial gives this renderer its own instance, so
		// the alpha fades in Update do not change the assigned asset.
		material = GetComponent<Renderer>().material;
		GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
	}


	public void rebuild(Vector2[] positions){

		TilesShape shape = new TilesShape();


		foreach (Vector2 pos in positions){
			shape.Add((int)pos.x,(int)pos.y);
		}
		// expand
		shape = shape.DoubleSize();

		Vector3[] vertices = new Vector3[positions.Length*4];
		int[] quads = new int[positions.Length*4];
		Color[] colors = new Color[positions.Length*4];

		for (int i=0; i< positions.Length; i++){
			vertices[i*4] = rotation*(new Vector3(0+0, 0+0, 0)+(Vector3)(positions[i]*quadSize))+offset;
			vertices[i*4+1] = rotation*(new Vector3(quadSize+ 0, 0+0, 0)+(Vector3)(positions[i]*quadSize))+offset;
			vertices[i*4+2] = rotation*(new Vector3(quadSize+ 0, quadSize+ 0, 0)+(Vector3)(positions[i]*quadSize))+offset;
			vertices[i*4+3] = rotation*(new Vector3(0 +0, quadSize+ 0, 0)+(Vector3)(positions[i]*quadSize))+offset;
			quads[i*4] = i*4+ 3;
			quads[i*4+1] = i*4+ 2;
			quads[i*4+2] = i*4+ 1;
			quads[i*4+3] = i*4 + 0;
			colors[i*4] = Color.white;
			colors[i*4+1] = Color.white;
			colors[i*4+2] = Color.white;
			colors[i*4+3] = Color.white;



			// Neighbours are looked up at coordinates times two, to match the shape after
			// DoubleSize. A missing left neighbour clears alpha on corners 0 and 3, which form the
			// quad's left edge.
			if (!shape.Contains(new Tile3dBehaviour.Coord((int)(positions[i].x-1)*2, (int)(positions[i].y)*2))){
				colors[i*4].a = 0;
				colors[i*4+3].a = 0;
			}
			if (!shape.Contains(new Tile3dBehaviour.Coord((int)(positions[i].x+1)*2, (int)(positions[i].y)*2))){
				colors[i*4+1].a = 0;
				colors[i*4+2].a = 0;
			}
			if (!shape.Contains(new Tile3dBehaviour.Coord((int)(positions[i].x)*2, (int)(positions[i].y-1)*2))){
				colors[i*4].a = 0;
				colors[i*4+1].a = 0;
			}
			if (!shape.Contains(new Tile3dBehaviour.Coord((int)(positions[i].x)*2, (int)(positions[i].y+1)*2))){
				colors[i*4+2].a = 0;
				colors[i*4+3].a = 0;
			}


		}




		mesh.Clear();
		mesh.vertices = vertices;
		mesh.colors = colors;
		mesh.SetIndices (quads, MeshTopology.Quads, 0);
	}

	void Update(){
		float changeTime = 0.5f;
		float t = (EvilTimer.timers[0].time - lastChange)/changeTime;


		// For example, 0.25 s after show, t is 0.5 and alpha is 0.5; once t passes 1, only the
		// renderer's enabled flag is updated.
		if (t<=1) {
			Color c = material.color;
			if (visible)
				c.a=t;
			else
				c.a = 1-t;
			material.color = c;
		}else {
			if (visible && !rend.enabled){
				rend.enabled=true;
			}
			if (!visible && rend.enabled){
				rend.enabled=false;
			}
		}
	}

	public void hide(){
		if (!visible)
			return;
		visible = false;
		lastChange = EvilTimer.timers[0].time;

	}

	public void show(){
		if (visible)
			return;
		visible = true;
		lastChange = EvilTimer.timers[0].time;
	}




}
