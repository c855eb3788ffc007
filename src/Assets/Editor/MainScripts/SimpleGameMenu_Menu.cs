/*
 * Builds an on-screen menu from a list of button descriptions by placing a root prefab under the
 * GUI root. It then puts one button prefab into each numbered slot of the root's "ROOT" child.
 * Each button's behaviour, and any "ButtonL" or "ButtonR" sub-button, is wired to the menu's
 * key-selection component and given its label, click callback and click sound. Buttons are
 * collected first through the constructor or addButton. After that, draw must run before enable,
 * disable or createSimpleMenu's owner assignment, because menuRoot is only created there.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimpleGameMenu {

    private string name;
    private List<GameMenuButton> menuButtons;
    private GameObject buttonBlueprint;

    public GameObject menuRoot;

    public UISelectButtonWithKeys buttonSelector;

    /// <summary>
    /// The blueprint is loaded from Resources under "SimpleGameMenu/" and is the prefab used for
    /// every button whose prefabName is null.
    /// </summary>
    public SimpleGameMenu(string menuName, List<GameMenuButton> buttons = null, string buttonPrefab = "StandardMenuButton") {
        this.name = menuName;
        this.menuButtons = buttons;
        buttonBlueprint = (GameObject)Resources.Load("SimpleGameMenu/" + buttonPrefab);
    }

    /// <summary>
    /// draw has to come before setOwner, since menuRoot and its selector component only exist once
    /// draw has instantiated them.
    /// </summary>
    public static SimpleGameMenu createSimpleMenu(string name, List<GameMenuButton> buttons, GamePlayManager.PlayerEntity ownerPlayerEntity = null) {
        SimpleGameMenu newMenu = new SimpleGameMenu(name, buttons);
        newMenu.draw();
        newMenu.menuRoot.GetComponentInChildren<UISelectButtonWithKeys>().setOwner(ownerPlayerEntity);
        return newMenu;
    }

    /// <summary>
    /// The list is created lazily, so a menu built with a null list can still be filled before
    /// draw. The same button is returned to allow inline construction.
    /// </summary>
    public GameMenuButton addButton(GameMenuButton btn) {
        if (this.menuButtons == null) {
            menuButtons = new List<GameMenuButton>();
        }
        menuButtons.Add(btn);
        return btn;
    }

    /// <summary>
    /// menuButtons must be non-null by this point, or the foreach throws.
    /// </summary>
    public void draw() {
        menuRoot = NGUITools.AddChild(GameOptions.Self.GuiRoot, (GameObject)Resources.Load("SimpleGameMenu/SimpleMenuRoot"));
        var buttonSelectorGo = menuRoot.transform.FindChild("ROOT").gameObject;
        buttonSelector = buttonSelectorGo.GetComponent<UISelectButtonWithKeys>();

        // Slots are found by name, so the first button goes into the child named "1", the second
        // into "2", and so on. The root prefab needs at least as many numbered children as there
        // are buttons.
        int btnCounter = 1;
        foreach (GameMenuButton btn in menuButtons) {
            GameObject newButton;
            // A per-button prefabName overrides the blueprint and is loaded from the same
            // "SimpleGameMenu/" folder.
            if (btn.prefabName == null) {
                newButton = NGUITools.AddChild(buttonSelectorGo.transform.FindChild(btnCounter.ToString()).gameObject, buttonBlueprint);
            } else {
                newButton = NGUITools.AddChild(buttonSelectorGo.transform.FindChild(btnCounter.ToString()).gameObject, (GameObject)Resources.Load("SimpleGameMenu/" + btn.prefabName));
            }

            var menuBtnBehaviour = newButton.GetComponent<SimpleGameMenuButtonBehaviour>();

            if (menuBtnBehaviour != null) {
                menuBtnBehaviour.masterSelector = buttonSelector;
                menuBtnBehaviour.setLabel(btn.buttonName);
                menuBtnBehaviour.setOnClick(btn.onClick);
                menuBtnBehaviour.onClickAudio = btn.interfaceAudioOnClick;
                
            }

            // Optional left and right sub-buttons share the button's label and sound but fire
            // their own onClickR or onClickL callbacks. They assume the child carries a
            // SimpleGameMenuButtonBehaviour.
            var buttonR = newButton.transform.Find("ButtonR");

            if (buttonR != null) {
                var behaviourR = buttonR.GetComponent<SimpleGameMenuButtonBehaviour>();
                behaviourR.masterSelector = buttonSelector;
                behaviourR.setOnClick(btn.onClickR);
                behaviourR.setLabel(btn.buttonName);
                behaviourR.onClickAudio = btn.interfaceAudioOnClick;
            }

            var buttonL = newButton.transform.Find("ButtonL");

            if (buttonL != null) {
                var behaviourL = buttonL.GetComponent<SimpleGameMenuButtonBehaviour>();
                behaviourL.masterSelector = buttonSelector;
                behaviourL.setOnClick(btn.onClickL);
                behaviourL.setLabel(btn.buttonName);
                behaviourL.onClickAudio = btn.interfaceAudioOnClick;
            }

            // An empty name turns the slot into an invisible placeholder: its sprite is fully
            // transparent and its UIButton is removed, so it cannot be clicked.
            if (btn.buttonName == string.Empty) {
                newButton.GetComponent<UISprite>().alpha = 0.00f;
                GameObject.DestroyImmediate(newButton.GetComponent<UIButton>());
            }

            // Calling Update at once lets the new button refresh itself without waiting for the
            // next frame.
            newButton.SendMessage("Update", SendMessageOptions.DontRequireReceiver);

            btnCounter++;
        }
    }

    /// <summary>
    /// Switching off the selector component stops key selection, but the menu stays visible.
    /// </summary>
    public void disable() {
        menuRoot.GetComponentInChildren<UISelectButtonWithKeys>().enabled = false;
    }

    public void enable() {
        menuRoot.GetComponentInChildren<UISelectButtonWithKeys>().enabled = true;
    }

    public Easing clear() {
        Easing easing = null;
        this.destroy();
        return easing;
    }

    public void destroy() {
        GameObject.Destroy(menuRoot);
    }

}
