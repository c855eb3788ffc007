/// <summary>
/// A light melee attack fired along the facing, activating at frame 2 and ending at 0.2.
/// </summary>
public class CharacterActionMeleeStab: CharacterActionMeleeAttack
{
	protected override void _setupAttack()
	{
		bulletName = itemSpawnBullet;
		attackType = "meleeLight";
		aimedBulletAngle = false;
        usageLocalizedArea = new LocalizedArea("Melee");
    }
}
