/*
 * Runs the inventory screen as one reused UI object. The static create builds it from a prefab or
 * reactivates it, binds it to a player, wires the drop slot to sell or drop, and calls init. init
 * binds the backpack tabs to a shared inventory and the equip and belt panels to the character. On
 * its first run it also wires the delegates that move the selection marker between panels. Update
 * cycles the right side through character, stats and effects pages and refreshes the page shown
 * each frame, while closeInterface removes the drop-slot wiring and unbinds slots but keeps the
 * object for the next create.
 */
using UnityEngine;

public class SCMInventory : GameInterface {

    public GameObject dropInfoGo;
    public GameObject sellInfoGo;
    public UILabel dropInfoLabel;
    public UILabel sellInfoLabel;
    public UILabel turnPageInfoLabel;
    public UILabel rightTitle;

    public GUICharacterPortrait portraitWidget;

    public SCMInventoryPanel[] backpackPanels;
    public SCMInventoryPanel equipPanel;
    public SCMInventoryPanel beltPanel;

    /// <summary>
    /// Right-side panel that last held or should next receive the marker. The page switchers test
    /// whether its marker is on to decide if focus must follow to the new page. init sets it to
    /// equipPanel before anything reads it.
    /// </summary>
    private SCMMarkerPanel lastPanelRight;

    public SCMStatsTooltipPanel primaryStatsPanel;
    public SCMStatsTooltipPanel armorStatsPanel;
    public SCMStatsTooltipPanel secondaryStatsPanel;
    public SCMSpecialAbilityTooltipPanel specialAbilityPanel;

    public UILabel moneyLabel;
    public UILabel biscuitsLabel;

    public UILabel charSheetPerks;
    public UILabel characterClassPower;
    public UISprite classIcon;

    public UIProgressBar hpBar;
    public UIProgressBar manaBar;
    public UILabel hpBarLabel;
    public UILabel manaBarLabel;

    public StatsheetGui charArmorSheet;
    public StatsheetGui charAttackSheet;
    public StatsheetGui statsSheet;
    public SCMEffectsTooltipPanel effectSheetPanel;

    public SCMInspectorGui inspectorGui;
    public GuiInventoryDropSlot dropSlot;

    /// <summary>
    /// Character whose equip, belt and stats are shown; create sets it from the owner's connector
    /// before init runs.
    /// </summary>
    private GameUnit gameUnit;

    /// <summary>
    /// Container name of the item picked to be moved; null means no move is pending. Inventory
    /// panels read it to choose between swapping and picking, and since it is not serialized it
    /// starts null.
    /// </summary>
    [System.NonSerialized]
    [HideInInspector()]
    public string moveSrcContainer;

    /// <summary>
    /// Slot index in moveSrcContainer for the pending move; only meaningful while moveSrcContainer
    /// is not null.
    /// </summary>
    [HideInInspector()]
    public int moveSrcSlot;

    /// <summary>
    /// The single inventory instance, created on the first create call and reused afterwards.
    /// </summary>
    public static SCMInventory self;
    /// <summary>
    /// False until the first init has wired the navigation delegates; later inits only rebind
    /// panels and clear markers.
    /// </summary>
    private bool firstInitDone = false;

    /// <summary>
    /// Right-hand page currently shown; starts at Character, the enum's first value.
    /// </summary>
    private RightPanelState rightPanelState;

    /// <summary>
    /// Chooses the class icon sprite name from the perks of the player's unit. Warrior, rogue and
    /// wizard are tested in that order, so the first match wins, and a unit with none of them gets
    /// an empty name.
    /// </summary>
    private string getCharacterClass() {
        if (ownerPlayerController.connector.gameUnit.hasPerk("class_warrior")) {
            return "combatPower";
        }

        if (ownerPlayerController.connector.gameUnit.hasPerk("class_rogue")) {
            return "tacticalPower";
        }

        if (ownerPlayerController.connector.gameUnit.hasPerk("class_wizard")) {
            return "magicPower";
        }
        return string.Empty;
    }

    /// <summary>
    /// Shared across create calls: a null sellMode argument keeps the previous value, so reopening
    /// without a mode reuses the last one.
    /// </summary>
    public static bool sellModeEnabled = false;

    /// <summary>
    /// Opens the inventory for a player. The first call instantiates the prefab under the GUI root;
    /// later calls reactivate the same object, so fields set in earlier sessions persist. sellMode
    /// picks whether items dropped on the drop slot are sold or dropped, and the matching handler
    /// is subscribed here and removed in closeInterface.
    /// </summary>
    public static SCMInventory create(GamePlayManager.PlayerEntity ownerPlayerEntity,bool? sellMode) {
        if (self == null) {
            self = NGUITools.AddChild(GameOptions.Self.GuiRoot, Resources.Load("SCMInventory") as GameObject).GetComponent<SCMInventory>();
        }
        else {
            self.gameObject.SetActive(true);
        }
        self.ownerPlayerEntity = ownerPlayerEntity;
        self.gameUnit = ownerPlayerEntity.playerController.connector.gameUnit;
        self.interfaceType = GameInterfaceTypes.Inventory;

        if (sellMode != null) {
            sellModeEnabled = (bool) sellMode;
        }
        // Sell mode shows the sell hint and routes drops to selling; otherwise the drop hint shows
        // and dropped items are discarded from the inventory.
        if (sellModeEnabled) {
            self.sellInfoGo.SetActive(true);
            self.dropInfoGo.SetActive(false);
            self.dropSlot.onDropped += ownerPlayerEntity.playerController.sellInventoryItem;
        }
        else {
            self.dropInfoGo.SetActive(true);
            self.sellInfoGo.SetActive(false);
            self.dropSlot.onDropped += ownerPlayerEntity.playerController.dropInventoryItem;
        }

        self.init();

        return self;
    }

    /// <summary>
    /// Removes the drop handler chosen by the current sellModeEnabled, which is the one create
    /// added as long as the flag has not changed in between. The object is only deactivated, and
    /// OnDestroy is called directly to unbind the panels' slots from their containers.
    /// </summary>
    public override void closeInterface() {
        base.closeInterface();
        if (sellModeEnabled) {
            self.dropSlot.onDropped -= ownerPlayerEntity.playerController.sellInventoryItem;
        }
        else {
            self.dropSlot.onDropped -= ownerPlayerEntity.playerController.dropInventoryItem;
        }
        self.gameObject.SetActive(false);
        this.OnDestroy();
    }

    /// <summary>
    /// Shows value over max as a bar fraction and as text. For 30 of 120 the bar is 0.25, its
    /// colour comes from GameGui.getHpBarColor(0.25), and the label reads 30/120.
    /// </summary>
    public void setHealth(int value, int max) {
        float p=((float)value) / max;
        hpBar.value = p;
        hpBar.foregroundWidget.color = GameGui.getHpBarColor(p);
        hpBarLabel.text = value + "/" + max;
    }

    /// <summary>
    /// Same as setHealth but for mana; the bar keeps its colour.
    /// </summary>
    public void setMana(int value, int max) {
        float p=((float)value) / max;
        manaBar.value = p;
        manaBarLabel.text = value + "/" + max;
    }

    /// <summary>
    /// Binds all panels to the current player and shows the character page with the marker on the
    /// first backpack tab. Navigation delegates are assigned only on the first call, since the
    /// object is reused. Later calls rebind the panels and switch every right-side marker off, so
    /// only the backpack marker enabled below remains.
    /// </summary>
    private void init() {
        dropInfoLabel.text = CatalogManager.Self["MENU_INVENTORY_DROP_INFO", ownerPlayerEntity];
        sellInfoLabel.text = CatalogManager.Self["MENU_INVENTORY_SELL_INFO", ownerPlayerEntity];
        turnPageInfoLabel.text = CatalogManager.Self["MENU_INVENTORY_TURN_PAGE_INFO", ownerPlayerEntity];

        //character page
        portraitWidget.character = this.gameUnit.gameUnitID;
        portraitWidget.linkCharacterPreset(this.gameUnit.gameObject.GetComponent<CharacterPreset>());

        // Set before any page switch so that enableCharacterSheet below has a panel to test.
        lastPanelRight = equipPanel;
        charArmorSheet.fillStatSheet("PlayerMainArmors", gameUnit, true);
        charAttackSheet.fillStatSheet("PlayerMainAttacks", gameUnit, true);
        characterClassPower.text = gameUnit["StatsTier0"]["classPower"].asInt.ToString();
        setHealth(ownerPlayerController.healthPoints, ownerPlayerController.maxHealthPoints);
        setMana(ownerPlayerController.manaPoints, ownerPlayerController.maxManaPoints);
        classIcon.spriteName = getCharacterClass();
        moneyLabel.text = ownerPlayerController.money.ToString();
        biscuitsLabel.text = PlayerController.globalDogCoins.ToString();

        if (firstInitDone) {
            // Backpack tabs all read from the shared inventory, while the equip and belt panels
            // read from this character's unit.
            foreach (SCMInventoryPanel panel in backpackPanels) {
                panel.init(this, BelsalorGameplay.sharedInventory, ownerPlayerController);
            }

            equipPanel.init(this, gameUnit, ownerPlayerController);
            beltPanel.init(this, gameUnit, ownerPlayerController);

            primaryStatsPanel.setPanelOwner(ownerPlayerController);
            secondaryStatsPanel.setPanelOwner(ownerPlayerController);
            armorStatsPanel.setPanelOwner(ownerPlayerController);
            specialAbilityPanel.setPanelOwner(ownerPlayerController);
            effectSheetPanel.setPanelOwner(ownerPlayerController);

            // Clears markers left on from the previous session so the marker starts only on the
            // backpack.
            equipPanel.disableMarker();
            beltPanel.disableMarker();

            primaryStatsPanel.disableMarker();
            secondaryStatsPanel.disableMarker();
            armorStatsPanel.disableMarker();
            specialAbilityPanel.disableMarker();
            effectSheetPanel.disableMarker();
            
        }

        #region first init
        else {
            firstInitDone = true;
            //left side of panel - the items in inventory
            foreach (SCMInventoryPanel panel in backpackPanels) {
                panel.init(this,BelsalorGameplay.sharedInventory,ownerPlayerController);
                // Moving right off a backpack tab clears every tab's marker and puts it at the
                // default spot of the current page's first panel.
                panel.outOfBoundsRight = delegate()
                {
                    switch (rightPanelState) {
                        case RightPanelState.Character:
                            foreach (SCMInventoryPanel otherPanel in backpackPanels) {
                                otherPanel.disableMarker();
                            }
                            lastPanelRight = equipPanel;
                            equipPanel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.DefaultPosition, 0, 0);
                            break;
                        case RightPanelState.Stats:
                            foreach (SCMInventoryPanel otherPanel in backpackPanels) {
                                otherPanel.disableMarker();
                            }
                            lastPanelRight = primaryStatsPanel;
                            primaryStatsPanel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.DefaultPosition, 0, 0);
                            break;
                        case RightPanelState.Effects:
                            foreach (SCMInventoryPanel otherPanel in backpackPanels) {
                                otherPanel.disableMarker();
                            }
                            lastPanelRight = effectSheetPanel;
                            effectSheetPanel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.DefaultPosition, 0, 0);
                            break;
                    }
                    return true;
                };
            }

            //equip panel
            equipPanel.init(this, gameUnit, ownerPlayerController);
            // Leaving a right panel to the left enables the marker on every backpack tab at (5,
            // 0), so whichever tab is shown gets it. lastPanelRight is left as is, so a later page
            // switch finds its marker off and does not move focus.
            equipPanel.outOfBoundsLeft = delegate()
            {
                equipPanel.disableMarker();
                foreach (SCMInventoryPanel panel in backpackPanels) {
                    panel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.NewPosition, 5, 0);
                }
                return true;
            };
            // Down from equip goes to the belt and keeps the marker's column: column 3 in equip
            // becomes column 3, row 0 in the belt.
            equipPanel.outOfBoundsBottom = delegate()
            {
                equipPanel.disableMarker();
                beltPanel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.NewPosition, equipPanel.getMarkerPosition()[0], 0);
                lastPanelRight = beltPanel;
                return true;
            };

            //belt panel
            beltPanel.init(this, gameUnit, ownerPlayerController);
            beltPanel.outOfBoundsLeft = delegate()
            {
                beltPanel.disableMarker();
                foreach (SCMInventoryPanel panel in backpackPanels) {
                    panel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.NewPosition, 5, 0);
                }
                return true;
            };
            // Up from the belt returns to row 2 of the equip panel, in the same column.
            beltPanel.outOfBoundsTop = delegate()
            {
                beltPanel.disableMarker();
                equipPanel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.NewPosition, beltPanel.getMarkerPosition()[0], 2);
                lastPanelRight = equipPanel;
                return true;
            };

            //main stats panel
            primaryStatsPanel.init(this, ownerPlayerController);
            primaryStatsPanel.outOfBoundsLeft = delegate()
            {
                primaryStatsPanel.disableMarker();

                foreach (SCMInventoryPanel panel in backpackPanels) {
                    panel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.NewPosition, 5, 0);
                }
                return true;
            };
            // Right from primary stats lands on the same row of the secondary panel, so row 4 goes
            // to row 4.
            primaryStatsPanel.outOfBoundsRight = delegate()
            {
                primaryStatsPanel.disableMarker();
                secondaryStatsPanel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.NewPosition, 0, primaryStatsPanel.getMarkerPosition()[1]);
                lastPanelRight = secondaryStatsPanel;
                return true;
            };
            // Down from primary stats leads to the special ability panel.
            primaryStatsPanel.outOfBoundsBottom = delegate()
            {
                primaryStatsPanel.disableMarker();
                specialAbilityPanel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.DefaultPosition, 0, 0);
                lastPanelRight = specialAbilityPanel;
                return true;
            };

            //armor stats panel
            armorStatsPanel.init(this, ownerPlayerController);
            armorStatsPanel.outOfBoundsLeft = delegate()
            {
                armorStatsPanel.disableMarker();
                foreach (SCMInventoryPanel panel in backpackPanels) {
                    panel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.NewPosition, 5, 0);
                }
                return true;
            };
            // Right from armor stats lands ten rows lower in the secondary panel, so armor row 2
            // becomes secondary row 12; the secondary panel's left handler subtracts the ten
            // again.
            armorStatsPanel.outOfBoundsRight = delegate()
            {
                armorStatsPanel.disableMarker();
                secondaryStatsPanel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.NewPosition, 0, armorStatsPanel.getMarkerPosition()[1]+10);
                lastPanelRight = secondaryStatsPanel;
                return true;
            };
            // Up from armor stats leads to the special ability panel, which sits between primary
            // and armor in this navigation.
            armorStatsPanel.outOfBoundsTop = delegate()
            {
                armorStatsPanel.disableMarker();
                specialAbilityPanel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.DefaultPosition, 0, 0);
                lastPanelRight = specialAbilityPanel;
                return true;
            };

            //secondary stats panel
            secondaryStatsPanel.init(this, ownerPlayerController);
            // Left from the secondary panel depends on its row. Rows 10 and up go to armor at row
            // minus ten (12 becomes 2), rows up to 5 go to primary at the same row, and rows 6 to
            // 8 go to the special ability panel. Row 9 matches no branch, so false is returned and
            // no marker changes.
            secondaryStatsPanel.outOfBoundsLeft = delegate()
            {
                if (secondaryStatsPanel.getMarkerPosition()[1] >= 10) {
                    secondaryStatsPanel.disableMarker();
                    armorStatsPanel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.NewPosition, 0, secondaryStatsPanel.getMarkerPosition()[1] - 10);
                    lastPanelRight = armorStatsPanel;
                    return true;
                }
                else if (secondaryStatsPanel.getMarkerPosition()[1] <= 5) {
                    secondaryStatsPanel.disableMarker();
                    primaryStatsPanel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.NewPosition, 0, secondaryStatsPanel.getMarkerPosition()[1]);
                    lastPanelRight = primaryStatsPanel;
                    return true;
                }
                else if (secondaryStatsPanel.getMarkerPosition()[1] >= 6 && secondaryStatsPanel.getMarkerPosition()[1] <= 8) {
                    secondaryStatsPanel.disableMarker();
                    specialAbilityPanel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.DefaultPosition, 0, 0);
                    lastPanelRight = specialAbilityPanel;
                    return true;
                }
                return false;
            };


            specialAbilityPanel.init(this, ownerPlayerController);
            // Up from the special ability panel enters primary stats at row 5.
            specialAbilityPanel.outOfBoundsTop = delegate()
            {
                specialAbilityPanel.disableMarker();
                primaryStatsPanel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.NewPosition, 0, 5);
                lastPanelRight = primaryStatsPanel;
                return true;
            };
            specialAbilityPanel.outOfBoundsBottom = delegate()
            {
                specialAbilityPanel.disableMarker();
                armorStatsPanel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.DefaultPosition, 0, 0);
                lastPanelRight = armorStatsPanel;
                return true;
            };
            // Right from it enters the secondary panel at row 7, inside the 6 to 8 band whose left
            // move comes back here.
            specialAbilityPanel.outOfBoundsRight = delegate()
            {
                specialAbilityPanel.disableMarker();
                secondaryStatsPanel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.NewPosition, 0, 7);
                lastPanelRight = secondaryStatsPanel;
                return true;
            };
            specialAbilityPanel.outOfBoundsLeft = delegate()
            {
                specialAbilityPanel.disableMarker();
                foreach (SCMInventoryPanel panel in backpackPanels) {
                    panel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.NewPosition, 5, 0);
                }
                return true;
            };

            //effect sheet panel
            effectSheetPanel.init(this, ownerPlayerController);
            // The effects page links only left, to the backpack; no other edge handlers are set
            // for it.
            effectSheetPanel.outOfBoundsLeft = delegate()
            {
                effectSheetPanel.disableMarker();
                foreach (SCMInventoryPanel panel in backpackPanels) {
                    panel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.NewPosition, 5, 0);
                }
                return true;
            };
        }
        #endregion

        // Common to every init: focus starts on the first backpack tab, the stats and effects
        // containers are hidden, and the character page becomes current.
        backpackPanels[0].enableMarker(SCMMarkerPanel.MarkerPositionEnabling.DefaultPosition, 0, 0);
        statsSheet.transform.parent.gameObject.SetActive(false);
        effectSheetPanel.transform.parent.parent.gameObject.SetActive(false);
        enableCharacterSheet();

        charArmorSheet.fillStatSheet("PlayerMainArmors", gameUnit, true);
        charAttackSheet.fillStatSheet("PlayerMainAttacks", gameUnit, true);
        characterClassPower.text = gameUnit["StatsTier0"]["classPower"].asInt.ToString();
        setHealth(ownerPlayerController.healthPoints, ownerPlayerController.maxHealthPoints);
        setMana(ownerPlayerController.manaPoints, ownerPlayerController.maxManaPoints);
        classIcon.spriteName = getCharacterClass();

        rightTitle.text=ownerPlayerController.connector.gameUnit.getStoryName(false);
    }

    /// <summary>
    /// The three right-hand pages cycled by the page buttons.
    /// </summary>
    private enum RightPanelState { Character, Stats, Effects };
    /// <summary>
    /// Each frame refreshes the currency labels, handles the page buttons, and then refills the
    /// current page from live unit data.
    /// </summary>
    private void Update() {
        moneyLabel.text = ownerPlayerController.money.ToString();
        biscuitsLabel.text = PlayerController.globalDogCoins.ToString();

        bool playSound = false;
        // Left cycles Character to Effects to Stats to Character, and right goes the other way.
        // The outgoing stats or effects container is hidden before the new page is enabled;
        // leaving the character page hides nothing here.
        if (ownerInputPlayer.GetButtonDown("Menu Pages Left")) {
            EvilAudioManager.Self.PlaySFX("GLOBAL", "toggleInventoryPanel", EvilAudioManager.LoopType.NoLoop);
            playSound = true;
            switch (rightPanelState) {
                case RightPanelState.Character:
                    enableEffectsSheet();

                    break;
                case RightPanelState.Stats:
                    statsSheet.transform.parent.gameObject.SetActive(false);
                    enableCharacterSheet();
                    break;
                case RightPanelState.Effects:
                    effectSheetPanel.transform.parent.parent.gameObject.SetActive(false);

                    enableStatsSheet();

                    break;
            }
        }
        else if (ownerInputPlayer.GetButtonDown("Menu Pages Right")) {
            EvilAudioManager.Self.PlaySFX("GLOBAL", "toggleInventoryPanel", EvilAudioManager.LoopType.NoLoop);
            playSound = true;
            switch (rightPanelState) {
                case RightPanelState.Character:
                    enableStatsSheet();

                    break;
                case RightPanelState.Stats:
                    statsSheet.transform.parent.gameObject.SetActive(false);
                    enableEffectsSheet();
                    break;
                case RightPanelState.Effects:
                    effectSheetPanel.transform.parent.parent.gameObject.SetActive(false);
                    enableCharacterSheet();
                    break;
            }
        }

        switch (rightPanelState) {
            case RightPanelState.Character:
                charArmorSheet.fillStatSheet("PlayerMainArmors", gameUnit, true);
                charAttackSheet.fillStatSheet("PlayerMainAttacks", gameUnit, true);
                characterClassPower.text = gameUnit["StatsTier0"]["classPower"].asInt.ToString();
                setHealth(ownerPlayerController.healthPoints, ownerPlayerController.maxHealthPoints);
                setMana(ownerPlayerController.manaPoints, ownerPlayerController.maxManaPoints);
                classIcon.spriteName = getCharacterClass();
                rightTitle.text = ownerPlayerController.connector.gameUnit.getStoryName(false);
            break;
            case RightPanelState.Stats:
                // playSound is true only on the frame the page changed, and is passed on to the
                // stat sheet fill.
                statsSheet.fillStatSheet("PlayerDeep3", gameUnit, false, playSound);
                specialAbilityPanel.setLabel();
                rightTitle.text = CatalogManager.Self["MENU_CHARACTER_SHEET_STATS"];
                break;
            case RightPanelState.Effects:
                effectSheetPanel.fillSheet(gameUnit);
                rightTitle.text = CatalogManager.Self["MENU_CHARACTER_SHEET_EFFECTS"];
                break;
        }


    }

    /// <summary>
    /// Returns to the character page, moving the marker to equipPanel only if the last right panel
    /// held it.
    /// </summary>
    private void resetToCharacterSheet() {
        rightPanelState = RightPanelState.Character;
        if (lastPanelRight.isMarkerEnabled()) {
            lastPanelRight.disableMarker();
            equipPanel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.DefaultPosition, 0, 0);
        }
        lastPanelRight = equipPanel;
    }

    /// <summary>
    /// Makes the character page current. If focus is on the right side, the marker moves from the
    /// last right panel to equipPanel's default spot; otherwise it stays on the backpack and only
    /// lastPanelRight changes.
    /// </summary>
    private void enableCharacterSheet() {
        rightPanelState = RightPanelState.Character;
        if (lastPanelRight.isMarkerEnabled()) {
            lastPanelRight.disableMarker();
            equipPanel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.DefaultPosition, 0, 0);
        }
        lastPanelRight = equipPanel;
    }

    /// <summary>
    /// Like enableCharacterSheet, with primaryStatsPanel as the entry panel, and it also shows the
    /// stats container.
    /// </summary>
    private void enableStatsSheet() {
        rightPanelState = RightPanelState.Stats;
        if (lastPanelRight.isMarkerEnabled()) {
            lastPanelRight.disableMarker();
            primaryStatsPanel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.DefaultPosition, 0, 0);
        }
        lastPanelRight = primaryStatsPanel;
        statsSheet.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Like enableCharacterSheet, with effectSheetPanel as the entry panel, and it also shows the
    /// effects container two levels up.
    /// </summary>
    private void enableEffectsSheet() {
        rightPanelState = RightPanelState.Effects;
        if (lastPanelRight.isMarkerEnabled()) {
            lastPanelRight.disableMarker();
            effectSheetPanel.enableMarker(SCMMarkerPanel.MarkerPositionEnabling.DefaultPosition, 0, 0);
        }
        lastPanelRight = effectSheetPanel;
        effectSheetPanel.transform.parent.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Refreshes selection markers on all backpack tabs and on the panels of the current page; the
    /// effects page has none to refresh. Inventory panels call it after a successful swap.
    /// </summary>
    public void updateSelection() {
        foreach (SCMInventoryPanel panel in backpackPanels) {
            panel.updateSelection();
        }
        switch (rightPanelState) {
            case RightPanelState.Character:
                equipPanel.updateSelection();
                beltPanel.updateSelection();
                break;
            case RightPanelState.Stats:
                primaryStatsPanel.updateSelection();
                armorStatsPanel.updateSelection();
                secondaryStatsPanel.updateSelection();
                break;
            case RightPanelState.Effects:
                break;
        }
    }

    /// <summary>
    /// The tab object's name must be an integer index into backpackPanels. int.Parse throws on any
    /// other name, and an index out of range throws too. Every tab panel is hidden, then only the
    /// chosen one is shown.
    /// </summary>
    public void onSelectTab(GameObject tab) {
        int index = int.Parse(tab.name);

        foreach (SCMInventoryPanel p in backpackPanels) {
            p.gameObject.SetActive(false);
        }

        backpackPanels[index].gameObject.SetActive(true);
    }

    /// <summary>
    /// Unbinds the slots of every backpack tab and of the equip and belt panels from their
    /// containers; closeInterface calls it directly as well.
    /// </summary>
    private void OnDestroy() {

        //bugfix: destroying slot gameObjects can lead to bugs (destroy status would be set)
        //--> reenable them and destroy them using destroy method
        foreach (SCMInventoryPanel invpanel in backpackPanels) {
            invpanel.gameObject.SetActive(true);
            invpanel.OnDestroy();
        }

        equipPanel.OnDestroy();
        beltPanel.OnDestroy();
    }

    private void updateCharSheetPerks() {
        charSheetPerks.text = string.Empty;
        foreach (Perk p in gameUnit.getAllPerks()) {
            charSheetPerks.text += PerkBarManager.getPerkIconsString(p, true);
        }
    }
}
