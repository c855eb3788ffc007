/*
 * Ties a pooled enemy into its spawn room's boss tracking and forwards its defeat to a
 * logic-engine callback and to that room. Registration waits in Update until the
 * CharacterController reports a spawn room, and the component removes itself when its pooled
 * object is deactivated.
 */
using UnityEngine;

[LogicEngineClass]
public class BossEncounterBehaviour : MonoBehaviour
{
	DamageReceiver damageReceiver;
	private CharacterController characterController;
	protected LEBCallMethod.MessageCallback defeatCallback = null;
	
	/// <summary>
	/// Keeps registerBoss to a single call per component.
	/// </summary>
	private bool registered = false;

	void Start ()
	{
		PooledObjectControllerBehaviour pc = GetComponent<PooledObjectControllerBehaviour> ();
		pc.onActivation += onObjectActivated;
		pc.onDeactivation += onObjectDeactivated;

		characterController = GetComponent<CharacterController>();
	}

	private RoomBehaviour spawnRoom
	{
		get { return characterController.spawnRoom; }
	}
	
	void onObjectActivated (PooledObjectControllerBehaviour myself)
	{
	}

	void onObjectDeactivated (PooledObjectControllerBehaviour myself)
	{
		// Removes only this component, not the pooled GameObject, so a reused object no longer
		// carries it.
		DestroyImmediate (this);
	}
	
	[LogicEngineMethod(typeof(void), "onDefeat")]
	public void defeatEvent(LEBCallMethod.MessageCallback _defeatCallback)
	{
		// Only the latest callback is kept; onDefeat calls it with "onDefeat" and skips it while
		// it is null.
		defeatCallback = _defeatCallback;
	}

	void Update ()
	{
		if (GamePlayManager.gamePaused)	return;
		// Checked every frame because the spawn room may not yet be set when Start runs.
		if (!registered && characterController.spawnRoom != null)
		{
			registered = true;
			spawnRoom.registerBoss(this);
		}
	}

	public virtual void onDefeat ()
	{
		// The logic callback runs before the room is told of the defeat.
		if(defeatCallback != null)	defeatCallback("onDefeat");
		if (spawnRoom != null)   spawnRoom.bossDefeated(this);
	}
}
