/*
 * Editor-configurable trigger volume whose child objects are alternative primitive shapes.
 * selectPrimitive activates the child with the chosen name and deactivates the rest, and the
 * window lets the user pick a shape, type its scale and set a translucent color. When colliders
 * meet, TRIGGER_ENTER and TRIGGER_EXIT go through MessageDispatcher to each side that has a
 * GameUnitConnector, naming the other unit. Shape, color and scale are stored in and restored from
 * SavedataProperties on scene save and load.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerBehaviour : MonoBehaviour {

	private Rect windowRect = new Rect(100,100,250,450);

	/// <summary>
	/// Parallel lists: index i in both refers to the same child, and currentI indexes into both.
	/// </summary>
	private List<Transform> primitives = new List<Transform>();
	private List<string> primitiveNames = new List<string>();

	private Color32 color;
	private Texture2D t;

	private Transform currentPrimitive;
	private int currentI;



	public void Awake() {
		this.color = (Color32)Color.white;
		this.color.a = 100;

		// Children are taken in hierarchy order, and the first is selected afterwards, so at least
		// one child must exist.
		foreach(Transform primitive in transform) {
			this.primitives.Add(primitive);

			this.primitiveNames.Add(primitive.name);

			// Reading material creates a per-object instance; assigning it back as sharedMaterial
			// means later color changes touch only this primitive.
			primitive.GetComponent<Renderer>().sharedMaterial = primitive.GetComponent<Renderer>().material;
		}

		this.selectPrimitive(this.primitiveNames[0]);
	}

	public void Update() {

		// A sphere keeps a uniform scale: any mismatch resets all axes to x, so (2,3,1) becomes
		// (2,2,2).
		if(this.currentPrimitive.name == "Sphere") {
			if(transform.localScale.x != transform.localScale.y ||
			   transform.localScale.x != transform.localScale.z ||
			transform.localScale.y != transform.localScale.z) {
				transform.localScale = Vector3.one * transform.localScale.x;
			}
		}
	}

	private void selectPrimitive(string name) {
		// An empty name leaves the current selection and color as they are.
		if(name == string.Empty) return;

		int i = 0;
		foreach(Transform primitive in primitives) {
			if(primitive.name == name) {
				primitive.gameObject.SetActive(true);
				this.currentPrimitive = primitive;
				this.currentI = i;
			} else {
				primitive.gameObject.SetActive(false);
			}
			i++;
		}

		this.applyColor();
	}

	public void OnEditorGUI() {
		// Height is a 170 base plus 30 per primitive; for example, 4 primitives give 290.
		this.windowRect.height = 170 + primitives.Count * 30;
		this.windowRect = GUI.Window(674, this.windowRect, this.window , "Trigger");
	}

	private void window(int id) {
		GUI.DragWindow(new Rect(0,0,10000,20));

		GUILayout.BeginVertical();

		// One entry per row; picking a different index switches the active primitive.
		int i = GUILayout.SelectionGrid(this.currentI, this.primitiveNames.ToArray(), 1);
		if(i != this.currentI) {
			this.selectPrimitive(this.primitiveNames[i]);
		}

		GUILayout.Label("Scale");

		GUILayout.BeginHorizontal();
		Vector3 scale = transform.localScale;

		GUILayout.Label("X",GUILayout.Width(10));
		// Text that fails to parse leaves the axis unchanged, because the exception is swallowed
		// and scale already holds the current value.
		string f = GUILayout.TextField(transform.localScale.x.ToString("0.00##"),GUILayout.Width(60));
		try {
			scale.x = float.Parse(f);
		} catch {}
		// For a sphere only X is editable, and it is copied to Y and Z.
		if(this.currentPrimitive.name == "Sphere") {
			scale.y = scale.x;
			scale.z = scale.x;
		} else {
			GUILayout.Label("Y",GUILayout.Width(10));
			f = GUILayout.TextField(transform.localScale.y.ToString("0.00##"),GUILayout.Width(60));
			try {
				scale.y = float.Parse(f);
			} catch {}

			GUILayout.Label("Z",GUILayout.Width(10));
			f = GUILayout.TextField(transform.localScale.z.ToString("0.00##"),GUILayout.Width(60));
			try {
				scale.z = float.Parse(f);
			} catch {}
		}

		this.applyScale(scale);

		GUILayout.EndHorizontal();

		GUILayout.EndVertical();


		GUILayout.Label("Color");

		// Alpha is forced to 50 each time the window draws, replacing the 100 set in Awake.
		this.color.a = 50;

		GUILayout.BeginHorizontal();
		// If one channel fails to parse, the remaining channels are skipped for that frame. Values
		// outside 0 to 255 make Byte.Parse throw and are ignored.
		try {
			this.color.r = System.Byte.Parse(GUILayout.TextField(this.color.r.ToString()));
			this.color.g = System.Byte.Parse(GUILayout.TextField(this.color.g.ToString()));
			this.color.b = System.Byte.Parse(GUILayout.TextField(this.color.b.ToString()));
		} catch {}
		GUILayout.EndHorizontal();

		this.applyColor();
		// The swatch is drawn 25 pixels below the color row's rect and is 50 pixels high.
		Rect r = GUILayoutUtility.GetLastRect();
		r.y += 25;
		r.height = 50;
		GUI.DrawTexture(r, this.t);
	}

	/// <summary>
	/// Keeps the 1×1 preview texture and the active primitive's material in the same color; the
	/// texture is created on first use.
	/// </summary>
	private void applyColor() {
		if(t == null) {
			this.t = new Texture2D(1,1);
		}
		this.t.SetPixel(0, 0, this.color);
		this.t.Apply();

		this.currentPrimitive.GetComponent<Renderer>().material.color = this.color;
	}

	private void applyScale(Vector3 scale) {
		transform.localScale = scale;
	}



	public void OnTriggerEnter(Collider collider) {

		// Each side that has a GameUnitConnector is told the other side's name, or an empty string
		// when the other side has none.
		GameUnitConnector gameUnit = this.GetComponent<GameUnitConnector>();
		GameUnitConnector collidedGameUnit = collider.GetComponent<GameUnitConnector>();

		string myName = string.Empty;
		if(gameUnit != null) {
			myName = gameUnit.gameUnit["Generics"]["Name"].asString;
		}

		string other = string.Empty;
		if(collidedGameUnit != null) {
			other = collidedGameUnit.gameUnit["Generics"]["Name"].asString;
		}

		if(gameUnit) {
			MessageDispatcher.Self.sendMessage(-1, gameUnit.gameUnit.getID(), "TRIGGER_ENTER", other);
		}
		if(collidedGameUnit) {
			MessageDispatcher.Self.sendMessage(-1, collidedGameUnit.gameUnit.getID(), "TRIGGER_ENTER", myName);
		}
	}

	public void OnTriggerExit(Collider collider) {
		// Mirrors OnTriggerEnter, sending TRIGGER_EXIT instead.
		GameUnitConnector gameUnit = this.GetComponent<GameUnitConnector>();
		GameUnitConnector collidedGameUnit = collider.GetComponent<GameUnitConnector>();

		string myName = string.Empty;
		if(gameUnit != null) {
			myName = gameUnit.gameUnit["Generics"]["Name"].asString;
		}

		string other = string.Empty;
		if(collidedGameUnit != null) {
			other = collidedGameUnit.gameUnit["Generics"]["Name"].asString;
		}

		if(gameUnit) {
			MessageDispatcher.Self.sendMessage(-1, gameUnit.gameUnit.getID(), "TRIGGER_EXIT", other);
		}
		if(collidedGameUnit) {
			MessageDispatcher.Self.sendMessage(-1, collidedGameUnit.gameUnit.getID(), "TRIGGER_EXIT", myName);
		}
	}



	public void OnSaveScene(SavedataProperties properties) {
		// Color channels are saved as ints and scale as three floats; alpha is not saved.
		properties.setString("TriggerPrimitive.name", this.primitiveNames[this.currentI]);
		properties.setInt("TriggerColor.r", this.color.r);
		properties.setInt("TriggerColor.g", this.color.g);
		properties.setInt("TriggerColor.b", this.color.b);
		properties.setFloat("TriggerSize.x", this.transform.localScale.x);
		properties.setFloat("TriggerSize.y", this.transform.localScale.y);
		properties.setFloat("TriggerSize.z", this.transform.localScale.z);
	}

	public void OnLoadScene(SavedataProperties properties) {
		this.selectPrimitive(properties.getString("TriggerPrimitive.name"));
		// Missing keys read as 0, so a record without these keys gives black and a zero scale.
		this.color.r = (byte)properties.getInt("TriggerColor.r");
		this.color.g = (byte)properties.getInt("TriggerColor.g");
		this.color.b = (byte)properties.getInt("TriggerColor.b");
		applyColor();
		Vector3 s = new Vector3();
		s.x = properties.getFloat("TriggerSize.x");
		s.y = properties.getFloat("TriggerSize.y");
		s.z = properties.getFloat("TriggerSize.z");
		this.applyScale(s);
	}

}
