/// <summary>
/// At the activation point, rolls the loot preset spawnCount times at the character's position.
/// When the preset is empty it falls back to itemSpawnBullet, which is stored back into the field.
/// Every dropped object is registered as a counted child of the NPC targeting behaviour under
/// addChildrenToGroup, and then the action finishes.
/// </summary>
public class CharacterActionSpawnItems : CharacterActionAnimated
{
	public string lootPreset;
    public int spawnCount;
    public string addChildrenToGroup;

    protected override void _animatedActionActivation()
    {
        EvilAudioManager.Self.PlaySFX3D("3DSOUND", "spawnItem", controller.transform);

        if (lootPreset.IsNullOrEmpty())
        {
            lootPreset = itemSpawnBullet;
        }

        for (int i = 0; i < spawnCount; ++i)
        {
            var gos = LootSystem.rollAndDropLoot(lootPreset, controller.transform.position, controller, BelsalorGameplay.Self.activeLevel.levelConfiguration.signatureTagset);
            foreach (var go in gos)
            {
                npcController.targetingBehaviour.addCountedChild(go.gameObject.GetComponent<ObjectController>(), addChildrenToGroup);
            }
        }
        animStateBusy = false;
        actionIsActive = false;

        finishAction();
    }
}
