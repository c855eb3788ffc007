/*
 * Spawns a shield effect on start, scaled to the character's size. It keeps the shield at the
 * character's position plus an offset every frame and recycles it on destroy. Subclasses change
 * its effect name, rotation and orientation in init.
 */
using UnityEngine;

public class ShieldScript : PerkScript
{
    protected string shieldEffectName;
    GameObject shield;
    Vector3 positioning;
    protected bool isVertical;
    protected Quaternion startingRotation;

    protected virtual void init()
    {
        startingRotation = Quaternion.identity;
        isVertical = true;

        shieldEffectName = "LightBlueShield";
    }
	// Use this for initialization
	void Start () {

        init();
        shield = SceneManager.Self.AddGamePrefab("StaticObjects/Effects/" + shieldEffectName, characterController.transform.position, startingRotation).gameObject;
        // Sizes the effect to twice the character's size multiplier.
        shield.GetComponent<PerspectiveScaleFixer>().changeOriginalScale(2.0f * characterController.characterPrefab.sizeMultiplier * Vector3.one); //some spriteMultiplier stuff
        // Vertical shields are raised by half their height and pushed 0.1 in Z; flat ones sit 0.1
        // above the character.
        if (isVertical)
            positioning = new Vector3(0, shield.transform.localScale.y * 0.5f, 0.1f);
        else
            positioning = new Vector3(0, 0.1f, 0);
        shield.transform.position += positioning;
    }
	
	// Update is called once per frame
	void Update () {
        shield.transform.position = characterController.transform.position+positioning;
	}

    void OnDestroy()
    {
        if (shield != null)
            shield.GetComponent<EffectRecycler>().recycleMe();
    }
}
