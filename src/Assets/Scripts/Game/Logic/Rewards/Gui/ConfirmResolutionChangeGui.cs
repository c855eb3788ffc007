/*
 * A confirmation box built on AreYouSureBoxGui that shows a countdown and cancels by itself once
 * ten seconds pass without an answer.
 */
using UnityEngine;

public class ConfirmResolutionChangeGui : AreYouSureBoxGui 
{
	public UILabel timerLabel;

	private float startTime;
	private float maxTime = 10.0f;

	public static ConfirmResolutionChangeGui create(
		GameMenuButton.OnClick onAccept, GameMenuButton.OnClick onCancel,
		GamePlayManager.PlayerEntity ownerPlayerEntity = null, SimpleGameMenu menuToOverride = null)
	{
		// The base factory is given this prefab name, so the returned object is expected to carry
		// this subclass component.
		GameObject areYouSureBoxGui = AreYouSureBoxGui.create(onAccept, onCancel, ownerPlayerEntity, "ConfirmResolutionChangeGui", menuToOverride).gameObject;
		ConfirmResolutionChangeGui confirmResolutionChangeGui = areYouSureBoxGui.GetComponent<ConfirmResolutionChangeGui>();
		
		return confirmResolutionChangeGui;
	}

	private void Start()
	{
		startTime = Time.time;
	}

	protected override void Update()
	{
		base.Update();

		//update the timer
		float secondsLeft = Mathf.Floor(maxTime - (Time.time - startTime));

		timerLabel.text = secondsLeft.ToString();

		//stop counting?
		if (secondsLeft <= 0)
		{
			EvilAudioManager.Self.PlaySFX("GLOBAL", "cancel", EvilAudioManager.LoopType.NoLoop);

			cancelButton(null);
		}
	}
}
