/// <summary>
/// Uses pistol timing, aims at the target, and sets NPC range to the target distance, with usage
/// area Boss360.
/// </summary>
public class CharacterActionShootMortar : CharacterActionMeleeAttack
{
	protected override void _setupAttack()
	{
		bulletName = itemSpawnBullet;
		attackType = "pistol";
		aimedBulletAngle = true;
        aimedBulletRange = true;
        usageLocalizedArea = new LocalizedArea("Boss360");
    }
}
