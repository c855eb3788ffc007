/// <summary>
/// Supplies the effect prefab and sound for the animated badge base.
/// </summary>
public class CdReductionBoostEffectScript : AnimatedBadgeEffectScript {

	protected override void setupBadge() {
		effectName = "CdReductionBoostEffect";
		soundName = "blip";
	}

}
