/*
 * Shows a timed three-step countdown text from the moment Start runs: the first prompt until 2
 * seconds, the second until 3, the third until 4. After that it calls onComplete if set and
 * destroys its own GameObject.
 */
using UnityEngine;

public class CountdownGui : MonoBehaviour {

	public UILabel label;

	public delegate void OnComplete();

	private OnComplete onComplete;


	private float startTime;

	void Start () {
		startTime = Time.time;
	}

	void Update () {
		float currentTime = Time.time - startTime;
		if (currentTime < 2f)
		{
			label.text = "PRONTONI?";
		}
		else if(currentTime < 3f)
		{
			label.text = "3...";
        }
		else if(currentTime < 4f)
		{
            label.text = "VIA!";
        }
		else 
		{
			if (onComplete != null)
			{
				onComplete();
			}
			Destroy(this.gameObject);
		}
	}
}
