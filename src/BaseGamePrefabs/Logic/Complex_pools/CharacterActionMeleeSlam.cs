/// <summary>
/// A heavy melee attack fired along the facing, activating at frame 7 and ending at 0.6.
/// </summary>
public class CharacterActionMeleeSlam : CharacterActionMeleeAttack
{
    protected override void _setupAttack()
    {
        bulletName = itemSpawnBullet;
		attackType = "meleeHeavy";
        aimedBulletAngle = false;
        usageLocalizedArea = new LocalizedArea("Melee");
    }
}
