/// <summary>
/// Uses flingHeavy timing and aims at the target without a range override, with usage area
/// Ranged360.
/// </summary>
public class CharacterActionShootMissile : CharacterActionMeleeAttack
{
    protected override void _setupAttack()
    {
        bulletName = itemSpawnBullet;
		attackType = "flingHeavy";
		aimedBulletAngle = true;
        usageLocalizedArea = new LocalizedArea("Ranged360");
    }
}
