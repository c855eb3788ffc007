/*
 * Runs a controls settings menu on top of Rewired. The player picks keyboard or controller, can
 * rebind twelve keyboard action slots, and can toggle between two controller layouts whose button
 * roles appear as localized labels. create instantiates the prefab and wires its buttons. Start
 * picks the first screen. Update either waits for a key to finish a pending rebind or handles
 * cancel input. Keyboard rebinds are written into the "Default" keyboard map of every Rewired
 * player but read back from the system player's map. onBack unwinds in steps: it cancels a pending
 * choice, stores the shown layout, saves Rewired data, then returns to device selection or closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using Rewired.Data.Mapping;

public class ControlsMenuGuiRewired : MonoBehaviour
{
    public Texture2D ps4Texture;
    public Texture2D normalTexture;
    /// <summary>
    /// Set to normalTexture each time the controller screen opens.
    /// </summary>
    public UITexture controllerTexture;
    public ControllerLayoutSelectionGui controllerLayoutSelectionGui;
    public KeyboardLayoutSelectionGui keyboardLayoutSelectionGui;



    public SimpleGameMenuButtonBehaviour keyboardButton;
    public SimpleGameMenuButtonBehaviour controllerButton;
    public SimpleGameMenuButtonBehaviour backButton;

    /// <summary>
    /// Null means the menu has no owning player. That changes the first screen in Start, which
    /// Rewired player Update reads menu input from, where onBack stores the layout, and whether
    /// back returns to device selection or closes.
    /// </summary>
    private GamePlayManager.PlayerEntity ownerPlayerEntity;

    public delegate void OnClose();
    /// <summary>
    /// Invoked at most once per menu, by onBack just before destruction; null is allowed.
    /// </summary>
    private OnClose onClose;

    public UIWidget deviceSelectionContainer;
    public UIWidget keysSelectionContainer;

    public UIWidget learnContainerKeyboard;
    /// <summary>
    /// onBack checks whether this container is active to tell that the controller screen, not the
    /// keyboard screen, is showing.
    /// </summary>
    public UIWidget learnContainerJoy;

    /// <summary>
    /// A pending rebind. While it is non-null, Update polls the keyboard instead of handling
    /// cancel, and onBack only cancels the choice.
    /// </summary>
    private class ActiveKeyCodeChoice
    {
        public UILabel choosingButtonLabel;
        public string choosingAction;
        public Pole choosingAxisPole;
    }

    /// <summary>
    /// Names one rebindable slot in the conflict table. Entries that don't set axisPole keep the
    /// enum's default value.
    /// </summary>
    private class PoledAction
    {
        public string action;
        public Pole axisPole;
    }


    private ActiveKeyCodeChoice activeKeyCodeChoice;

    /// <summary>
    /// Ensures the key-label click handlers are attached only once, although onKeyboardSelection
    /// can run every time the keyboard screen is entered.
    /// </summary>
    private bool setuppedKeyboard;

    /// <summary>
    /// Navigates the grid of key labels, column 0 with rows 0 to 11 as used by startChoosingButton.
    /// The menu selector below it handles the screen's menu buttons, and Start hands focus between
    /// the two at their edges.
    /// </summary>
    public UISelectButtonWithKeys keyboardLayoutKeysSelector;
    public UISelectButtonWithKeys keyboardLayoutMenuSelector;
    public UISelectButtonWithKeys controllerLayoutMenuSelector;


    [Space(10)]
    public UILabel controllerLayoutLabel;
    public UILabel leftTriggersLabel;
    public UILabel rightTriggersLabel;
    public UILabel LeftStickLabel;
    public UILabel dPadLabel;
    public UILabel rightStickLabel;
    public UILabel rightStickButtonLabel;
    public UILabel startButtonLabel;
    public UILabel bottomButton1Label;
    public UILabel bottomButton2Label;
    public UILabel topButton1Label;
    public UILabel topButton2Label;

    [Space(10)]
    public UILabel moveUpKeyLabel;
    public UILabel moveDownKeyLabel;
    public UILabel moveRightKeyLabel;
    public UILabel moveLeftKeyLabel;
    public UILabel specialAbilityKeyLabel;
    public UILabel openInventoryKeyLabel;
    public UILabel openMapKeyLabel;
    public UILabel openBeliefsKeyLabel;
    public UILabel openJournalKeyLabel;
    public UILabel panicButtonKeyLabel;
    public UILabel quickSlotLeftKeyLabel;
    public UILabel quickSlotRightKeyLabel;


    /// <summary>
    /// Fields are assigned right after Instantiate in the same frame, so Start sees
    /// ownerPlayerEntity and onClose when it runs later.
    /// </summary>
    public static ControlsMenuGuiRewired create(OnClose onClose, GamePlayManager.PlayerEntity ownerPlayerEntity = null)
    {
        GameObject g = (GameObject)Instantiate(Resources.Load("GuiPrefabs/ControlsMenuRewired"));
        ControlsMenuGuiRewired cm = g.GetComponent<ControlsMenuGuiRewired>();

        cm.onClose = onClose;
        cm.ownerPlayerEntity = ownerPlayerEntity;

        cm.backButton.setOnClick(_ => cm.onBack());
        cm.keyboardButton.setOnClick(_ => cm.onKeyboardSelection());
        cm.controllerButton.setOnClick(_ => cm.onControllerSelection());

        return cm;
    }

    /// <summary>
    /// Without an owner the player must choose a device first. With an owner the screen matching
    /// that player's controller type opens directly.
    /// </summary>
    void Start()
    {
        if (ownerPlayerEntity == null)
        {
            deviceSelectionContainer.gameObject.SetActive(true);
            keysSelectionContainer.gameObject.SetActive(false);
        }
        else
        {
            if (ownerPlayerEntity.controllerType == ControllerType.Keyboard)
            {
                onKeyboardSelection();
            }
            else
            {
                onControllerSelection();
            }
        }

        // Moving up past the top of the menu buttons gives focus to the key grid, and moving down
        // past its bottom gives focus back. Exactly one selector is enabled after either move.
        keyboardLayoutMenuSelector.outOfBoundTop = delegate (UISelectButtonWithKeys selector)
        {
            keyboardLayoutKeysSelector.enableSelector(true);
            keyboardLayoutMenuSelector.disableSelector(false, false);
        };

        keyboardLayoutKeysSelector.outOfBoundBottom = delegate (UISelectButtonWithKeys selector)
        {
            keyboardLayoutKeysSelector.disableSelector(false, false);
            keyboardLayoutMenuSelector.enableSelector(true);
        };
    }


    /// <summary>
    /// Highlights the chosen grid cell and disables both selectors so navigation input can't move
    /// focus while a key is awaited. It then records the slot and replaces the label with the
    /// localized "Press_Button" prompt wrapped in NGUI color markup. Example: clicking the "move
    /// left" label calls this with row 3, "Move Horizontal" and Pole.Negative.
    /// </summary>
    private void startChoosingButton(int positionX, int positionY, UILabel activeLabel, string action, Pole axisPole = Pole.Positive)
    {

        keyboardLayoutKeysSelector.select(positionX, positionY, false, true);
        keyboardLayoutKeysSelector.disableSelector(true, true);
        keyboardLayoutMenuSelector.disableSelector(true, false);

        
        activeKeyCodeChoice = new ActiveKeyCodeChoice
        {
            choosingButtonLabel = activeLabel,
            choosingAction = action,
            choosingAxisPole = axisPole
        };

        activeKeyCodeChoice.choosingButtonLabel.text = "[DAA520]" + CatalogManager.Self["Press_Button"] + "[-]";
    }

    /// <summary>
    /// Clearing the choice first returns Update to cancel handling. Refreshing the labels replaces
    /// the prompt with the slot's current key, so a cancelled choice shows its old binding again.
    /// </summary>
    private void stopChoosingButton()
    {
        activeKeyCodeChoice = null;
        keyboardLayoutKeysSelector.enableSelector(false);
        keyboardLayoutMenuSelector.reEnableMouse();
        setLabelsForKeyboardLayout();
    }


    /// <summary>
    /// Each handler passes its grid row and its action. Up/down and right/left share one axis
    /// action and differ only by pole, so S-style "down" is "Move Vertical" with Pole.Negative.
    /// </summary>
    public void onKeyboardSelection()
    {
        if (!setuppedKeyboard)
        {
            setuppedKeyboard = true;

            moveUpKeyLabel.GetComponent<SimpleGameMenuButtonBehaviour>().setOnClick(new GameMenuButton.OnClick((GameObject sender) =>
            {
                startChoosingButton(0, 0, moveUpKeyLabel, "Move Vertical");
            }));

            moveDownKeyLabel.GetComponent<SimpleGameMenuButtonBehaviour>().setOnClick(new GameMenuButton.OnClick((GameObject sender) =>
            {
                startChoosingButton(0, 1, moveDownKeyLabel, "Move Vertical", Pole.Negative);
            }));

            moveRightKeyLabel.GetComponent<SimpleGameMenuButtonBehaviour>().setOnClick(new GameMenuButton.OnClick((GameObject sender) =>
            {
                startChoosingButton(0, 2, moveRightKeyLabel, "Move Horizontal");
            }));

            moveLeftKeyLabel.GetComponent<SimpleGameMenuButtonBehaviour>().setOnClick(new GameMenuButton.OnClick((GameObject sender) =>
            {
                startChoosingButton(0, 3, moveLeftKeyLabel, "Move Horizontal", Pole.Negative);
            }));

            specialAbilityKeyLabel.GetComponent<SimpleGameMenuButtonBehaviour>().setOnClick(new GameMenuButton.OnClick((GameObject sender) =>
            {
                startChoosingButton(0, 4, specialAbilityKeyLabel, "Special Ability");
            }));

            openInventoryKeyLabel.GetComponent<SimpleGameMenuButtonBehaviour>().setOnClick(new GameMenuButton.OnClick((GameObject sender) =>
            {
                startChoosingButton(0, 5, openInventoryKeyLabel, "Open Inventory");
            }));

            openMapKeyLabel.GetComponent<SimpleGameMenuButtonBehaviour>().setOnClick(new GameMenuButton.OnClick((GameObject sender) =>
            {
                startChoosingButton(0, 6, openMapKeyLabel, "Open Map");
            }));

            openBeliefsKeyLabel.GetComponent<SimpleGameMenuButtonBehaviour>().setOnClick(new GameMenuButton.OnClick((GameObject sender) =>
            {
                startChoosingButton(0, 7, openBeliefsKeyLabel, "Open Beliefs");
            }));

            openJournalKeyLabel.GetComponent<SimpleGameMenuButtonBehaviour>().setOnClick(new GameMenuButton.OnClick((GameObject sender) =>
            {
                startChoosingButton(0, 8, openJournalKeyLabel, "Open Journal");
            }));

            panicButtonKeyLabel.GetComponent<SimpleGameMenuButtonBehaviour>().setOnClick(new GameMenuButton.OnClick((GameObject sender) =>
            {
                startChoosingButton(0, 9, panicButtonKeyLabel, "Panic");
            }));

            quickSlotLeftKeyLabel.GetComponent<SimpleGameMenuButtonBehaviour>().setOnClick(new GameMenuButton.OnClick((GameObject sender) =>
            {
                startChoosingButton(0, 10, quickSlotLeftKeyLabel, "Swap Item Left");
            }));

            quickSlotRightKeyLabel.GetComponent<SimpleGameMenuButtonBehaviour>().setOnClick(new GameMenuButton.OnClick((GameObject sender) =>
            {
                startChoosingButton(0, 11, quickSlotRightKeyLabel, "Swap Item Right");
            }));
        }

        // Shows the key screen with the keyboard help. Focus starts on the menu buttons, not the
        // key grid.
        deviceSelectionContainer.gameObject.SetActive(false);
        keysSelectionContainer.gameObject.SetActive(true);
        learnContainerKeyboard.gameObject.SetActive(true);
        learnContainerJoy.gameObject.SetActive(false);

        keyboardLayoutKeysSelector.disableSelector(false, false);
        keyboardLayoutMenuSelector.enableSelector(true);

        setLabelsForKeyboardLayout();


        // The first callback backs out. The second returns focus to the menu selector at (1, 0),
        // restores the default keys and refreshes the labels.
        keyboardLayoutSelectionGui.initialize(new GameMenuButton.OnClick((GameObject sender) =>
        {
            onBack();
        }), new GameMenuButton.OnClick((GameObject sender) =>
        {
            keyboardLayoutKeysSelector.disableSelector(false, false);
            keyboardLayoutMenuSelector.enableSelector(1, 0);
            resetKeyboardLayout();
            setLabelsForKeyboardLayout();
        }),ownerPlayerEntity);
    }

    /// <summary>
    /// Builds a new list on every access, holding each Rewired player's "Default"/"Default"
    /// keyboard map, so a rebind is written to all players alike.
    /// </summary>
    private static List<KeyboardMap> keyboardMaps
    {
        get
        {
            List<KeyboardMap> maps = new List<KeyboardMap>();
            foreach (Player player in ReInput.players.AllPlayers)
            {
                maps.Add(player.controllers.maps.GetMap<KeyboardMap>(ReInput.controllers.Keyboard.id, "Default", "Default"));
            }

            return maps;
        }
    }

    /// <summary>
    /// Writes the default binding of each slot with conflict handling off, so no swaps happen.
    /// Example: W becomes Move Vertical positive and S becomes Move Vertical negative.
    /// </summary>
    public void resetKeyboardLayout()
    {
        assignKeyboardKeyToAction(false,KeyCode.W, "Move Vertical");
        assignKeyboardKeyToAction(false, KeyCode.S, "Move Vertical", Pole.Negative);
        assignKeyboardKeyToAction(false, KeyCode.D, "Move Horizontal");
        assignKeyboardKeyToAction(false, KeyCode.A, "Move Horizontal", Pole.Negative);
        assignKeyboardKeyToAction(false, KeyCode.Space, "Special Ability");
        assignKeyboardKeyToAction(false, KeyCode.I, "Open Inventory");
        assignKeyboardKeyToAction(false, KeyCode.M, "Open Map");
        assignKeyboardKeyToAction(false, KeyCode.B, "Open Beliefs");
        assignKeyboardKeyToAction(false, KeyCode.J, "Open Journal");
        assignKeyboardKeyToAction(false, KeyCode.P, "Panic");
        assignKeyboardKeyToAction(false, KeyCode.Q, "Swap Item Left");
        assignKeyboardKeyToAction(false, KeyCode.E, "Swap Item Right");
    }

    /// <summary>
    /// Reads the system player's "Default" mouse map and returns the first element whose axis
    /// contribution matches the pole, as "[name]" inside NGUI color markup. It returns an empty
    /// string when the action is unmapped or no element has that pole.
    /// </summary>
    public static string getMouseKeyStringForAction(string actionName, Pole axisPole = Pole.Positive)
    {
        ControllerMap map = ReInput.players.SystemPlayer.controllers.maps.GetMap(ControllerType.Mouse, ReInput.controllers.Mouse.id, "Default", "Default");
        if (map.ContainsAction(actionName))
        {
            IEnumerable<ActionElementMap> maps = map.GetElementMapsWithAction(actionName);
            foreach (ActionElementMap element in maps)
            {
                if (element.axisContribution == axisPole)
                {
                    return "[6495ED][" + element.elementIdentifierName + "][-]";
                }
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// A keyboard key wins when one is bound. Otherwise it falls back to the mouse map, so
    /// mouse-bound actions still produce text. Example: Space gives "[Space]" inside the color
    /// markup.
    /// </summary>
    public static string getKeyboardKeyStringForAction(string actionName, Pole axisPole = Pole.Positive)
    {
        KeyCode key = getKeyboardKeyForAction(actionName, axisPole);

        if (key != KeyCode.None)
        {
            return "[6495ED][" + key.ToString() + "][-]";
        }
        else
        {
            return getMouseKeyStringForAction(actionName, axisPole);
        }
    }

    /// <summary>
    /// Picks a joystick: the first joystick of the first playing player who uses one, otherwise the
    /// first connected joystick. It then looks up which Rewired player that joystick is assigned
    /// to, reads that player's map for the global default controller layout, and returns the
    /// matching element name. Empty when no joystick is connected, no player owns it, or nothing is
    /// bound.
    /// </summary>
    public static string getControllerKeyStringForAction(string actionName, Pole axisPole = Pole.Positive)
    {
        string buttonName = null;
        if (ReInput.controllers.joystickCount == 0)
        {
            return string.Empty;
        }
        Joystick joystick = null;
        if (GamePlayManager.Self.playingPlayers.Count == 0)
        {
            joystick = ReInput.controllers.Joysticks[0];
        }
        else
        {
            foreach (GamePlayManager.PlayerEntity player in GamePlayManager.Self.playingPlayers)
            {
                if (player.controllerType == ControllerType.Joystick)
                {
                    joystick = player.playerRewiredInput.controllers.Joysticks[0];
                    break;
                }
            }
            if (joystick == null)
            {
                joystick = ReInput.controllers.Joysticks[0];

            }
        }

        Player searchPlayer = null;

        // The loop doesn't stop at a match, so the last player in AllPlayers with this joystick
        // assigned is used.
        foreach (Player player in ReInput.players.AllPlayers)
        {
            if (ReInput.controllers.IsControllerAssignedToPlayer(ControllerType.Joystick, joystick.id, player.id))
            {
                searchPlayer = player;
            }
        }

        if (searchPlayer == null)
        {
            return string.Empty;
        }

        ControllerMap map = searchPlayer.controllers.maps.GetMap(ControllerType.Joystick, joystick.id, "Default", GamePlayManager.Self.defaultControllerLayout);
        if (map.ContainsAction(actionName))
        {
            IEnumerable<ActionElementMap> maps = map.GetElementMapsWithAction(actionName);
            // Every element is checked, so the last one with the matching pole sets buttonName.
            foreach (ActionElementMap element in maps)
            {
                if (element.axisContribution == axisPole)
                {
                    buttonName = element.elementIdentifierName;
                }
            }
        }
        if (buttonName == null)
        {
            return string.Empty;
        }


        // Face buttons get a "Contr_" prefix, e.g. "A" becomes "Contr_A"; every other name passes
        // through unchanged.
        if (buttonName == "A" || buttonName == "B" || buttonName == "Y" || buttonName == "X")
        {
            buttonName = "Contr_" + buttonName;
        }

        return "[6495ED][" + buttonName + "][-]";
    }

    /// <summary>
    /// Scans the system player's "Default" keyboard map and returns the key of the first element
    /// with this action's id and pole, or KeyCode.None. The labels and the conflict table both read
    /// bindings through this method.
    /// </summary>
    public static KeyCode getKeyboardKeyForAction(string actionName, Pole axisPole = Pole.Positive)
    {
        InputAction action = ReInput.mapping.GetAction(actionName);

        IEnumerable<ActionElementMap> allMaps = ReInput.players.SystemPlayer.controllers.maps.GetMap<KeyboardMap>(ReInput.controllers.Keyboard.id, "Default", "Default").AllMaps;

        foreach (ActionElementMap actionMap in allMaps)
        {
            if (actionMap.actionId == action.id)
            {
                if (actionMap.axisContribution == axisPole)
                {
                    return actionMap.keyCode;
                }
                
            }
        }
        return KeyCode.None;

    }

    /// <summary>
    /// With manageConflict set, it first maps each slot's current key to its slot. If the new key
    /// already belongs to a slot, that slot gets the rebound slot's old key, so the two swap.
    /// Example: Move Vertical positive is W and Open Map is M; choosing M for move up first gives
    /// Open Map W, then move up M.
    /// </summary>
    public void assignKeyboardKeyToAction(bool manageConflict, KeyCode key, string actionName, Pole axisPole = Pole.Positive)
    {
        InputAction action = ReInput.mapping.GetAction(actionName);


        if (manageConflict)
        {
            Dictionary<KeyCode, PoledAction> conflictActionNames = new Dictionary<KeyCode, PoledAction>();
            {
                conflictActionNames.Add(getKeyboardKeyForAction("Move Vertical"), new PoledAction
                {
                    action = "Move Vertical"
                });
                conflictActionNames.Add(getKeyboardKeyForAction("Move Vertical", Pole.Negative), new PoledAction
                {
                    action = "Move Vertical",
                    axisPole = Pole.Negative
                });
                conflictActionNames.Add(getKeyboardKeyForAction("Move Horizontal"), new PoledAction
                {
                    action = "Move Horizontal"
                });
                conflictActionNames.Add(getKeyboardKeyForAction("Move Horizontal", Pole.Negative), new PoledAction
                {
                    action = "Move Horizontal",
                    axisPole = Pole.Negative
                });
                conflictActionNames.Add(getKeyboardKeyForAction("Special Ability"), new PoledAction
                {
                    action = "Special Ability"
                });
                conflictActionNames.Add(getKeyboardKeyForAction("Open Inventory"), new PoledAction
                {
                    action = "Open Inventory"
                });
                conflictActionNames.Add(getKeyboardKeyForAction("Open Map"), new PoledAction
                {
                    action = "Open Map"
                });
                conflictActionNames.Add(getKeyboardKeyForAction("Open Beliefs"), new PoledAction
                {
                    action = "Open Beliefs"
                });
                conflictActionNames.Add(getKeyboardKeyForAction("Open Journal"), new PoledAction
                {
                    action = "Open Journal"
                });
                conflictActionNames.Add(getKeyboardKeyForAction("Panic"), new PoledAction
                {
                    action = "Panic"
                });
                conflictActionNames.Add(getKeyboardKeyForAction("Swap Item Left"), new PoledAction
                {
                    action = "Swap Item Left"
                });
                conflictActionNames.Add(getKeyboardKeyForAction("Swap Item Right"), new PoledAction
                {
                    action = "Swap Item Right"
                });
            }

            // If the chosen key already belongs to the slot being rebound, the swap gives that
            // slot its own key back and nothing changes.
            if (conflictActionNames.ContainsKey(key))
            {
                KeyCode newKey = getKeyboardKeyForAction(actionName, axisPole);
                assignKeyboardKeyToAction(false, newKey, conflictActionNames[key].action, conflictActionNames[key].axisPole);
            }
        }

        // In each player's map, an action with no elements gets a new element. Otherwise the
        // element whose axis contribution matches the pole is replaced with the new key, so the
        // opposite pole's key stays as it is.
        foreach (KeyboardMap map in keyboardMaps)
        {
            ActionElementMap keyboardElementMapForAction = null;
            ActionElementMap[] keyboardMapsWithAction = map.GetElementMapsWithAction(action.id);

            if (keyboardMapsWithAction == null)
            {
                map.ReplaceOrCreateElementMap(new ElementAssignment(key, ModifierKeyFlags.None, action.id, axisPole));
            }
            else
            {
                for (int i = 0; i < keyboardMapsWithAction.Length; i++)
                {
                    if (keyboardMapsWithAction[i].axisContribution == axisPole)
                    {
                        keyboardElementMapForAction = keyboardMapsWithAction[i];
                        break;
                    }
                }
                map.ReplaceElementMap(keyboardElementMapForAction.id, action.id, axisPole, key, ModifierKeyFlags.None);
            }
        }
        // Set on every write, including the nested call made for a swap.
        CatalogManager.conversionTablesAreDirty = true;
    }

    /// <summary>
    /// Shows raw KeyCode names from the system player's map, so an unbound slot reads "None".
    /// </summary>
    private void setLabelsForKeyboardLayout()
    {
        moveUpKeyLabel.text = getKeyboardKeyForAction("Move Vertical").ToString();
        moveDownKeyLabel.text = getKeyboardKeyForAction("Move Vertical", Pole.Negative).ToString();
        moveRightKeyLabel.text = getKeyboardKeyForAction("Move Horizontal").ToString();
        moveLeftKeyLabel.text = getKeyboardKeyForAction("Move Horizontal", Pole.Negative).ToString();
        specialAbilityKeyLabel.text = getKeyboardKeyForAction("Special Ability").ToString();
        openInventoryKeyLabel.text = getKeyboardKeyForAction("Open Inventory").ToString();
        openMapKeyLabel.text = getKeyboardKeyForAction("Open Map").ToString();
        openBeliefsKeyLabel.text = getKeyboardKeyForAction("Open Beliefs").ToString();
        openJournalKeyLabel.text = getKeyboardKeyForAction("Open Journal").ToString();
        panicButtonKeyLabel.text = getKeyboardKeyForAction("Panic").ToString();
        quickSlotLeftKeyLabel.text = getKeyboardKeyForAction("Swap Item Left").ToString();
        quickSlotRightKeyLabel.text = getKeyboardKeyForAction("Swap Item Right").ToString();
    }

    /// <summary>
    /// Holds only the layout being previewed. The value is stored as a player or default layout
    /// only when onBack runs.
    /// </summary>
    private string _shownControllerLayout;
    private string shownControllerLayout
    {
        get
        {
            return this._shownControllerLayout;
        }
        // Every assignment refreshes the controller labels and marks the conversion tables dirty,
        // so switchLayout and onControllerSelection need no extra redraw.
        set
        {
            _shownControllerLayout = value;
            CatalogManager.conversionTablesAreDirty = true;
            setLabelsForControllerLayout(_shownControllerLayout);
        }
    }

    /// <summary>
    /// The two layouts differ only in the right stick button and the first bottom button, where
    /// panic and use/pickup/eat trade places. Any other layout name leaves the labels as they were.
    /// </summary>
    private void setLabelsForControllerLayout(string layout)
    {
        switch (layout)
        {
            case "Default":
                controllerLayoutLabel.text = CatalogManager.Self["Default_Controller_Layout"];

                leftTriggersLabel.text = CatalogManager.Self["KEYDESCRIPTION_SUPER"];
                rightTriggersLabel.text = CatalogManager.Self["KEYDESCRIPTION_ATTACK_THROW"];
                LeftStickLabel.text = CatalogManager.Self["KEYDESCRIPTION_MOVEMENT"];
                dPadLabel.text = CatalogManager.Self["KEYDESCRIPTION_CHANGE_ITEM"];
                rightStickLabel.text = CatalogManager.Self["KEYDESCRIPTION_AIM"];
                rightStickButtonLabel.text = CatalogManager.Self["KEYDESCRIPTION_PANIC"];
                startButtonLabel.text = CatalogManager.Self["KEYDESCRIPTION_PAUSE"];
                bottomButton1Label.text = CatalogManager.Self["KEYDESCRIPTION_USE_PICKUP_EAT"];
                bottomButton2Label.text = CatalogManager.Self["KEYDESCRIPTION_BELIEFS"];
                topButton1Label.text = CatalogManager.Self["KEYDESCRIPTION_MAP"];
                topButton2Label.text = CatalogManager.Self["KEYDESCRIPTION_INVENTORY"];
                break;

            case "GreenThumb":
                controllerLayoutLabel.text = CatalogManager.Self["GreenThumb_Controller_Layout"];

                leftTriggersLabel.text = CatalogManager.Self["KEYDESCRIPTION_SUPER"];
                rightTriggersLabel.text = CatalogManager.Self["KEYDESCRIPTION_ATTACK_THROW"];
                LeftStickLabel.text = CatalogManager.Self["KEYDESCRIPTION_MOVEMENT"];
                dPadLabel.text = CatalogManager.Self["KEYDESCRIPTION_CHANGE_ITEM"];
                rightStickLabel.text = CatalogManager.Self["KEYDESCRIPTION_AIM"];
                rightStickButtonLabel.text = CatalogManager.Self["KEYDESCRIPTION_USE_PICKUP_EAT"];
                startButtonLabel.text = CatalogManager.Self["KEYDESCRIPTION_PAUSE"];
                bottomButton1Label.text = CatalogManager.Self["KEYDESCRIPTION_PANIC"];
                bottomButton2Label.text = CatalogManager.Self["KEYDESCRIPTION_BELIEFS"];
                topButton1Label.text = CatalogManager.Self["KEYDESCRIPTION_MAP"];
                topButton2Label.text = CatalogManager.Self["KEYDESCRIPTION_INVENTORY"];
                break;

        }
    }




    /// <summary>
    /// The preview starts from the owner's current layout, or from the global default layout when
    /// there is no owner.
    /// </summary>
    public void onControllerSelection()
    {
        deviceSelectionContainer.gameObject.SetActive(false);
        keysSelectionContainer.gameObject.SetActive(true);
        learnContainerKeyboard.gameObject.SetActive(false);
        learnContainerJoy.gameObject.SetActive(true);
        controllerTexture.mainTexture = normalTexture;
        controllerLayoutMenuSelector.enableSelector(true);
        if (ownerPlayerEntity == null)
        {
            shownControllerLayout = GamePlayManager.Self.defaultControllerLayout;
        }
        else
        {
            shownControllerLayout = ownerPlayerEntity.currentControllerLayout;
        }
       
        // The callbacks are back, next and previous. Next and previous both toggle because there
        // are only two layouts.
        controllerLayoutSelectionGui.initialize(new GameMenuButton.OnClick((GameObject sender) =>
        {
            onBack();

        }), new GameMenuButton.OnClick((GameObject sender) =>
        {
            onNext();
        }), new GameMenuButton.OnClick((GameObject sender) =>
        {
            onPrevious();
        }), ownerPlayerEntity
        );
    }


    /// <summary>
    /// Menu input comes from the owner's Rewired player, or from the system player when there is no
    /// owner.
    /// </summary>
    void Update()
    {
        Player menuPlayer;
        if (ownerPlayerEntity == null)
        {
            menuPlayer = ReInput.players.SystemPlayer;
        }
        else
        {
            menuPlayer = ownerPlayerEntity.playerRewiredInput;
        }
        

        if (activeKeyCodeChoice != null)
        {
            ControllerPollingInfo keyDown = ReInput.controllers.Keyboard.PollForFirstKeyDown();

            // The first key pressed this frame is bound, with swapping on. Escape is never bound,
            // and while a choice is pending it does nothing here, since cancel handling runs only
            // in the else branch.
            if (keyDown.success && keyDown.keyboardKey != KeyCode.Escape)
            {
                assignKeyboardKeyToAction(true,keyDown.keyboardKey, activeKeyCodeChoice.choosingAction, activeKeyCodeChoice.choosingAxisPole);

                setLabelsForKeyboardLayout();

                stopChoosingButton();
            }
        }
        else
        {
            // Either Cancel or Open Menu backs out one step, with the cancel sound.
            if (menuPlayer.GetButtonDown("Cancel") || menuPlayer.GetButtonDown("Open Menu"))
            {
                EvilAudioManager.Self.PlaySFX("GLOBAL", "cancel", EvilAudioManager.LoopType.NoLoop);
                onBack();
            }
        }
    }

    /// <summary>
    /// Same as onPrevious: with two layouts, a toggle covers both directions.
    /// </summary>
    public void onNext()
    {
        switchLayout();
    }

    public void onPrevious()
    {
        switchLayout();
    }


    /// <summary>
    /// Any value other than "Default" switches to "Default".
    /// </summary>
    void switchLayout()
    {
        if (shownControllerLayout == "Default")
        {
            shownControllerLayout ="GreenThumb";
        }
        else
        {
            shownControllerLayout = "Default";
        }
    }

    /// <summary>
    /// Compares the controls version stored in player prefs (0 if absent) with
    /// GameOptions.controlsVersion parsed as an int. int.Parse throws FormatException on
    /// non-numeric text. A newer version saves the current Rewired data over the old saved data;
    /// otherwise the saved data is loaded. Example: stored 1, current 2 saves; stored 2, current 2
    /// loads. The current version is stored either way.
    /// </summary>
    public static void controlsVersioningCheck()
    {
        int saveVersion = EvilPlayerPrefs.GetInt("ConstrolsVersion", 0);
        int currVersion = int.Parse(GameOptions.controlsVersion);

        if (currVersion > saveVersion)
        {
            GameOptions.Self.rewiredSaveData.Save();            
        }
        else
        {
            GameOptions.Self.rewiredSaveData.Load();
        }
        EvilPlayerPrefs.SetInt("ConstrolsVersion", currVersion);
    }

    /// <summary>
    /// A pending rebind is cancelled and nothing else happens, so a second back is needed to leave
    /// the screen.
    /// </summary>
    public void onBack()
    {
        if (activeKeyCodeChoice != null)
        {
            stopChoosingButton();
            return;
        }


        // The previewed layout is stored only when leaving from the controller screen.
        if (learnContainerJoy.gameObject.activeSelf)
        {
            if (ownerPlayerEntity == null)
            {
                GamePlayManager.Self.defaultControllerLayout = shownControllerLayout;
            }
            else
            {
                ownerPlayerEntity.currentControllerLayout = shownControllerLayout;
            }
        }
        // Bindings are saved on each back step that gets past the pending-choice check, whatever
        // screen is showing.
        GameOptions.Self.rewiredSaveData.Save();

        // A menu without an owner steps back from a key screen to device selection. From device
        // selection, or for an owned menu, it calls onClose and destroys itself.
        if (ownerPlayerEntity == null && keysSelectionContainer.gameObject.activeSelf)
        {
            deviceSelectionContainer.gameObject.SetActive(true);
            keysSelectionContainer.gameObject.SetActive(false);

        }
        else
        {
            if (onClose != null)
            {
                onClose();
            }

            this.destroy();
        }
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the current frame.
    /// </summary>
    public void destroy()
    {
        if (this.gameObject != null)
        {
            Destroy(this.gameObject);
        }
    }
}
