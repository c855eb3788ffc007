// Stands in for the community script MouseLook the game carried: real: turns its transform with the mouse axes
// while active (yaw from "Mouse X", pitch from "Mouse Y" kept within minimumY..maximumY).
using UnityEngine;

public class MouseLook : MonoBehaviour
{
	public enum RotationAxes
	{
		MouseXAndY = 0,
		MouseX = 1,
		MouseY = 2
	}

	public RotationAxes axes = RotationAxes.MouseXAndY;
	public bool active = true;
	public float sensitivityX = 15f;
	public float sensitivityY = 15f;
	public float minimumX = -360f;
	public float maximumX = 360f;
	public float minimumY = -60f;
	public float maximumY = 60f;

	float rotationY;

	void Start()
	{
		rotationY = -Signed(transform.localEulerAngles.x);
	}

	void Update()
	{
		if (!active) return;
		Vector3 angles = transform.localEulerAngles;
		if (axes != RotationAxes.MouseY)
		{
			angles.y += Input.GetAxis("Mouse X") * sensitivityX;
			// a range narrower than a full turn limits the yaw too
			if (maximumX - minimumX < 360f) angles.y = Mathf.Clamp(Signed(angles.y), minimumX, maximumX);
		}
		if (axes != RotationAxes.MouseX)
		{
			rotationY = Mathf.Clamp(rotationY + Input.GetAxis("Mouse Y") * sensitivityY, minimumY, maximumY);
			angles.x = -rotationY;
		}
		transform.localEulerAngles = angles;
	}

	// An angle of 0..360 as -180..180.
	static float Signed(float angle)
	{
		return angle > 180f ? angle - 360f : angle;
	}
}
