/*
 * Runs a one-shot explosion. setupExplosionParameters must run first: it picks the visual child,
 * sound, shockwave and decal for the explosion type and the radius and scale for the area size. On
 * the first Update after enable the explosion spawns its decal and shockwave, plays its sound and
 * finds characters and pickables within the radius. It damages tag-matching DamageReceivers,
 * pushes objects that have none, skips listed objects and then clears that list. The child's light
 * fades over the following half second, and OnDisable hides the child and unregisters its
 * animator.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExplosionBehaviour : MonoBehaviour
{
    /// <summary>
    /// Sizes are used as value minus one, so Small, Medium and Large pick slot 0, 1 and 2 of the
    /// radius and audio arrays; None has no slot.
    /// </summary>
    public enum AreaOfEffect { None, Small = 1, Medium = 2, Large = 3 };
    public enum ExplosionType { None, Fire, Air, Slime, Ice, Magic };

    public GameObject fireExpVisual;
    public List<string> fireDecals;
    public GameObject slimeExpVisual;
    public List<string> slimeDecals;
    public GameObject airExpVisual;
    public List<string> airDecals;
    public GameObject iceExpVisual;
    public List<string> iceDecals;
    public GameObject magicExpVisual;
    public List<string> magicDecals;

    /// <summary>
    /// Each audio array holds one clip name per area size.
    /// </summary>
    public string[] fireExpAudio = new string[3];
    public string[] slimeExpAudio = new string[3];
    public string[] airExpAudio = new string[3];
    public string[] iceExpAudio = new string[3];
    public string[] magicExpAudio = new string[3];

    GameObject enabledChild;    
    Light currentLight;
    float startTime;
    float radius;
    string myExplosionSFX;
    string myDecal;
    string myShockwave;
    string[] hittableTags;
    DamageDealer damageDealer;
    /// <summary>
    /// Re-armed on every enable, so a pooled object explodes once per activation.
    /// </summary>
    bool explosionReady = true;
    [HideInInspector]
    public int impactPower;
    [HideInInspector]
    public int stunPower;
    [HideInInspector]
    public string onHitPerks;
    [HideInInspector]
    public string explosionElement;
    public List<ObjectController> objectsToAvoid = new List<ObjectController>();




    void OnEnable()
    {
        explosionReady = true;
    }

    void Update()
    {        
        if (explosionReady)
        {
            // The flag is cleared first, so the burst runs on a single frame.
            explosionReady = false;
            enabledChild.SetActive(true);            

            if (!string.IsNullOrEmpty(myDecal))
            {
                // The decal sits 0.5 above the centre and the shockwave 0.1 above, both laid flat
                // with a random whole-degree spin from 0 to 359 and sized to the radius; an empty
                // decal name skips the decal.
                SceneManager.Self.AddGamePrefab("StaticObjects/Effects/" + myDecal, transform.position + new Vector3(0f, 0.5f, 0f), Quaternion.Euler(90f, 0f, UnityEngine.Random.Range(0, 360))).GetComponent<DecalAutoRemover>().setRadius(radius);
            }
            SceneManager.Self.AddGamePrefab("StaticObjects/Effects/" + myShockwave, transform.position + new Vector3(0f, 0.1f, 0f), Quaternion.Euler(90f, 0f, UnityEngine.Random.Range(0, 360))).GetComponent<ExplosionAreaTween>().setRadius(radius);
            startTime = EvilTimer.timers[0].time;

            EvilAudioManager.Self.PlaySFX3D("3DSOUND", myExplosionSFX, transform, EvilAudioManager.LoopType.NoLoop);
            // Hits go into the shared buffer GameOptions.detectedColliders and the returned count
            // is capped by that buffer's length.
            int count = Physics.OverlapSphereNonAlloc(transform.position, radius, GameOptions.detectedColliders, (1 << GameOptions.characterLayer) | (1<<GameOptions.pickableLayer));
            for (int i = 0; i < count; i++)
            {
                ObjectController controller = SceneManager.Self.GetRootGameObject(GameOptions.detectedColliders[i].transform).GetComponent<ObjectController>();
                DamageReceiver receiver = controller.GetComponent<DamageReceiver>();
                // Listed objects are skipped whether or not they can take damage.
                if (objectsToAvoid.Contains(controller)) continue;
                if (receiver != null)
                {
                    bool applyDamage = false;
                    // With no hit tags every receiver is damaged; otherwise a receiver needs just
                    // one matching tag.
                    if (hittableTags == null || hittableTags.Length == 0)
                    {
                        applyDamage = true;
                    }
                    else
                    {
                        for (int j = 0; j < hittableTags.Length; j++) if (receiver.gameUnit.isTagged(hittableTags[j])) { applyDamage = true; break; }
                    }

                    if (applyDamage)
                        damageDealer.dealDamage(receiver, GameOptions.detectedColliders[i].transform.position);
                }
                else
                {
                    // Adding Vector3.up lifts the push, and force falls off linearly: with radius
                    // 4 and a collider 1 unit away sideways, the vector (1,1,0) has length about
                    // 1.41, giving about 0.65 of baseExplosionPower.
                    Vector3 effectDirection = GameOptions.detectedColliders[i].transform.position - transform.position + Vector3.up;
                    float effectForce = GameOptions.Self.baseExplosionPower * ((radius - effectDirection.magnitude) / radius);
                    Rigidbody rb = controller.GetComponent<Rigidbody>();
                    rb.AddForce(effectDirection.normalized * effectForce, ForceMode.Impulse);
                    rb.AddTorque(new Vector3(0f, 0f, UnityEngine.Random.Range(-1f, 1f)), ForceMode.Impulse);
                }
            }
            // The avoid list applies to this burst only.
            objectsToAvoid.Clear();
        }

        if (currentLight)
        {            
            // Lerp clamps its factor, and doubling the elapsed time makes the light reach zero
            // after 0.5: at 0.25 the lerp gives 0.5 and the intensity is 0.25.
            float newIntensity = Mathf.Lerp(1f, 0f, (EvilTimer.timers[0].time - startTime)*2f);
            currentLight.intensity = newIntensity*0.5f;
        }
    }

    public void setupExplosionParameters(int _impactPower, int _stunPower, string _onHitPerks, AreaOfEffect aoE, ExplosionType type, string element, CharacterController owner, List<string> hitTags)
    {
        if(hitTags != null)
        {
            // The cast on null picks the array overload; without it the call could not choose
            // between the two overloads.
            setupExplosionParameters(_impactPower, _stunPower, _onHitPerks, aoE, type, element, owner, hitTags.ToArray());
        } else
        {
            setupExplosionParameters(_impactPower, _stunPower, _onHitPerks, aoE, type, element, owner, (string[])null);
        }
    }

    public void setupExplosionParameters(int _impactPower, int _stunPower, string _onHitPerks, AreaOfEffect aoE, ExplosionType type, string element, CharacterController owner, string[] hitTags = null)
    {
        // The DamageDealer is created once and reused, but its owner is replaced on every setup,
        // so damage is credited to the latest owner.
        if (damageDealer == null)
        {
            damageDealer = DamageDealer.addDamageDealer(gameObject, DamageDealerTypes.Explosion);
        }
        damageDealer.trueDealer = owner;

        explosionElement = element;
        hittableTags = hitTags;
        impactPower = _impactPower;
        stunPower = _stunPower;
        radius = GameOptions.Self.explosionRadiuses[((int)aoE) - 1];
        onHitPerks = _onHitPerks;
        switch (type)
        {
            case ExplosionType.Air:
                enabledChild = airExpVisual;
                myExplosionSFX = airExpAudio[(int)aoE - 1];
                myShockwave = "ExplosionShockwaveAir";
                // A decal is picked at random from the type's list; an empty list gives an empty
                // name, which Update treats as no decal.
                myDecal = (airDecals.Count > 0 ?  airDecals[UnityEngine.Random.Range(0, airDecals.Count)] : string.Empty);
                break;
            case ExplosionType.Fire:
                enabledChild = fireExpVisual;
                myExplosionSFX = fireExpAudio[(int)aoE-1];
                myShockwave = "ExplosionShockwaveFire";
                myDecal = (fireDecals.Count > 0 ? fireDecals[UnityEngine.Random.Range(0, fireDecals.Count)] : string.Empty);
                break;
            case ExplosionType.Slime:
                enabledChild = slimeExpVisual;
                myExplosionSFX = slimeExpAudio[(int)aoE - 1];
                myShockwave = "ExplosionShockwaveSlime";
                myDecal = (slimeDecals.Count > 0 ? slimeDecals[UnityEngine.Random.Range(0, slimeDecals.Count)] : string.Empty);
                break;
            case ExplosionType.Ice:
                enabledChild = iceExpVisual;
                myExplosionSFX = iceExpAudio[(int)aoE - 1];
                myShockwave = "ExplosionShockwaveIce";
                myDecal = (iceDecals.Count > 0 ? iceDecals[UnityEngine.Random.Range(0, iceDecals.Count)] : string.Empty);
                break;
            case ExplosionType.Magic:
                enabledChild = magicExpVisual;
                myExplosionSFX = magicExpAudio[(int)aoE - 1];
                myShockwave = "ExplosionShockwaveMagic";
                myDecal = (magicDecals.Count > 0 ? magicDecals[UnityEngine.Random.Range(0, magicDecals.Count)] : string.Empty);
                break;
        }
        // The visual scales with the size number: Small 1, Medium 2, Large 3.
        enabledChild.transform.localScale = Vector3.one * (float)aoE;

        // Registered here and unregistered in OnDisable, so each setup must be matched by a
        // disable.
        GamePlayManager.registerAnimator(enabledChild.GetComponent<Animator>());

        currentLight = enabledChild.GetComponent<Light>();
        if (currentLight)
        {
            // For example a radius of 2 gives a light range of 3.
            currentLight.range = 1.5f*radius;
        }
    }

    void OnDisable()
    {
        if (enabledChild != null)
        {
            enabledChild.SetActive(false);
            GamePlayManager.unregisterAnimator(enabledChild.GetComponent<Animator>());
            // Clearing the child forces a fresh setup before the next activation's Update.
            enabledChild = null;
        }
    }
}
