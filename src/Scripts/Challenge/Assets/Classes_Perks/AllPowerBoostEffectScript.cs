/// <summary>
/// Supplies the effect prefab and sound for the animated badge base.
/// </summary>
public class AllPowerBoostEffectScript : AnimatedBadgeEffectScript {

	protected override void setupBadge() {
		effectName = "AllPowerBoostEffect";
		soundName = "blip";
	}

}
