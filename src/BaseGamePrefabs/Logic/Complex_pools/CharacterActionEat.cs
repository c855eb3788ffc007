/*
 * Eats the held object. The action can start only while something is picked, and it costs no mana.
 * On start it classifies the food as good or bad, which sets an animator float and the wait before
 * the bite. Each tick keeps the held object's scale tied to the pick point and clears prepareToEat
 * once the wait passes. The object is eaten after a further animationTime. Losing the object, or a
 * player releasing Eat before the wait ends, stops the action.
 */
using UnityEngine;
public class CharacterActionEat : CharacterController.Action
{
    float startTime;
    float activationTime = 0.667f;
    /// <summary>
    /// Never assigned in this class, so it stays 0 and eating happens on the same tick the wait
    /// passes.
    /// </summary>
    float animationTime;
    /// <summary>
    /// 0 until the wait passes, then 1, so prepareToEat is cleared only once.
    /// </summary>
    int state;

    Vector3 originalScale;

    public enum EatingCheckResult
    {
        MustBeManaged,
        Good,
        Bad
    }

    /// <summary>
    /// A handler may set result to Good or Bad to override the element rule; leaving MustBeManaged
    /// keeps the default check.
    /// </summary>
    public delegate void OnEatingCheck(EatableBehaviour eb, ref EatingCheckResult result);
    public OnEatingCheck onEatingCheck;

	protected override bool _allowStartAction()
	{
		return (controller.getPickedObject() != null);
	}

	protected override int actionManaCost
	{ 
		get { return 0; }
	}

	protected override void _startAction()
    {
        // Saved so a cancelling player gets the object's original scale back.
        originalScale = controller.getPickedObject().localScale;

        startTime = EvilTimer.timers[0].time;

        EatingCheckResult result = EatingCheckResult.MustBeManaged;
        EatableBehaviour eb = controller.getPickedObject().GetComponent<EatableBehaviour>();

        if (onEatingCheck != null)
        {
            onEatingCheck(eb, ref result);
        }

        if (result == EatingCheckResult.MustBeManaged)
        {
            // Food is Bad only when it has nonzero feeding points and its element harms this
            // character; food with zero feeding points counts as Good.
            if (eb.feedingPoints != 0 && controller.damageReceiver.isElementEatingHarmful(eb.element))
            {
                result = EatingCheckResult.Bad;
            }
            else
            {
                result = EatingCheckResult.Good;
            }
        }

        if (result == EatingCheckResult.Bad)
        {
            controller.animatorSetFloat("EatGoodOrBad",1f);
            // A red warning mark appears at the flying-numbers point, 0.1 further in z, mirrored
            // to the side the character faces.
            GameObject mark = SceneManager.Self.AddGamePrefab("StaticObjects/Effects/WarningRed", controller.characterPrefab.flyingNumbers.position + new Vector3(0f, 0f, 0.1f), Quaternion.identity).gameObject;
            float xScale = mark.transform.localScale.x * Mathf.Sign(mark.transform.localScale.x);
            if (controller.isFacingRight())
            {
                mark.transform.localScale = new Vector3(xScale, mark.transform.localScale.y, mark.transform.localScale.z);
            }
            else
            {
                mark.transform.localScale = new Vector3(-xScale, mark.transform.localScale.y, mark.transform.localScale.z);
            }

            // Bad food waits 0.933 before the bite, good food waits 0.667; the value is reassigned
            // on every start.
            activationTime = 0.933f;
        }
        else
        {
            controller.animatorSetFloat("EatGoodOrBad", 0f);
            activationTime = 0.667f;
        }

        controller.animatorSetBool("prepareToEat", true);
        state = 0;
    }

    protected override void _handleAction()
    {
        // If the object disappears mid-eat, the action stops without finishAction and without
        // restoring the scale.
        if (controller.getPickedObject() == null)
        {
            actionIsActive = false;
            animStateBusy = false;
            controller.animatorSetBool("prepareToEat", false);
            return;
        }

        // The scale is the component-wise product of the original scale and the pick point's
        // scale, reapplied every tick; for example, (1,1,1) × (0.5,0.5,1) gives (0.5,0.5,1).
        controller.getPickedObject().localScale = new Vector3(originalScale.x * controller.characterPrefab.pickedPoint.transform.localScale.x, originalScale.y * controller.characterPrefab.pickedPoint.transform.localScale.y, originalScale.z * controller.characterPrefab.pickedPoint.transform.localScale.z);

        if (EvilTimer.timers[0].time - startTime > activationTime)
        {
            if (state == 0)
            {
                state++;
                controller.animatorSetBool("prepareToEat", false);
            }

			if (EvilTimer.timers[0].time - startTime > activationTime + animationTime)
			{
				controller.eatObject();
				actionIsActive = false;
				animStateBusy = false;

				finishAction();
			}
        }
        else if (controller.characterType == CharacterController.CharacterType.Player && !playerController.inputPlayer.GetButton("Eat"))
        {
            // Only players can cancel, by letting go of Eat during the wait; the scale is restored
            // and finishAction is not called.
            controller.getPickedObject().localScale = originalScale;
            actionIsActive = false;
            animStateBusy = false;
            controller.animatorSetBool("prepareToEat", false);
            return;
        }
    }

    protected override void _resetAction()
    {
        // Guarded because the action may be reset without a controller.
        if (controller != null)
        {
            controller.animatorSetBool("prepareToEat", false);
        }
    }

}
