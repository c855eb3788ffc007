/// <summary>
/// Switches the camera to 3D mode at the activation frame, then ends the action at once.
/// </summary>
public class CharacterAction3dVision : CharacterActionAnimated
{
    protected override void _animatedActionActivation()
    {
		EvilAudioManager.Self.PlaySFX("3DSOUND", "3dVision");
		CameraController.Self.activate3dMode(10f);
        animStateBusy = false;
        actionIsActive = false;
        finishAction();
    }
}
