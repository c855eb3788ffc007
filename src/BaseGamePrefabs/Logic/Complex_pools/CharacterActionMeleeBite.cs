/// <summary>
/// A melee bite fired straight ahead, activating at frame 5 and ending at 0.4.
/// </summary>
public class CharacterActionMeleeBite : CharacterActionMeleeAttack
{
	protected override void _setupAttack()
	{
		bulletName = itemSpawnBullet;
		attackType = "meleeBite";
		aimedBulletAngle = false;
        usageLocalizedArea = new LocalizedArea("Melee");
    }
}
