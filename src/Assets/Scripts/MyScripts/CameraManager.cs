/*
 * Keeps a named registry of camera transforms and switches which one acts as the main camera. A
 * handler's activation and deactivation callbacks run on each switch. By default those callbacks
 * just enable or disable the Camera component. Cameras added with addCamera are unmanaged, and
 * their GameObject is destroyed on delete. Cameras added with addCameraHandler are managed and
 * left alive. A path easing started through followPath is stored on the handler, so deleting the
 * camera also removes that easing. A single instance is published through Self when Unity calls
 * Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraHandler {
    public Transform transform;
    /// <summary>
    /// A managed handler is one whose GameObject is owned elsewhere, so deleteCamera only removes
    /// it from the registry.
    /// </summary>
    public bool managed;

    public OnActivation onActivation;

    public OnDeactivation onDeactivation;

    public Easing easing;

    public delegate void OnActivation();

    public delegate void OnDeactivation();

    public CameraHandler() {
        this.onActivation = () => {
            transform.GetComponent<Camera>().enabled = true;
        };

        this.onDeactivation = () => {
            transform.GetComponent<Camera>().enabled = false;
        };

    }

}


public class CameraManager : MonoBehaviour {

    private Dictionary<string, CameraHandler> cameras = new Dictionary<string, CameraHandler>();

    private CameraHandler mainCamera;

    protected static CameraManager _self;

    /// <summary>
    /// The old camera is deactivated and untagged before the new one is activated and tagged
    /// "MainCamera", which is the tag Unity's Camera.main looks up. An unknown name only logs an
    /// error.
    /// </summary>
    public void setMainCamera(string name) {
        if (cameras.ContainsKey(name)) {
            if (mainCamera != null && mainCamera.onDeactivation != null) {
                mainCamera.onDeactivation();
                mainCamera.transform.tag = "Untagged";
            }
            if (cameras[name].onActivation != null) {
                cameras[name].onActivation();
            }
            mainCamera = cameras[name];
            mainCamera.transform.tag = "MainCamera";
            Camera cam = mainCamera.transform.GetComponent<Camera>();
            // Turning the camera off and on again makes Unity rerun its enable handling, even if
            // onActivation already enabled it.
            cam.enabled = false;
            cam.enabled = true;
        } else {
            Debug.LogError("Camera not found: " + name);
        }
    }

    public Transform getCamera(string name) {
        if (cameras.ContainsKey(name)) {
            return cameras[name].transform;
        }
        return null;
    }

    /// <summary>
    /// Duplicate names are rejected with an error and the first registration is kept.
    /// </summary>
    public void addCamera(string name, Transform camera) {
        if (cameras.ContainsKey(name)) {
            Debug.LogError("Duplicated camera: " + name);
        } else {
            CameraHandler handler = new CameraHandler();
            handler.managed = false;
            handler.transform = camera;
            cameras.Add(name, handler);
        }
    }

    /// <summary>
    /// The given callbacks replace the default enable/disable ones. They may be null, since
    /// setMainCamera checks for that.
    /// </summary>
    public void addCameraHandler(string name, Transform camera, CameraHandler.OnActivation onActivation, CameraHandler.OnDeactivation onDeactivation) {
        if (cameras.ContainsKey(name)) {
            Debug.LogError("Duplicated camera: " + name);
        } else {
            CameraHandler handler = new CameraHandler();
            handler.managed = true;
            handler.transform = camera;
            handler.onActivation = onActivation;
            handler.onDeactivation = onDeactivation;
            cameras.Add(name, handler);
        }
    }

    public void deleteCamera(string name) {
        if (cameras.ContainsKey(name)) {
            if (cameras[name].easing != null) {
                EasingManager.removeEasing(cameras[name].easing);
            }
            if (!cameras[name].managed) {
                Destroy(cameras[name].transform.gameObject);
            }
            cameras.Remove(name);
        } else {
            Debug.LogError("Camera not found: " + name);
        }
    }

    public static CameraManager Self {
        get {
            return _self;
        }
    }

    private void Awake() {
        _self = this;
    }

    public void reset() {
        mainCamera = null;
        // Keys are copied first because deleteCamera removes entries from the dictionary being
        // walked.
        List<string> keys = new List<string>(cameras.Keys);
        foreach (string k in keys) {
            deleteCamera(k);
        }
        cameras = new Dictionary<string, CameraHandler>();
    }

    public Easing followPath(string name, PathScript path, float time, bool alignWithSpeed) {
        if (cameras.ContainsKey(name)) {
            Vector3[] pathvertex = new Vector3[path.path.Count];
            Vector3[] rotVertex = new Vector3[path.path.Count];
            for (int i = 0; i < pathvertex.Length; i++) {
                pathvertex[i] = path.path[i].position;
                rotVertex[i] = path.path[i].rotation.eulerAngles;
            }
            // The easing is kept on the handler so that deleteCamera can stop it later. An unknown
            // name returns null after logging.
            cameras[name].easing = Easing.easePath(cameras[name].transform, path, time, "CameraManager", RenderTimerType.UnityUpdate).alignPathWithSpeed(alignWithSpeed);
            return cameras[name].easing;
        } else {
            Debug.LogError("Camera not found: " + name);
        }
        return null;
    }

}
