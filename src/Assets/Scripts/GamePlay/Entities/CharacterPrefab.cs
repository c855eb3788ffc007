/*
 * Wires a pooled character model into play: on Start it hooks the pool's activation event,
 * registers its Animator unless it sits under a parent named "PORTRAIT_CAMERA", and defaults
 * missing attach points to its own transform. Each activation resets the collider layer, re-arms
 * the NPC marker flag and re-runs init one frame later, which adds an NPCController when no
 * CharacterController is present. The walk and run effect helpers ignore missing effects, and the
 * save hooks persist only the inventory override flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Scripting;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CharacterPrefab : MonoBehaviour
{
    public bool immovable;
    public bool invulnerable;
    public bool usesTargeting;
    public bool dontResetOnStateChange;
    public bool ___GenericConf;
    public float sizeMultiplier;
    public AnimationCurve deathMoveX;
    public AnimationCurve deathMoveY;
    [HideInInspector]
    public CharacterController owner;

    public bool ___Childs;
    public Light playerLight;
    public Animator puppetAnimator;
    public GameObject customFlashingMesh;
    public Transform pickUpPoint;
    public bool noOffsetpickupPoint;
    public Transform pickedPoint;
    public ParticleSystem walkEffect;
    public Transform runEffectRight;
    public Transform runEffectLeft;
    public GameObject shadow;
    public float walkParticleAmount = 2.5f;
    public GameObject StunEffect;

    public Collider characterCollider;
    public Collider wallModeCollider;
    public Transform itemCenter;
    public Transform cameraLock;
    public GameObject wrapWarning;

    public Transform flyingNumbers;
    public Transform bulletFirePoint;
    public GameObject yellowSpikedAura;
    public GameObject laserSunAura;

    public bool ___Assets;
    public GameObject smokeSwirl;
    public GameObject playerGizmos;
    bool shouldBeNpcMarker = true;

    //temp inventory
    [HideInInspector]
    public bool overrideDefaultInventory;

    /// <summary>
    /// Scales the caller's value by walkParticleAmount before using it as the emission rate, so 1
    /// gives 2.5 with the default amount, and 0 stops new walk particles.
    /// </summary>
    public void setWalkEffect(float emissionValue)
    {
        if (walkEffect == null)
            return;
        emissionValue *= walkParticleAmount;
        var emission = walkEffect.emission;
        emission.rate = new ParticleSystem.MinMaxCurve(emissionValue);
    }

    public void setRightRunEffect(bool status)
    {
        if (runEffectRight == null)
            return;
        runEffectRight.gameObject.SetActive(status);
    }

    public void setLeftRunEffect(bool status)
    {
        if (runEffectLeft == null)
            return;
        runEffectLeft.gameObject.SetActive(status);
    }

    /// <summary>
    /// World-space offset from this character to pickedPoint; it is not rotated into local space,
    /// so it changes when the character turns.
    /// </summary>
    public Vector3 pickedPointLocalPosition
    {
        get { return pickedPoint.transform.position - transform.position; }
    }

    public void resetEffects()
    {
        if (StunEffect != null)
            StunEffect.SetActive(false);

        resetMovementEffects();
    }

    /// <summary>
    /// Called by resetEffects; it also works alone when only the movement particles need to be
    /// cleared and the stun effect should stay.
    /// </summary>
    public void resetMovementEffects()
    {
        setWalkEffect(0);
        setLeftRunEffect(false);
        setRightRunEffect(false);
    }

    void Start()
    {
        PooledObjectControllerBehaviour myController = GetComponent<PooledObjectControllerBehaviour>();
        myController.onActivation += this.onObjectActivated;

        if (transform.parent == null || transform.parent.name != "PORTRAIT_CAMERA")
        {
            GamePlayManager.registerAnimator(GetComponent<Animator>());
        }
        // Missing attach points fall back to the root transform, so later users of these fields
        // can rely on them being set.
        if (flyingNumbers == null)
        {
            flyingNumbers = transform;
        }
        if (bulletFirePoint == null)
        {
            bulletFirePoint = transform;
        }
        init();
    }

    private void onObjectActivated(PooledObjectControllerBehaviour myself)
    {
        if (characterCollider != null)
        {
            characterCollider.gameObject.layer = GameOptions.characterLayer;
        }
		// Pooled objects are reused, so the flag cleared by setShouldNotBeNpcMarker in a previous
		// life is restored on each activation.
		shouldBeNpcMarker = true;
		// Waiting one frame gives whoever activated the object time to add a CharacterController
		// or call setShouldNotBeNpcMarker before init decides to add an NPCController.
		StartCoroutine(nextFrameInit());
    }

    IEnumerator nextFrameInit()
    {
        yield return null;
        init();
    }

    private void init()
    {
        if (GetComponent<CharacterController>() == null && shouldBeNpcMarker)
        {
            gameObject.AddComponent<NPCController>();
        }
    }
    public void setShouldNotBeNpcMarker()
    {
        this.shouldBeNpcMarker = false;
    }

    public void OnSaveScene(SavedataProperties properties)
    {
        properties.setBool("CharacterPrefab.overrideDefaultInventory", this.overrideDefaultInventory);
    }

    public void OnLoadScene(SavedataProperties properties)
    {
        // Missing keys read as false, so scenes saved without this key load with the default
        // inventory.
        this.overrideDefaultInventory = properties.getBool("CharacterPrefab.overrideDefaultInventory", false);
    }
}
