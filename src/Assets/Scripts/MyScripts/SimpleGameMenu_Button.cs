/*
 * Connects one menu button GameObject to its callback and click sound. Mouse clicks only count
 * when the owning selector allows mouse input, while OnPressed runs the same actions without that
 * check. The callback receives the button's GameObject, and the sound plays on the "GLOBAL"
 * channel without looping.
 */
using UnityEngine;

public class SimpleGameMenuButtonBehaviour : MonoBehaviour {

    /// <summary>
    /// This must be assigned before a mouse click arrives, because OnClick reads it
    /// unconditionally. The menu's draw method sets it.
    /// </summary>
    public UISelectButtonWithKeys masterSelector;

    //Triggered when the button is clicked
    protected GameMenuButton.OnClick onClick;

    public UILabel label;

    public string onClickAudio = null;

    public virtual void setLabel(string text) {
        label.text = text;
    }

    public void setOnClick(GameMenuButton.OnClick _onClick) {
        this.onClick = _onClick;
    }

    //Need to receive events when mouse is used

    public virtual void OnClick() {
        if (!masterSelector.mouseAllowed) {
            return;
        }
        if (onClick != null) {
            onClick(this.gameObject);
        }
        if (!onClickAudio.IsNullOrEmpty()) {
            EvilAudioManager.Self.PlaySFX("GLOBAL", onClickAudio, EvilAudioManager.LoopType.NoLoop);
        }
    }

    public virtual void OnPressed() {
        if (onClick != null) {
            onClick(this.gameObject);
        }
        if (!onClickAudio.IsNullOrEmpty()) {
            EvilAudioManager.Self.PlaySFX("GLOBAL", onClickAudio, EvilAudioManager.LoopType.NoLoop);
        }
    }

}
