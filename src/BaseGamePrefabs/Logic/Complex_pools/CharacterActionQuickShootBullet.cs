/// <summary>
/// A fast shot aimed at the target, with NPC range set to the target distance: frame 3, end at 0.2.
/// </summary>
public class CharacterActionQuickShootBullet : CharacterActionMeleeAttack
{
	protected override void _setupAttack()
	{
		bulletName = itemSpawnBullet;
		attackType = "machinegun";
		aimedBulletAngle = true;
        aimedBulletRange = true;
        usageLocalizedArea = new LocalizedArea("Boss 360");
    }
}
