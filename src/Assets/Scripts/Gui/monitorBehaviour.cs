/*
 * Lets the editor pick a monitor GUI prefab from those loaded under Resources "MonitorGuis/" and
 * create it as a child of guiRoot. Start loads a shared blueprint list once, window draws one
 * button per blueprint, and setGui destroys any earlier instance before adding the new one. The
 * chosen name goes into scene save data, so a load can recreate the same GUI.
 */
using UnityEngine;

public class monitorBehaviour : MonoBehaviour {

	public Transform guiRoot;

	private string monitorGui;
	private Rect windowRect = new Rect(100,100,200,300);
	private Vector2 scrollPos = Vector2.zero;

	private GameObject guiPrefab;

	/// <summary>
	/// Shared by all instances and filled by the first Start; window loops over it, so Start has to
	/// run before the window is drawn.
	/// </summary>
	private static Object[] guiBlueprints = null ;

	private void Start() {
		if(guiBlueprints == null) {
			guiBlueprints = Resources.LoadAll("MonitorGuis/", typeof(GameObject));
		}
	}

	public void OnEditorGUI() {
		this.windowRect = GUI.Window(675, this.windowRect, this.window , "Spline");
	}

	private void window(int id) {
		GUI.DragWindow(new Rect(0,0,10000,20));

		this.scrollPos = GUILayout.BeginScrollView(this.scrollPos);
		foreach(Object o in guiBlueprints) {
			if(GUILayout.Button(o.name)) {
				this.setGui(o);
			}
		}
		GUILayout.EndScrollView();


	}

	private void setGui(Object gui) {
		this.monitorGui = gui.name;
		if(this.guiPrefab != null) {
			Destroy(this.guiPrefab);
		}
		this.guiPrefab = NGUITools.AddChild(guiRoot.gameObject, (GameObject)gui);
	}


	public void OnSaveScene(SavedataProperties properties) {
		properties.setString("Monitor.gui", this.monitorGui);
	}

	public void OnLoadScene(SavedataProperties properties) {
		this.monitorGui = properties.getString("Monitor.gui");
		// A null or empty saved name means no GUI was chosen, so nothing is created.
		if(this.monitorGui != null && this.monitorGui != string.Empty) {
			setGui(Resources.Load("MonitorGuis/" + this.monitorGui));
		}
	}

}
