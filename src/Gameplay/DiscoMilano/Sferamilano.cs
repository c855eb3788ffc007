using UnityEngine;

public class Sferamilano : MonoBehaviour
{
	public Vector3 startpos ;
	public Vector2 r;
	float speed;

	// Use this for initialization
	void Start ()
	{
		startpos=transform.position;
		r=new Vector2(UnityEngine.Random.Range(0f,10f),UnityEngine.Random.Range(0f,10f));
		speed=UnityEngine.Random.Range(0f,2f);
	}
	// Update is called once per frame
	void Update ()
	{
		// x swings ±4 and y ±1 around startpos; r shifts the phase and a speed near 0 nearly
		// freezes it.
		transform.position=startpos+new Vector3(Mathf.Sin((Time.time+r.x)*speed)*4,Mathf.Cos((Time.time+r.y)*speed),0);
	}
}
