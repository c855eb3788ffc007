using System.Collections;
using System.IO;
using UnityEngine;

// takes the preview of the scene being edited: the square in the middle of the screen, saved beside the
// scene file as <scene>.png, where GUISceneLoader shows it
public class GUIPreviewSaver : MonoBehaviour
{
    int size = 256;
    bool capturing = false;

    public static GUIPreviewSaver open()
    {
        GameObject go = new GameObject("PreviewSaver");
        return go.AddComponent<GUIPreviewSaver>();
    }

    Rect frame
    {
        get { return new Rect(Screen.width / 2 - size / 2, Screen.height / 2 - size / 2, size, size); }
    }

    public string previewPath
    {
        get
        {
            return Application.streamingAssetsPath + "/" + EditorGui.Self.savePath + "/" + EditorGui.filename + ".png";
        }
    }

    void OnGUI()
    {
        if (capturing || string.IsNullOrEmpty(EditorGui.filename))
            return;

        GUI.Box(frame, string.Empty);
        if (GUI.Button(new Rect(frame.x, frame.yMax + 5, size, 25), "Save preview"))
        {
            StartCoroutine(capture());
        }
    }

    IEnumerator capture()
    {
        // one frame without the frame and the button on screen
        capturing = true;
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Rect r = frame;
        Texture2D preview = new Texture2D(size, size);
        // the screen's rows count from the bottom
        preview.ReadPixels(new Rect(r.x, Screen.height - r.yMax, size, size), 0, 0);
        preview.Apply();
        File.WriteAllBytes(previewPath, preview.EncodeToPNG());
        Destroy(preview);

        capturing = false;
    }
}
