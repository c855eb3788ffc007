/// <summary>
/// At the activation point, rolls the spawn preset once at the character's tier with an empty
/// tagset, falling back to itemSpawnBullet. Each result is registered as a counted child under
/// addChildrenToGroup, and then the action finishes.
/// </summary>
public class CharacterActionSpawnNpcPack : CharacterActionAnimated
{
	public string spawnPreset;
	public string addChildrenToGroup;

    protected override void _animatedActionActivation()
    {
        EvilAudioManager.Self.PlaySFX3D("3DSOUND", "spawnItem", controller.transform);

        if (spawnPreset.IsNullOrEmpty())
        {
            spawnPreset = itemSpawnBullet;
        }

        var gos = LootSystem.rollAndDropLoot(spawnPreset, controller.transform.position, controller, string.Empty, controller.tier);

        foreach (var go in gos)
        {
            npcController.targetingBehaviour.addCountedChild(go.gameObject.GetComponent<ObjectController>(), addChildrenToGroup);
        }

        animStateBusy = false;
        actionIsActive = false;

        finishAction();
    }
}
