/*
 * Lets an editor user pick one of this object's child shapes as a spawn area, resize it and tint
 * it through an IMGUI window, and saves and restores those choices. Awake collects the children,
 * gives each its own material and shows the first one. selectPrimitive activates the child with
 * the given name, hides the rest and records it in currentPrimitive and currentI, which window,
 * applyColor, Update and the save methods all read. Start registers the object as "SpawnArea", and
 * Update keeps a sphere scaled evenly.
 */
using UnityEngine;
using System.Collections.Generic;

public class AreaBehaviour : MonoBehaviour {

	private Color32 color;
	private Rect windowRect = new Rect(100, 100, 250, 450);
	private List<Transform> primitives = new List<Transform>();
	private List<string> primitiveNames = new List<string>();
	private Texture2D colorSwatch;
	private Transform currentPrimitive;
	private int currentI;

	public void Awake () {
		color = Color.blue;
		// Color.blue becomes (0,0,255,255) as a Color32, and the alpha is then lowered to 150 out
		// of 255.
		color.a = 150;

		foreach (Transform child in transform) {
			primitives.Add(child);
			primitiveNames.Add (child.name);
			// Reading Renderer.material makes a per-renderer copy, so later colour changes reach
			// only this child and not other objects that share the material.
			child.GetComponent<Renderer>().sharedMaterial = child.GetComponent<Renderer>().material;
		}

		// Requires at least one child, otherwise primitiveNames[0] throws.
		selectPrimitive (primitiveNames [0]);
	}

	public void Start () {
		GameUnitConnector go = GetComponent<GameUnitConnector>();
		SceneManager.Self.registerGameUnit(go, "SpawnArea");
	}

	public void Update () {
		// A sphere takes its x scale on every axis, so (2,3,4) becomes (2,2,2).
		if (currentPrimitive.name == "Sphere") {
			if (transform.localScale.x != transform.localScale.y || transform.localScale.x != transform.localScale.z || transform.localScale.y != transform.localScale.z) {
				transform.localScale = Vector3.one * transform.localScale.x;
			}
		}
	}

	private void selectPrimitive (string name) {
		if (name==string.Empty) {
			return;
		}

		int i = 0;
		foreach (Transform primitive in primitives) {
			if (primitive.name == name) {
				primitive.gameObject.SetActive(true);
				currentPrimitive = primitive;
				currentI = i;
			} else {
				primitive.gameObject.SetActive(false);
			}

			i++;
		}
		applyColor ();
	}
	
	public void OnEditorGUI () {
		// Adds 30 pixels of height per selectable shape, so three shapes give 260.
		windowRect.height = 170+primitives.Count*30;
		windowRect = GUI.Window(674, windowRect, window, "Trigger");
	}

	private void window (int id) {
		GUI.DragWindow(new Rect(0,0,10000,20));
		GUILayout.BeginVertical();

		int selectedI = GUILayout.SelectionGrid (currentI, primitiveNames.ToArray (), 1);
		if (selectedI != currentI) {
			selectPrimitive(primitiveNames[selectedI]);
		}

		GUILayout.Label ("Scale");

		GUILayout.BeginHorizontal();
		Vector3 scale = transform.localScale;
		GUILayout.Label ("X", GUILayout.Width (10));
		// A field that fails to parse leaves that axis at its current value, and the field is
		// redrawn from localScale on the next frame.
		string s = GUILayout.TextField (transform.localScale.x.ToString("0.00##"), GUILayout.Width (60));
		try {
			scale.x = float.Parse (s);
		} catch {}

		// Only X is editable for a sphere, and Y and Z copy it.
		if (currentPrimitive.name == "Sphere") {
			scale.y = scale.x;
			scale.z = scale.x;
		} else {
			GUILayout.Label ("Y", GUILayout.Width (10));
			s = GUILayout.TextField (transform.localScale.y.ToString("0.00##"), GUILayout.Width (60));
			try {
				scale.y = float.Parse (s);
			} catch {}

			GUILayout.Label ("Z", GUILayout.Width (10));
			s = GUILayout.TextField (transform.localScale.z.ToString("0.00##"), GUILayout.Width (60));
			try {
				scale.z = float.Parse (s);
			} catch {}
		}

		applyScale (scale);
		GUILayout.EndHorizontal();

		GUILayout.EndVertical ();

		GUILayout.Label ("Color");

		// Alpha is reset on every draw, so only RGB can be edited.
		color.a = 150;

		GUILayout.BeginHorizontal ();
		// byte.Parse rejects values outside 0..255. When one field fails, the fields after it are
		// not parsed on that frame and keep their old values.
		try {
			color.r = byte.Parse (GUILayout.TextField (color.r.ToString ()));
			color.g = byte.Parse (GUILayout.TextField (color.g.ToString ()));
			color.b = byte.Parse (GUILayout.TextField (color.b.ToString ()));
		} catch {}
		GUILayout.EndHorizontal ();

		applyColor ();

		// After EndHorizontal, this is the rectangle of the RGB row, so the swatch is drawn 25
		// pixels below it and 50 pixels tall.
		Rect r = GUILayoutUtility.GetLastRect ();
		r.y+=25;
		r.height = 50;
		GUI.DrawTexture (r, colorSwatch);
	}

	/// <summary>
	/// Only the current shape is recoloured. selectPrimitive calls this again, so a newly chosen
	/// shape picks up the colour.
	/// </summary>
	private void applyColor () {
		if (colorSwatch == null) {
			colorSwatch = new Texture2D (1, 1);
		}
		colorSwatch.SetPixel (0, 0, color);
		colorSwatch.Apply ();

		currentPrimitive.GetComponent<Renderer>().material.color = color;
	}

	private void applyScale (Vector3 scale) {
		transform.localScale = scale;
	}

	public void OnSaveScene (SavedataProperties properties) {
		properties.setString ("AreaPrimitive.name", primitiveNames [currentI]);

		properties.setInt ("AreaColor.r", color.r);
		properties.setInt ("AreaColor.g", color.g);
		properties.setInt ("AreaColor.b", color.b);

		properties.setFloat ("AreaSize.x", transform.localScale.x);
		properties.setFloat ("AreaSize.y", transform.localScale.y);
		properties.setFloat ("AreaSize.z", transform.localScale.z);
	}

	/// <summary>
	/// An empty saved name makes selectPrimitive return early and keep the current shape. Alpha is
	/// not saved and stays at 150.
	/// </summary>
	public void OnLoadScene (SavedataProperties properties) {
		selectPrimitive (properties.getString ("AreaPrimitive.name"));

		color.r = (byte) properties.getInt ("AreaColor.r");
		color.g = (byte) properties.getInt ("AreaColor.g");
		color.b = (byte) properties.getInt ("AreaColor.b");

		applyColor ();

		Vector3 size = new Vector3();
		size.x = properties.getFloat("AreaSize.x");
		size.y = properties.getFloat("AreaSize.y");
		size.z = properties.getFloat("AreaSize.z");

		applyScale (size);
	}
}
