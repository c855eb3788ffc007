// A bullet an NPC keeps dropping behind itself every bulletDropTimer seconds (NPCController.startBulletDropping).
public class BulletToDrop
{
	public float bulletDropTimer;
	public float bulletDropLastTime;
	public int bulletDropimpactPower;
	public int bulletDropstunPower;
	public string bulletDropOnHitPerks;
	public string bulletOnKillLootTable;

	/// <summary>
	/// Each argument is stored unchecked, so null perk or loot-table strings and a zero or negative
	/// timer pass through as given.
	/// </summary>
	public BulletToDrop(float dropTimer, int impactPower, int stunPower, string onHitPerks, string onKillLootTable)
	{
		bulletDropTimer = dropTimer;
		// No drop is recorded yet, so the last drop time starts at zero.
		bulletDropLastTime = 0f;
		bulletDropimpactPower = impactPower;
		bulletDropstunPower = stunPower;
		bulletDropOnHitPerks = onHitPerks;
		bulletOnKillLootTable = onKillLootTable;
	}
}
