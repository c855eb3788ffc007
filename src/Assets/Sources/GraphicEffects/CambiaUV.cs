/*
 * When go is set, picks one random cell of a tileX by tileY grid once, writes its offset into the
 * material's _TileVec, then clears go.
 */
using UnityEngine;

public class CambiaUV : MonoBehaviour
{
	public int tileX;
	public int tileY;
	public bool go;
	
	void Update ()
	{
		if(go)
		{
			SettaUV();
		}
	}
	
	void SettaUV()
	{
		go=false;
		Renderer renderer = this.GetComponent<Renderer>();
		if(renderer!=null)
		{		
			Material mat = renderer.material;
			
			float _u = UnityEngine.Random.Range(0, tileX) * (1f / tileX);
			float _v = UnityEngine.Random.Range(0, tileY) * (1f / tileY);
			mat.SetVector("_TileVec", new Vector4(_u, _v, 0, 0));
			renderer.material= mat;
		}
	}
}
