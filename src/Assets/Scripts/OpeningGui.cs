/*
 * Creates a fill-bar widget under the GUI root. Each LateUpdate it keeps the widget over the
 * controller's flying-numbers transform by mapping the main camera's viewport point into GUI
 * camera pixels around the screen centre. The widget shows for a frame only if isBeingOpened was
 * set since the last LateUpdate, which clears the flag. While an ArenaGameplay instance exists it
 * stays hidden and is not moved.
 */
using UnityEngine;

public class OpeningGui : MonoBehaviour {
	
	public UIWidget		root;

	[HideInInspector]
	public Transform	position;
	public Transform	parent;
	public UITexture fillBar;
	PlayerController controller;
	public bool 		isBeingOpened;

	public static OpeningGui create( PlayerController controller, Transform position, string prefabName ) {
		GameObject prefab = NGUITools.AddChild( GameOptions.Self.GuiRoot, (GameObject)Resources.Load( "Gui/" + prefabName ) );
		OpeningGui gui = prefab.GetComponent<OpeningGui>();
		gui.parent = controller.characterPrefab.flyingNumbers;
		gui.controller = controller;
		gui.transform.position = position.position;
		gui.position = position;
		gui.fillBar.fillAmount = 0;
		return gui;
	}

	// Use this for initialization
	void Start () {
		transform.position = position.position;
		root.alpha = 0;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if ( ArenaGameplay.Self != null ) {
			root.alpha = 0;
			return;
		} else {
			if ( isBeingOpened ) {
				root.alpha = 1;
			} else {
				root.alpha = 0;
			}
			isBeingOpened = false;
		}



		Vector3 onScreenPos = Camera.main.WorldToViewportPoint( parent.position );

		Camera uiCamera = GameOptions.Self.GuiRootCamera;
		// For example, viewport x 0.75 on a 1920-pixel-wide GUI camera gives local x 480.
		transform.localPosition = new Vector3( (uiCamera.pixelWidth * (onScreenPos.x - 0.5f)), (uiCamera.pixelHeight * (onScreenPos.y - 0.5f) ),  0 );
	}
}
