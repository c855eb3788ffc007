/// <summary>
/// A ranged attack aimed at the target using flingMedium timing: activation at frame 2, end at 0.3.
/// </summary>
public class CharacterActionFlingMedium : CharacterActionMeleeAttack
{
	protected override void _setupAttack()
	{
		bulletName = itemSpawnBullet;
		attackType = "flingMedium";
		aimedBulletAngle = true;
        usageLocalizedArea = new LocalizedArea("Ranged");
    }
}
