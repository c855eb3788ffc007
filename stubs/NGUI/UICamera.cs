// Stands in for NGUI (UICamera): real: delivers the events of a player (hover, press, click, select, submit,
// typing) to a GameObject as the messages NGUI sends, and keeps the hovered and selected objects.
// No rays are cast: the caller (the host, a test) names the object the event reaches.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static GameObject hovered;
	static GameObject selected;

	public static GameObject hoveredObject
	{
		get { return hovered; }
		set { change(ref hovered, value, "OnHover"); }
	}

	public static GameObject selectedObject
	{
		get { return selected; }
		set { change(ref selected, value, "OnSelect"); }
	}

	// Moves the hover or the selection, telling the object left (false) and the one reached (true).
	static void change(ref GameObject current, GameObject value, string funcName)
	{
		if (current == value) return;
		GameObject old = current;
		current = value;
		Notify(old, funcName, false);
		Notify(value, funcName, true);
	}

	// Sends a message to an active object; objects without a receiver ignore it.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		if (obj == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	// A player's click: hover, press, select, release, click.
	public static void Click(GameObject go)
	{
		hoveredObject = go;
		Notify(go, "OnPress", true);
		selectedObject = go;
		Notify(go, "OnPress", false);
		Notify(go, "OnClick", null);
	}

	public static void Submit(GameObject go)
	{
		selectedObject = go;
		Notify(go, "OnSubmit", null);
	}

	// Typed text ('\b' erases, '\n' submits) for the input on the object.
	public static void Type(GameObject go, string text)
	{
		selectedObject = go;
		Notify(go, "OnInput", text);
	}
}
