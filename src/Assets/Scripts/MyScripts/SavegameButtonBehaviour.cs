using UnityEngine;

/// <summary>
/// A savegame slot of the load menu: a menu button with a hint beside it, hidden while the slot
/// is being loaded (hideHint).
/// </summary>
public class SavegameButtonBehaviour : SimpleGameMenuButtonBehaviour {

    public GameObject hint;
    public bool hideHint = false;

    void Update() {
        if (hint != null && hint.activeSelf == hideHint) {
            hint.SetActive(!hideHint);
        }
    }
}
