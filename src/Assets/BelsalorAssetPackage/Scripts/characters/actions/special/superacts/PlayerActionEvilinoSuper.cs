/*
 * Timed super that turns non-boss characters picked up by the player into food. While it is
 * active, it listens to the player's onPickedItem event and adds an EatableBehaviour, with healing
 * from skill power, to the picked character. _handleAction removes that component once the
 * character is no longer held. It ends the effect after duration seconds, unless the eat action is
 * still busy. Recasting while active only restarts the timer.
 */
using UnityEngine;

public class PlayerActionEvilinoSuper : CharacterController.Action {
	protected override int actionManaCost {
		get {
			return 30;
		}
	}
	
	/// <summary>
	/// startTime is when the latest cast began, and alreadyActive makes sure the event handler is
	/// subscribed only once.
	/// </summary>
	float startTime; bool alreadyActive;
	/// <summary>
	/// Holds the eatable component on the current target, whether added here or found already
	/// there, and it is destroyed on release or reset.
	/// </summary>
	EatableBehaviour targetEb;
	
	/// <summary>
	/// skillPower 100 gives RoundToInt(6) = 6.
	/// </summary>
	int healingWhenEating {
		get {
			return Mathf.RoundToInt(1+controller.skillPower*0.05f);
		}
	}
	int duration = 15;
	
	public override string getComputedDescription()
	{
		string str = base.getComputedDescription();
		str = str.Replace("[1]",string.Concat("[","EC008C","]",duration,"[-]"));
		str = str.Replace("[2]",string.Concat("[","FFB400","]",healingWhenEating,"[-]"));
		return str;
	}

	protected override void _startAction()
	{
		playerController.myTalkBalloon = TalkBalloonBehaviour.create(CatalogManager.Self["EVILINO_SUPER"],playerController.characterPrefab.flyingNumbers,playerController,2f);
		controller.characterPrefab.yellowSpikedAura.SetActive(true);
		SceneManager.Self.AddGamePrefab("StaticObjects/Effects/ExplosionShockwaveFire",controller.transform.position+new Vector3(0,0.1f,0),Quaternion.Euler(90,0,UnityEngine.Random.Range(0,360)),null).GetComponent<ExplosionAreaTween>().setRadius(1f);
		// Set on every cast, so a recast extends the effect to duration seconds from now.
		startTime = EvilTimer.time(0);
		animStateBusy = false;
		// On a recast the handler is already subscribed, so the method returns here without
		// calling finishAction.
		if(alreadyActive)
		{
			return;
		}
		playerController.onPickedItem+=applyEatableToChar;
		// A character already held when the super starts is converted at once.
		if(playerController.getPickedObject() != null)
		{
			ObjectController oc = playerController.getPickedObject().GetComponent<ObjectController>();
			applyEatableToChar(oc);
		}
		alreadyActive = true;
		finishAction(true);
	}
	
	protected override void _handleAction () {
		Transform pickedTransform = controller.getPickedObject();
		if(targetEb != null)
		{
			// Whenever the held object is not the target, its eatable component is removed.
			if(pickedTransform == null || pickedTransform != targetEb.transform)
			{
				MonoBehaviour.Destroy(targetEb);
			}
		}
		// The effect ends only when time is up and the eat action is not busy, so an eat in
		// progress finishes first.
		if(EvilTimer.time(0) > startTime + duration && !playerController.eatActionHandler.animStateBusy)
		{
			controller.characterPrefab.yellowSpikedAura.SetActive(false);
			_resetAction();
			actionIsActive = false;
		}
	}
	
	protected override void _resetAction () {
		alreadyActive = false;
		// Unsubscribing here lets the next cast subscribe again, since alreadyActive is cleared
		// too.
		playerController.onPickedItem-=applyEatableToChar;
		if(targetEb != null)
		{
			MonoBehaviour.Destroy(targetEb);
		}
	}
	
	void applyEatableToChar(ObjectController item) {
		CharacterController tcc = item.GetComponent<CharacterController>();
		// Only non-boss characters are converted, and other picked objects are ignored.
		if(tcc != null && tcc.characterType != CharacterController.CharacterType.Boss) {
			targetEb = tcc.GetComponent<EatableBehaviour>();
			if(targetEb != null) { // this controller already has an eatable behaviour
				return;
			}
			targetEb = tcc.gameObject.AddComponent<EatableBehaviour>();
			// Healing is computed at pick time and uses the meat type.
			targetEb.overrideEatableValues(healingWhenEating,null,"meat");
		}
	}
}
