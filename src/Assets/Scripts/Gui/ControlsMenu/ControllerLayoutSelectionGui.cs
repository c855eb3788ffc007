using UnityEngine;

/// <summary>
/// The button bar under the controller layout of the controls menu: back, and the next and previous layouts.
/// </summary>
public class ControllerLayoutSelectionGui : MonoBehaviour
{
    public UISelectButtonWithKeys masterSelector;
    public SimpleGameMenuButtonBehaviour backButtonBehaviour;
    public SimpleGameMenuButtonBehaviour nextButtonBehaviour;
    public SimpleGameMenuButtonBehaviour previousButtonBehaviour;

    public void initialize(GameMenuButton.OnClick onBack, GameMenuButton.OnClick onNext, GameMenuButton.OnClick onPrevious, GamePlayManager.PlayerEntity ownerPlayerEntity = null)
    {
        backButtonBehaviour.setOnClick(onBack);
        nextButtonBehaviour.setOnClick(onNext);
        previousButtonBehaviour.setOnClick(onPrevious);
        masterSelector.setOwner(ownerPlayerEntity);
    }
}
