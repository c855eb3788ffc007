/*
 * Puts a door's marker on the minimap as a hidden quad made by MinimapArea.createQuad. setup adds
 * the component (this class or a subclass) and gives it the frames and the quad's material. Once
 * show activates the object, Update steps to the next frame every blinkPeriod seconds.
 */
using UnityEngine;

/// <summary>
/// A door on the minimap: a short bar that blinks between its two colours once discovered (show).
/// </summary>
public class MinimapDoor : MonoBehaviour
{
	public float blinkPeriod = 0.5f;

	protected Texture2D[] frames;
	protected Material material;
	private int frame;
	private float lastSwitch;

	public static MinimapDoor create(DoorBehaviour door)
	{
		return setup<MinimapDoor>("minimapDoor", door.transform.position, new Vector2(Minimap.doorWidth, 1), Minimap.doorTexture);
	}

	protected static T setup<T>(string name, Vector3 worldPosition, Vector2 worldSize, Texture2D[] frames) where T : MinimapDoor
	{
		GameObject quad = MinimapArea.createQuad(Minimap.Self.transform, worldPosition, worldSize, frames[0], -1.8f);
		quad.name = name;
		T icon = quad.AddComponent<T>();
		icon.frames = frames;
		icon.material = quad.GetComponent<MeshRenderer>().material;
		quad.SetActive(false);
		return icon;
	}

	public void show()
	{
		gameObject.SetActive(true);
	}

	void Update()
	{
		if (Time.time - lastSwitch < blinkPeriod) return;
		lastSwitch = Time.time;
		// Wraps round after the last frame, so two frames alternate 0, 1, 0, 1.
		frame = (frame + 1) % frames.Length;
		material.SetTexture("_MainTex", frames[frame]);
	}
}
