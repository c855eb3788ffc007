/// <summary>
/// Supplies the effect prefab and sound for the animated badge base.
/// </summary>
public class AccuracyBoostEffectScript : AnimatedBadgeEffectScript {

	protected override void setupBadge() {
		effectName = "AccuracyBoostEffect";
		soundName = "blip";
	}

}
