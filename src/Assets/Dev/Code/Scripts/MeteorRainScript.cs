/*
 * Drops meteors as bullets that start rainStartHeight above chosen ground points. As a ticking
 * perk, it fires one meteor every 0.3 s around the owner until meteorNumber have fallen, then
 * detaches. The static helpers choose where each meteor falls: the rain variant spreads hits
 * across units through a shared avoid list, the single variant aims at the first eligible unit,
 * and the aimed variant uses a given point. The first two fall back to random on-screen points.
 * Every spawn is reported through onMeteorSpawned.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeteorRainScript : GenericTickingScript
{
    /// <summary>
    /// Called with each bullet right after it is created.
    /// </summary>
    public delegate void OnMeteorSpawned(DroppedBulletBehaviour bullet);
    int firedMeteors;
    float rainTargetRadius = 4;
    /// <summary>
    /// Margin passed to isTargetOnCamera when checking both targets and fallback points.
    /// </summary>
    static float verticalCheckRadius = 1f;
    public string meteorBulletName = string.Empty;
    public int meteorDamage = 1;
    public int meteorStun = 0;
    public string meteorPerks = string.Empty;
    Vector3 rainCenter;
    public string[] hittableTags;
    public OnMeteorSpawned onMeteorSpawned;
    public int meteorNumber = 1;
    /// <summary>
    /// Units already targeted; kept across ticks so successive meteors spread out until every
    /// candidate has been used.
    /// </summary>
    List<DamageReceiver> alreadyComputedTargets;

    protected override void setupDot()
    {

        // Allocated here so the list exists before the first dotTick.
        alreadyComputedTargets = new List<DamageReceiver>();
        tickingTime = 0.3f;
        // Starting centre; dotTick refreshes it while the owner lives.
        rainCenter = characterController.transform.position;
    }

    protected override void dotTick()
    {
        // After death the centre stays at the last living position, so the remaining meteors still
        // fall there.
        if (!characterController.isDead())
            rainCenter = characterController.transform.position; //if the meteor rain owner is dead, stop following it!
        fireOneMeteorOfARain(rainCenter, rainTargetRadius, hittableTags, meteorBulletName, meteorDamage, meteorStun, meteorPerks, characterController, onMeteorSpawned, ref alreadyComputedTargets);
        firedMeteors++;
    // With meteorNumber 5 and a tick every 0.3 s, the rain takes at least 1.5 s before the script
    // detaches.
    if (firedMeteors >= meteorNumber)
            characterController.removePerkScript(this);
        
    }

    /// <summary>
    /// Picks one target and spawns a meteor over it. A candidate is a unit on the character layer
    /// within the radius that is not invulnerable, not stunned, not in targetsToAvoid, on camera
    /// and tagged with any hittable tag. Each examined unit is recorded in targetsToAvoid. Returns
    /// the spawned bullet.
    /// </summary>
    public static DroppedBulletBehaviour fireOneMeteorOfARain(Vector3 rainCenter, float targetingRadius, string[] hittableTags, string meteorBulletName, int meteorDamage, int meteorStun, string meteorPerks, CharacterController trueDealer, OnMeteorSpawned onMeteorSpawned, ref List<DamageReceiver> targetsToAvoid)
    {
        DroppedBulletBehaviour bullet = null;
        // Allows at most two search passes; the second runs only after the avoid list has been
        // cleared.
        int passes = 0;
        do
        {
            // Fills the shared detectedColliders buffer; hits beyond its length are dropped, and
            // the next query overwrites it.
            int detTargNum = Physics.OverlapSphereNonAlloc(rainCenter, targetingRadius, GameOptions.detectedColliders, 1 << GameOptions.characterLayer, QueryTriggerInteraction.Collide);
            for (int j = 0; j < detTargNum; j++)
            {
                DamageReceiver res = SceneManager.Self.GetRootGameObject(GameOptions.detectedColliders[j].transform).GetComponent<DamageReceiver>();
                if (res != null && !res.characterController.characterPrefab.invulnerable && !res.characterController.isStunned() && !targetsToAvoid.Contains(res) && CameraController.isTargetOnCamera(res.transform.position, verticalCheckRadius))
                {
                    bool foundEnemy=false;
                    for(int i=0;i<hittableTags.Length; i++)
	                    {
                            if (res.gameUnit.isTagged(hittableTags[i]))
                            {
                                foundEnemy = true;
                                break;
                            }
		                }
                    // Added before the tag check, so units without a hittable tag are also skipped
                    // on later searches until the list is cleared.
                    targetsToAvoid.Add(res); //we already computed this target, we don't want to fire two meteors on its head, if other's aren't available
                    if (foundEnemy)
                    {
                        bullet = DroppedBulletBehaviour.create(meteorBulletName, trueDealer, res.transform.position + Vector3.up * GameOptions.Self.rainStartHeight, meteorDamage, meteorStun, meteorPerks, hittableTags);
                        if (onMeteorSpawned != null)
                            onMeteorSpawned(bullet);
                        break;


                    }
                    
                }
            }
            // A miss with a non-empty list is taken to mean every eligible unit was already hit,
            // so the list is cleared and searched again.
            if (bullet == null && targetsToAvoid.Count!=0)  //state all the tests above are fullfilled, except for the "already computed targets", because we suppose that there are no other targets available
            {
                targetsToAvoid.Clear();
            }

        } while (bullet == null && ++passes < 2); //If there's no other target available, restart the computation, allowing the previously computed to fall under another meteor again!

        // Still nothing after both passes, for example when no hittable unit is on screen.
        if (bullet == null) // no targets were available, aim randomly then
        {
            Vector3 targetPosition;
             int trials=1;
            do
            {
                // Gives up after 20 off-screen samples and drops on rainCenter itself.
                if (trials > 20)//not to risk it.
                {
                    targetPosition = rainCenter;
                    break;
                }
                Vector2 insideCircle = UnityEngine.Random.insideUnitCircle * targetingRadius;
                // The circle is stretched along Z by 1/cos of the camera's fixed X rotation; at
                // 60°, Z offsets double.
                targetPosition = rainCenter + new Vector3(insideCircle.x, 0, insideCircle.y * (1 / Mathf.Cos(GameOptions.Self.cameraFixedRotation.x * Mathf.Deg2Rad)));
                trials++;
            } while (!CameraController.isTargetOnCamera(targetPosition, verticalCheckRadius));
            bullet = DroppedBulletBehaviour.create(meteorBulletName, trueDealer, targetPosition + Vector3.up * GameOptions.Self.rainStartHeight, meteorDamage, meteorStun, meteorPerks, hittableTags);
            if (onMeteorSpawned != null)
                onMeteorSpawned(bullet);
        }
        return (bullet);
    }

    /// <summary>
    /// Single-meteor variant: one pass, no avoid list, aims at the first eligible unit in query
    /// order, and reports the chosen ground point through groundHitPoint.
    /// </summary>
    public static DroppedBulletBehaviour fireOneMeteor(Vector3 rainCenter, float targetingRadius, string[] hittableTags, string meteorBulletName, int meteorDamage, int meteorStun, string meteorPerks, CharacterController trueDealer, OnMeteorSpawned onMeteorSpawned, out Vector3 groundHitPoint)
    {
        {
            // Meets the out assignment rule; both later paths overwrite it.
            groundHitPoint = Vector3.zero;
            DroppedBulletBehaviour bullet = null;
            int detTargNum = Physics.OverlapSphereNonAlloc(rainCenter, targetingRadius, GameOptions.detectedColliders, 1 << GameOptions.characterLayer, QueryTriggerInteraction.Collide);
            for (int j = 0; j < detTargNum; j++)
            {
                DamageReceiver res = SceneManager.Self.GetRootGameObject(GameOptions.detectedColliders[j].transform).GetComponent<DamageReceiver>();
                if (res != null && !res.characterController.characterPrefab.invulnerable && !res.characterController.isStunned() && CameraController.isTargetOnCamera(res.transform.position, verticalCheckRadius))
                {
                    bool foundEnemy = false;
                    for (int i = 0; i < hittableTags.Length; i++)
                    {
                        if (res.gameUnit.isTagged(hittableTags[i]))
                        {
                            foundEnemy = true;
                            break;
                        }
                    }
                    if (foundEnemy)
                    {
                        groundHitPoint = res.transform.position;
                        bullet = DroppedBulletBehaviour.create(meteorBulletName, trueDealer, groundHitPoint + Vector3.up * GameOptions.Self.rainStartHeight, meteorDamage, meteorStun, meteorPerks, hittableTags);
                        if (onMeteorSpawned != null)
                            onMeteorSpawned(bullet);
                        break;
                    }
                }

            }
            // Same random on-screen fallback as the rain variant, capped at 20 samples.
            if (bullet == null) // no targets were available, aim randomly then
            {
                Vector3 targetPosition;
                int trials = 1;
                do
                {
                    if (trials > 20)//not to risk it.
                    {
                        targetPosition = rainCenter;
                        break;
                    }
                    Vector2 insideCircle = UnityEngine.Random.insideUnitCircle * targetingRadius;
                    targetPosition = rainCenter + new Vector3(insideCircle.x, 0, insideCircle.y* (1/Mathf.Cos(GameOptions.Self.cameraFixedRotation.x * Mathf.Deg2Rad)));
                    trials++;
                } while (!CameraController.isTargetOnCamera(targetPosition, verticalCheckRadius));
                groundHitPoint = targetPosition;
                bullet = DroppedBulletBehaviour.create(meteorBulletName, trueDealer, groundHitPoint + Vector3.up * GameOptions.Self.rainStartHeight, meteorDamage, meteorStun, meteorPerks, hittableTags);
                if (onMeteorSpawned != null)
                    onMeteorSpawned(bullet);
            }
            return (bullet);
        }
    }

    /// <summary>
    /// No search: drops a meteor straight above the given ground point.
    /// </summary>
    public static DroppedBulletBehaviour fireOneAimedMeteor(Vector3 groundHitPoint, string[] hittableTags, string meteorBulletName, int meteorDamage, int meteorStun, string meteorPerks, CharacterController trueDealer, OnMeteorSpawned onMeteorSpawned)
    {
        DroppedBulletBehaviour bullet = null;
        bullet = DroppedBulletBehaviour.create(meteorBulletName, trueDealer, groundHitPoint + Vector3.up * GameOptions.Self.rainStartHeight, meteorDamage, meteorStun, meteorPerks, hittableTags);
        if (onMeteorSpawned != null)
            onMeteorSpawned(bullet);
        return (bullet);
    }
}
