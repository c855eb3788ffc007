/// <summary>
/// Configures the base shield with identity rotation, vertical orientation and the DarkBlueShield
/// effect.
/// </summary>
public class AbsorbingShieldScript : ShieldScript {

	protected override void init() {
		startingRotation = UnityEngine.Quaternion.identity;
		isVertical = true;
		shieldEffectName = "DarkBlueShield";
	}

}
