/// <summary>
/// Supplies the effect prefab and sound for the animated badge base.
/// </summary>
public class ArmorBoostEffectScript : AnimatedBadgeEffectScript {

	protected override void setupBadge() {
		effectName = "ArmorBoostEffect";
		soundName = "blip";
	}

}
