using UnityEngine;

namespace BelnoTec.Utils
{
    /// <summary>
    /// The editor's orientation corner: three axes, seen from the angle of the main camera by a camera of
    /// their own, drawn into a corner of the screen.
    ///</summary>

    public class GizmoGui
    {
        // far from the scene, so that no other camera sees the axes
        static readonly Vector3 axesPosition = new Vector3(0, -10000, 0);

        int width;
        int height;
        RenderTexture texture;
        Camera camera;

        public void init(int _width, int _height)
        {
            width = _width;
            height = _height;
            texture = new RenderTexture(width, height, 16);

            Gizmo.buildAxes("GizmoGuiAxes", GizmoMode.Position).transform.position = axesPosition;

            camera = new GameObject("GizmoGuiCamera").AddComponent<Camera>();
            camera.targetTexture = texture;
            camera.cullingMask = 1 << GameOptions.gizmoLayer;
            camera.clearFlags = CameraClearFlags.SolidColor;
            UpdateRotation();
        }

        public void UpdateRotation()
        {
            if (camera == null || Camera.main == null)
                return;
            camera.transform.rotation = Camera.main.transform.rotation;
            camera.transform.position = axesPosition + new Vector3(0.5f, 0.5f, 0.5f) - camera.transform.forward * 3f;
        }

        public void OnGUI(int x, int y)
        {
            GUI.DrawTexture(new Rect(x, y, width, height), texture);
        }
    }
}
