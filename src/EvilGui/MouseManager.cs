/*
 * Controls the hardware cursor and an optional image that follows the mouse. Self finds the scene
 * instance lazily. attachToCursor creates a single EvilGuiImage or retextures the one already
 * there, Update moves it each frame, and clearAttachedImage destroys it through EvilGui using
 * guiID "MousePointer" and name "attachedImage".
 */
using UnityEngine;

public class MouseManager : MonoBehaviour {
    public bool customPointer;
    public Texture2D pointer;
    public Vector2 pointerSize;
    public bool sizeIsRelative;

    EvilGuiImage attachedImage;
    Vector2 attachedImageOffset;

	#region usual
    protected static MouseManager _self;
    public static MouseManager Self {
        get {
            if(_self == null)
                _self = FindObjectOfType(typeof(MouseManager)) as MouseManager;
            return _self;
        }
    }
	#endregion

    void Start() {
        if(customPointer) {
            Cursor.SetCursor(pointer, Vector2.zero, CursorMode.Auto);
        }
    }

    // Update is called once per frame
    void Update() {
        if(attachedImage != null) {
            attachedImage.x = Input.mousePosition.x + attachedImageOffset.x;
            // Input.mousePosition counts y up from the bottom, so y is flipped against
            // Screen.height after the offset is added. With height 1080, mouse y 100 and offset y
            // 10, the result is 970, so a positive offset.y moves the image up.
            attachedImage.y = Screen.height - (Input.mousePosition.y + attachedImageOffset.y);
        }
    }

    public void attachToCursor(Texture2D imageToAttach, Vector2 offset, Vector2 size) {
        if(attachedImage != null) {
            attachedImage.setImage(imageToAttach);
        } else {
            // size is used only when the image is first created. Later calls change the texture
            // but keep the first size.
            attachedImage = EvilGuiImage.create("MousePointer.attachedImage", imageToAttach, 0, 0, size.x, size.y);
        }
        attachedImage.zorder = 1000;
        attachedImageOffset = offset;
    }

    public void clearAttachedImage() {
        EvilGui.Self.destroyGuiComponent("MousePointer", "attachedImage");
        attachedImage = null;
    }

    public void changePointer(Texture2D newCursor) {
        Cursor.SetCursor(newCursor, Vector2.zero, CursorMode.Auto);
        // Setting customPointer makes a later resetPointer restore the inspector-assigned pointer
        // texture.
        customPointer = true;
    }

    public void resetPointer() {
        if(customPointer) {
            Cursor.SetCursor(pointer, Vector2.zero, CursorMode.Auto);
        }
    }

    public void ShowCursor() {
        Cursor.lockState = CursorLockMode.Confined;
        Cursor.visible = true;
    }

    public void HideCursor() {
        Cursor.lockState = CursorLockMode.Confined;
        Cursor.visible = false;
    }




}
