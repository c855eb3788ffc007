using UnityEngine;

/// <summary>
/// The button bar under the keyboard layout of the controls menu: back, and reset to the default keys.
/// </summary>
public class KeyboardLayoutSelectionGui : MonoBehaviour
{
    public UISelectButtonWithKeys masterSelector;
    public SimpleGameMenuButtonBehaviour backButtonBehaviour;
    public SimpleGameMenuButtonBehaviour resetButtonBehaviour;

    public void initialize(GameMenuButton.OnClick onBack, GameMenuButton.OnClick onReset, GamePlayManager.PlayerEntity ownerPlayerEntity = null)
    {
        backButtonBehaviour.setOnClick(onBack);
        resetButtonBehaviour.setOnClick(onReset);
        masterSelector.setOwner(ownerPlayerEntity);
    }
}
