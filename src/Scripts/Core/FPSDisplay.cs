/*
 * Shows frames per second in the top-left corner, in the editor only; builds destroy it at Start.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    private float updateRate = 1.0f;  // 1 updates per sec.

    private float frameCount = 0;
    private float dt = 0.0f;
    private float fps = 0.0f;

    void Start()
    {
        if (!Application.isEditor)
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        frameCount++;
        dt += Time.deltaTime;
        // Averages over each interval and subtracts the interval rather than zeroing it. For
        // example, 61 frames in 1.02 s give about 59.8 fps, and 0.02 s carries over.
        if (dt > 1.0f / updateRate)
        {
            fps = frameCount / dt;
            frameCount = 0;
            dt -= 1.0f / updateRate;
        }
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;
        GUIStyle style = new GUIStyle();

        // Text height is 2 percent of screen height, and the value is shown rounded to whole
        // frames.
        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 100;
        style.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        string text = string.Format("({0:0.} fps)", fps);
        GUI.Label(rect, text, style);
    }
}
