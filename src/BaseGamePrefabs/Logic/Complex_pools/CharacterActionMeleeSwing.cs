/// <summary>
/// A medium melee attack fired along the facing, activating at frame 2 and ending at 0.3.
/// </summary>
public class CharacterActionMeleeSwing : CharacterActionMeleeAttack
{
	protected override void _setupAttack()
	{
		bulletName = itemSpawnBullet;
		attackType = "meleeMedium";
		aimedBulletAngle = false;
        usageLocalizedArea = new LocalizedArea("Melee");
    }
}
