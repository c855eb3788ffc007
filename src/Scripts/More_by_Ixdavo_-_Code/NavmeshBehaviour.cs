/*
 * Provides an editor window for navmesh cell settings and for box, capsule and sphere occluders,
 * and saves and restores the navmesh and occluder data. Occluders live as plain serializable
 * Occluder records. They become scene objects only between OnEditorGUIStart and OnEditorGUIStop,
 * and each instance carries an OccluderConnector that writes its transform back into its record
 * every frame. Any add or delete destroys all instances and rebuilds them from the list.
 * OnSaveScene stores the navmesh dictionaries and the occluder list as base64 BinaryFormatter
 * blobs, and OnLoadScene reads them back.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System.Collections.Generic;
using BelnoTec.Pathfind.NavMesh;
using BelnoTec.Utils;

public class NavmeshBehaviour : MonoBehaviour {

	private Navmesh navmesh;
	private Rect windowRect = new Rect(100,100,440,150);
	/// <summary>
	/// Pending values shown in the window. They reach the navmesh only when "generate" is pressed,
	/// and Start overwrites both.
	/// </summary>
	private float cellSize;
	private float cellHeight = 0.01f;
	private Gizmo gizmo;
	private GameObject selectedOccluder;
	private List<Occluder> occluders = new List<Occluder>();
	private List<OccluderConnector> instancedOccluders = new List<OccluderConnector>();

	/// <summary>
	/// Each connector holds a reference to its list record, not a copy, so its Update edits the
	/// very entry that is later serialized.
	/// </summary>
	private void instantiateOccluders () {
		foreach (Occluder occluder in occluders) {
			OccluderConnector connector = occluder.instantiate();
			connector.transform.parent = transform;
			connector.occluder = occluder;
			connector.GetComponent<Renderer>().material = (Material) Resources.Load ("occludersMaterial");
			instancedOccluders.Add (connector);
		}
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, but the list and selection are cleared at once
	/// so nothing points at the dying objects.
	/// </summary>
	private void destroyOccluders () {
		foreach (OccluderConnector connector in instancedOccluders) {
			Destroy (connector.gameObject);
		}
		instancedOccluders.Clear ();
		selectedOccluder = null;
	}

	public void Start () {
		navmesh = GetComponentInChildren<Navmesh>();
		cellSize = navmesh.cellSize;
		cellHeight = navmesh.cellHeight;
	}

	public void OnEditorGUIStart () {
		instantiateOccluders ();
	}

	public void OnEditorGUIStop () {
		destroyOccluders ();
	}

	/// <summary>
	/// Requires selectedOccluder to be set. The gizmo starts in move mode.
	/// </summary>
	public void showGizmo () {
		gizmo = selectedOccluder.AddComponent<Gizmo> () as Gizmo;
		gizmo.setType (GizmoMode.Position);
		gizmo.addGizmo ();
		gizmo.gizmoObj.GetComponent<ScaleToCameraDistance> ().Start ();
	}

	public void removeGizmo () {
		if (gizmo != null) {
			gizmo.removeGizmo ();
			// DestroyImmediate removes the component at once, so a showGizmo called right after
			// does not find two Gizmo components on the object.
			DestroyImmediate (gizmo);
			gizmo = null;
		}
	}
	
	public void OnEditorGUI () {
		windowRect = GUI.Window(675, windowRect, window, "Navmesh");

		// Deleting removes the record, then rebuilds every instance, which also clears the
		// selection.
		if (selectedOccluder != null && Input.GetKeyDown (KeyCode.Delete)) {
			occluders.Remove (selectedOccluder.GetComponent<OccluderConnector>().occluder);
			removeGizmo ();
			destroyOccluders ();
			instantiateOccluders ();
		}

		// Input.mousePosition counts y from the bottom but GUI rectangles count from the top. With
		// a height of 1080, a mouse y of 1000 becomes 80.
		Vector2 mousePos = new Vector2 (Input.mousePosition.x, (Screen.height - Input.mousePosition.y));
		if (Input.GetMouseButtonDown(0) && !windowRect.Contains (mousePos)) {
			// A click on a gizmo handle takes priority, so dragging a handle does not change the
			// selection.
			GameObject hitObject = EditorGui.Self.RaycastGizmo ();
			if (hitObject==null) {
				Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				RaycastHit hitInfo;
				// Casts up to 1000 units against the default layer only, using a bit mask. A hit
				// on anything without an OccluderConnector, or no hit at all, clears the
				// selection.
				if (Physics.Raycast (ray, out hitInfo, 1000, 1 << GameOptions.defaultLayer)) {
					if (hitInfo.collider.gameObject.GetComponent<OccluderConnector>() != null) {
						removeGizmo ();
						selectedOccluder = hitInfo.collider.gameObject;
						showGizmo ();
					} else {
						selectedOccluder = null;
						removeGizmo ();
					}
				} else {
					selectedOccluder = null;
					removeGizmo ();
				}
			}
		}
	}

	/// <summary>
	/// Lays out three columns: cell settings with generate, the selected occluder's mode and size,
	/// and one create button per occluder type.
	/// </summary>
	private void window (int id) {
		GUI.DragWindow (new Rect(0,0,10000,20));

		GUILayout.BeginHorizontal ();
		GUILayout.BeginVertical ();

		GUILayout.BeginHorizontal (GUILayout.Width (100));
		GUILayout.Label ("Cell size");
		try {
			cellSize = float.Parse (GUILayout.TextField (cellSize.ToString("0.0#")));
		} catch {}
		GUILayout.EndHorizontal ();
		
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("Cell height");
		try {
			cellHeight = float.Parse (GUILayout.TextField (cellHeight.ToString ("0.0#")));
		} catch {}
		GUILayout.EndHorizontal ();

		if (GUILayout.Button ("generate")) {
			navmesh.cellSize = cellSize;
			navmesh.cellHeight = cellHeight;
			navmesh.generate ();
		}

		GUILayout.EndVertical ();

		GUILayout.Space (20);

		GUILayout.BeginVertical ();
		GUILayout.Label ("Selected occluder");
		GUILayout.BeginHorizontal ();
		// Each button is drawn before the gizmo check, so the layout is the same whether or not a
		// gizmo exists.
		if (GUILayout.Button ("move") && gizmo != null) {
			gizmo.setType (GizmoMode.Position);
		}
		if (GUILayout.Button ("rotate") && gizmo != null) {
			gizmo.setType (GizmoMode.Rotation);
		}
		GUILayout.EndHorizontal ();

		if (selectedOccluder != null) {
			GUILayout.Label ("size:");
			GUILayout.BeginHorizontal ();
			Vector3 scale = selectedOccluder.transform.localScale;
			GUILayout.Label ("X", GUILayout.Width (10));
			string s = GUILayout.TextField (selectedOccluder.transform.localScale.x.ToString("0.00##"), GUILayout.Width (40));
			try {
				scale.x = float.Parse (s);
			} catch {}
			
			GUILayout.Label ("Y", GUILayout.Width (10));
			s = GUILayout.TextField (selectedOccluder.transform.localScale.y.ToString("0.00##"), GUILayout.Width (40));
			try {
				scale.y = float.Parse (s);
			} catch {}
			
			GUILayout.Label ("Z", GUILayout.Width (10));
			s = GUILayout.TextField (selectedOccluder.transform.localScale.z.ToString("0.00##"), GUILayout.Width (40));
			try {
				scale.z = float.Parse (s);
			} catch {}

			// The gizmo is removed and added again only when a size actually changed.
			if (selectedOccluder.transform.localScale != scale) {
				selectedOccluder.transform.localScale = scale;
				removeGizmo ();
				showGizmo ();
			}
			GUILayout.EndHorizontal ();
		}
		GUILayout.EndVertical ();

		GUILayout.BeginVertical ();
		GUILayout.Label ("Create occluder");
		// New occluders appear at this object's position and rotation with unit size.
		foreach (string name in System.Enum.GetNames (typeof(OccluderType))) {
			if (GUILayout.Button (name, GUILayout.Width(100))) {
				OccluderType type = (OccluderType) System.Enum.Parse (typeof(OccluderType), name);
				occluders.Add (new Occluder (type, transform.position, transform.rotation, Vector3.one));
				destroyOccluders ();
				instantiateOccluders ();
			}
		}
		GUILayout.EndVertical ();

		GUILayout.EndHorizontal ();
	}

	[System.Serializable]
	public enum OccluderType {
		Cube,
		Capsule,
		Sphere
	}

	[System.Serializable]
	public class Occluder {
		public OccluderType type;

		public float x,y,z;
		public float rx,ry,rz;
		public float sx,sy,sz;

		public Occluder (OccluderType _type, Vector3 pos, Quaternion rot, Vector3 size) {
			type = _type;
			x = pos.x;
			y = pos.y;
			z = pos.z;
			rx = rot.eulerAngles.x;
			ry = rot.eulerAngles.y;
			rz = rot.eulerAngles.z;
			sx = size.x;
			sy = size.y;
			sz = size.z;
		}

		public OccluderConnector instantiate () {
			// Rebuilds rotation from the stored Euler angles. The caller must set the returned
			// connector's occluder field.
			GameObject o = (GameObject) Instantiate (Resources.Load ("Primitives/"+type.ToString()), new Vector3 (x,y,z), Quaternion.Euler (rx,ry,rz));
			o.transform.localScale = new Vector3 (sx,sy,sz);
			return o.AddComponent<OccluderConnector> ();
		}
	}

	public void OnSaveScene (SavedataProperties properties) {
		// navmesh.onSave runs only when the editor GUI exists.
		if (EditorGui.Self != null) {
			navmesh.onSave ();
		}

		// The id is cast to int for storage and back to uint on load, and the round trip keeps the
		// same 32 bits.
		properties.setInt ("Navmesh.id", (int) navmesh.id.Value);
		properties.setFloat ("Navmesh.cellSize", navmesh.cellSize);
		properties.setFloat ("Navmesh.cellHeight", navmesh.cellHeight);

		MemoryStream stream = new MemoryStream ();
		new BinaryFormatter ()  { Binder = new VersionDeserializationBinder () } .Serialize (stream, navmesh.cells);
		properties.setString ("Navmesh.cells", Convert.ToBase64String (stream.ToArray ()));

		stream = new MemoryStream ();
		new BinaryFormatter ()  { Binder = new VersionDeserializationBinder () }.Serialize (stream, navmesh.cellTags);
		properties.setString ("Navmesh.cellTags", Convert.ToBase64String (stream.ToArray ()));

		stream = new MemoryStream ();
		new BinaryFormatter ()  { Binder = new VersionDeserializationBinder () }.Serialize (stream, navmesh.portals);
		properties.setString ("Navmesh.portals", Convert.ToBase64String (stream.ToArray ()));

		stream = new MemoryStream ();
		new BinaryFormatter ()  { Binder = new VersionDeserializationBinder () }.Serialize (stream, occluders);
		properties.setString ("NavmeshBehaviour.occluders", Convert.ToBase64String (stream.ToArray ()));
	}

	public void OnLoadScene (SavedataProperties properties) {
		// Fetched again so that loading does not depend on Start having run.
		navmesh = GetComponentInChildren<Navmesh> ();
		
		navmesh.id = (uint) properties.getInt ("Navmesh.id");
		float cellSize = properties.getFloat ("Navmesh.cellSize");
		float cellHeight = properties.getFloat ("Navmesh.cellHeight");

		// A zero cell size means no navmesh was saved. The method returns after setting the id,
		// and the cell data and occluders are left untouched.
		if (cellSize == 0f) {
			return;
		}

		navmesh.init (cellSize, cellHeight);
		
		MemoryStream stream = null;
		BinaryFormatter binaryFormatter = new BinaryFormatter ();
		
		string s = properties.getString ("Navmesh.cells");
		// Missing cells or portals leave whatever init produced, while missing tags fall back to
		// an empty dictionary.
		if (!s.IsNullOrEmpty ()) {
			stream = new MemoryStream (Convert.FromBase64String (s));
			binaryFormatter.Binder = new VersionDeserializationBinder () ;
			navmesh.cells = (Dictionary<Navmesh.Key, List<Navmesh.Key>>) binaryFormatter.Deserialize (stream);
		}
		
		s = properties.getString ("Navmesh.cellTags");
		if (!s.IsNullOrEmpty ()) {
			stream = new MemoryStream (Convert.FromBase64String (s));
			binaryFormatter = new BinaryFormatter ();
			binaryFormatter.Binder = new VersionDeserializationBinder () ;
			navmesh.cellTags = (Dictionary<Navmesh.Key, List<int>>) binaryFormatter.Deserialize (stream);
		} else {
			navmesh.cellTags = new Dictionary<Navmesh.Key, List<int>>();
		}
		
		s = properties.getString ("Navmesh.portals");
		if (!s.IsNullOrEmpty ()) {
			stream = new MemoryStream (Convert.FromBase64String (s));
			binaryFormatter = new BinaryFormatter ();
			binaryFormatter.Binder = new VersionDeserializationBinder () ;
			navmesh.portals = (Dictionary<Navmesh.Key, List<uint>>) binaryFormatter.Deserialize (stream);
		}

		s = properties.getString ("NavmeshBehaviour.occluders");
		if (s != null) {
			stream = new MemoryStream (Convert.FromBase64String (s));
			binaryFormatter = new BinaryFormatter ();
			binaryFormatter.Binder = new VersionDeserializationBinder () ;
			occluders = (List<Occluder>) binaryFormatter.Deserialize (stream);
		} else {
			occluders = new List<Occluder> ();
		}

		if (navmesh.meshRenderer.enabled) {
			navmesh.meshRenderer.enable();
		}
	}
}
