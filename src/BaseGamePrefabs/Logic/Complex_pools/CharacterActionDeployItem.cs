/*
 * At the activation point, spawns spawnCount loot drops from a preset named after the item plus a
 * tier. Each drop is moved next to the character along the NPC target's direction and registered
 * as a counted child of the targeting behaviour under addChildrenToGroup.
 */
using UnityEngine;
public class CharacterActionDeployItem : CharacterActionAnimated
{
    public string itemName;
    public int spawnCount;
    public int itemToDeployTier = 0;
    public string addChildrenToGroup;

    protected override void _animatedActionActivation()
    {
		EvilAudioManager.Self.PlaySFX3D("3DSOUND", "spawnItem", controller.transform);

        // Empty fields fall back to itemSpawnBullet and to the controller's tier; the fallbacks
        // are written into the fields, so later activations reuse them.
        if (itemName.IsNullOrEmpty())
        {
            itemName = itemSpawnBullet;
        }

        if (itemToDeployTier == 0)
        {
            itemToDeployTier = controller.tier;
        }

        // For example, item name "X" with tier 2 rolls preset "X2".
        string lootName = itemName + itemToDeployTier.ToString();

        for (int i = 0; i < spawnCount; ++i)
        {
            var go = LootSystem.rollAndDropLoot(lootName, controller.transform.position, controller, BelsalorGameplay.Self.activeLevel.levelConfiguration.signatureTagset, 1, -1)[0];
            // Only the first roll result is kept; the direction's 2D x,y become the world x,z
            // offset from the character.
            Vector2 dir = npcController.target.getDirection(0f, true);
            go.gameObject.transform.position = controller.transform.position + new Vector3(dir.x, 0f, dir.y);
            npcController.targetingBehaviour.addCountedChild(go.gameObject.GetComponent<ObjectController>(), addChildrenToGroup);
        }
        animStateBusy = false;
        actionIsActive = false;
        finishAction();
    }
}
