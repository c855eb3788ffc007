/*
 * Counts frames over each second of elapsed time and writes the count to a Text component on the
 * same GameObject as "FPS: n".
 */
using UnityEngine;
using UnityEngine.UI;

public class FpsCounter : MonoBehaviour {

    float elapsed;
    int fps;
    Text label;

	void Start () {
        fps = 0;
        label = GetComponent<Text>();
	}
	
	void Update () {

        elapsed += Time.deltaTime;
        fps++;
        if (elapsed > 1)
        {
            label.text = "FPS: " + fps;
            elapsed -= 1;
            fps = 0;

            
        }
	}
}
