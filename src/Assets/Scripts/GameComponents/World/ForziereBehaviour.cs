/*
 * Makes a chest open when its ThrowBehaviour reports that it has stopped after a throw. Opening
 * switches to the open material, moves the collider centre and the sprite, and sets the
 * ObjectController's collider size. It then marks the unit with an "emptyChest" perk, rolls loot
 * for the thrower and clears the drop category. When the pooled object is deactivated, the chest
 * closes back to the collider values captured at Start.
 */
using UnityEngine;

public class ForziereBehaviour : MonoBehaviour
{
    public Material closedMaterial, openMaterial;
    public Vector3 openSize, openCenter;
    Vector3 closedSize, closedCenter;
    GameObject chestSprite;
    BoxCollider myBox;
    GameUnitConnector connector;
    ObjectController objectController;

    void Start()
    {
        connector = GetComponent<GameUnitConnector>();
        PooledObjectControllerBehaviour pooledBehaviour = GetComponent<PooledObjectControllerBehaviour>();
        pooledBehaviour.onActivation += onObjectActivated;
        pooledBehaviour.onDeactivation += onObjectDeactivated;
        myBox = GetComponent<BoxCollider>();
        chestSprite = GetComponent<PerspectiveScaleFixer>().mySprite;
        // Captured before any opening so that closeChest can restore the original collider.
        closedCenter = myBox.center;
        closedSize = myBox.size;
        objectController = GetComponent<ObjectController>();

        // Every stop after a throw opens the chest and drops loot, and the thrower is passed on to
        // the loot roll.
        GetComponent<ThrowBehaviour>().collidedAndStops += delegate (CharacterController thrower)
        {
            dropChestLoot(thrower);
        };
    }

    void onObjectDeactivated(PooledObjectControllerBehaviour myself)
    {
        closeChest();
    }

    void onObjectActivated(PooledObjectControllerBehaviour myself)
    {

    }


    public void dropChestLoot(CharacterController thrower)
    {
        openChest();
        connector.gameUnit.addPerk("emptyChest");
        LootSystem.rollAndDropLoot(connector, thrower);
        // Cleared only after the roll, so the roll still sees the category.
        connector.gameUnit.rpgUnit.objectStats["Fixed"]["dropLootCategory"].asString = string.Empty;
    }


    private void openChest()
    {
        GetComponentInChildren<MeshRenderer>().sharedMaterial = openMaterial;
        myBox.center = openCenter;
        // The open size goes to ObjectController.boxColliderOriginalSize, while the centre is
        // written to the collider directly.
        objectController.boxColliderOriginalSize = openSize;
        // The sprite's local position follows the collider centre in both states.
        chestSprite.transform.localPosition = openCenter;
    }

    private void closeChest()
    {
        GetComponentInChildren<MeshRenderer>().sharedMaterial = closedMaterial;
        myBox.center = closedCenter;
        objectController.boxColliderOriginalSize = closedSize;
        chestSprite.transform.localPosition = closedCenter;
    }
}
