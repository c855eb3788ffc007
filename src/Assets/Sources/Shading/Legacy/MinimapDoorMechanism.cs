using UnityEngine;

/// <summary>
/// A door mechanism (lever, switch) on the minimap: its animated icon, shown once its room is open.
/// </summary>
public class MinimapDoorMechanism : MinimapDoor
{
	public static MinimapDoorMechanism create(DoorMechanism mechanism)
	{
		return setup<MinimapDoorMechanism>("minimapDoorMechanism", mechanism.transform.position, Vector2.one * 2, Minimap.doorMechanismTexture);
	}
}
