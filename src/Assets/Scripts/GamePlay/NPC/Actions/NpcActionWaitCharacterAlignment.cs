/*
 * Waits until a character with one of hitTags lies along one of the given ray directions from the
 * fire point within triggetDistance. It then optionally adds aggro toward that character and
 * succeeds. The base class casts the rays every 0.1 s, and its timeout still ends the wait with
 * failure.
 */
using UnityEngine;


public class NpcActionWaitCharacterAlignment : NpcActionWait
{
    public float triggetDistance;
    public float setAggro;
    public string[] hitTags;
    public Vector3[] directions;

    protected override void _waitAction()
    {
        if (directions != null)
        {
            for (int i = 0; i < this.directions.Length; i++)
            {
                // Trigger colliders count, and results go into the shared GameOptions.raycastHits
                // buffer, so hits beyond its size are dropped.
                int collisions = Physics.RaycastNonAlloc(controller.characterPrefab.bulletFirePoint.position, this.directions[i], GameOptions.raycastHits, this.triggetDistance, 1 << GameOptions.characterLayer, QueryTriggerInteraction.Collide);
                for (int o = 0; o < collisions; o++)
                {
                    CharacterController collidedController = SceneManager.Self.GetRootGameObject(GameOptions.raycastHits[o].transform).GetComponent<CharacterController>();
                    if (collidedController == null) continue;

                    bool isValidTarget = false;
                    if (this.hitTags != null)
                    {
                        for (int t = 0; t < this.hitTags.Length; t++)
                        {
                            if (collidedController.connector.gameUnit.isTagged(this.hitTags[t]))
                            {
                                isValidTarget = true;
                                break;
                            }
                        }
                    }

                    if (isValidTarget)
                    {
                        // Aggro is added only for a positive setAggro, and the first valid hit
                        // found ends the search.
                        if (this.setAggro>0)
                        {
                            npcController.targetingBehaviour.addAggro(this.setAggro, collidedController);
                        }

                        this.animStateBusy = false;
                        this.actionIsActive = false;
                        this.finishAction(true);
                        return;
                    }
                }
            }
        }
    }
}
