/*
 * Builds a scrollable stat panel for one game unit from a named stat sheet and keeps its value
 * labels current. createStatGui lays out a 300x400 background with an inset container, a title
 * label for each group, and a row per stat mapper. Each row shows the stat's name, its current
 * value and its base value. The current-value labels are stored by "group.stat" ID in valuesLabel.
 * The handler the constructor attaches to the unit's stat recalculation rewrites those labels from
 * that map. The setters only affect panels created after they are called.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

///Creates a basic gui showing the stat sheet of a unit
public class StatSheetGuiFactory {

    protected float statHeader = 32;
    protected float statFooter = 16;
    protected float statHorizontalBorder = 16;

    protected GameUnit myGameUnit;

    protected EvilGuiComponent.CoordsType coordsType = EvilGuiComponent.CoordsType.RelativePosition;
    protected EvilGuiComponent.Align verticalAlign;
    protected EvilGuiComponent.Align horizontalAlign = EvilGuiComponent.Align.Left;

    protected EvilGuiComponent parentGui;

    /// <summary>
    /// Keys are mapper IDs of the form "group.stat". A later panel or a repeated ID overwrites the
    /// earlier label, so only the latest label is refreshed.
    /// </summary>
    protected Dictionary<string, EvilGuiLabel> valuesLabel;

    public StatSheetGuiFactory(GameUnit unit) {
        myGameUnit = unit;
        valuesLabel = new Dictionary<string, EvilGuiLabel>();
        // The handler reads each stored ID back into group and stat, so every key needs at least
        // one dot. Values use one decimal place, for example 12.345 becomes "12.3".
        unit.rpgUnit.onStatsRecalculated += () => {
            foreach (KeyValuePair<string, EvilGuiLabel> pair in valuesLabel) {
                string[] groupAndStat = pair.Key.Split('.');
                float val = myGameUnit[groupAndStat[0]][groupAndStat[1]].asFloat;
                string txt = val.ToString("0.0");
                pair.Value.setText(txt);
            }
        };
    }

    public void setCoordsType(EvilGuiComponent.CoordsType type) {
        this.coordsType = type;
    }

    public void setDimensions(float headerSize, float footerSize, float horizontalBorder) {
        this.statHeader = headerSize;
        this.statFooter = footerSize;
        this.statHorizontalBorder = horizontalBorder;
    }

    public void setAlignment(EvilGuiComponent.Align VAlign, EvilGuiComponent.Align HAlign) {
        this.verticalAlign = VAlign;
        this.horizontalAlign = HAlign;
    }

    public void setParentComponent(EvilGuiComponent parentGuiComponent) {
        this.parentGui = parentGuiComponent;
    }

    public EvilGuiComponent createStatGui(string sheetName, float px, float py) {
        // The random suffixes keep component names distinct when several panels exist at once,
        // though collisions are not ruled out.
        var sheetRoot = "StatGui_" + sheetName + "_" + UnityEngine.Random.Range(0, 1000);

        var statSheet = StatSheetManager.Self.getStatSheet(sheetName);
        // An unknown sheet name yields null and creates no GUI at all.
        if (statSheet == null) {
            return null;
        }

        EvilGuiImage sheetBg = EvilGuiImage.create(sheetRoot + ".StatSheet" + UnityEngine.Random.Range(0, 10000000), ResourceManager.loadTexture("GUI/inventoryBackground"), px, py, 300, 400, parentGui, this.verticalAlign, this.horizontalAlign);

        sheetBg.setCoordsType(this.coordsType);
        // The container is inset by the border on both sides and by the header and footer. With
        // the defaults of 16, 32 and 16, it sits at (16, 32) with size 268 x 352.
        EvilGuiContainer container = EvilGuiContainer.create(sheetRoot + ".cnt" + UnityEngine.Random.Range(0, 10000000), statHorizontalBorder, statHeader, 300 - statHorizontalBorder * 2, 400 - (statHeader + statFooter), sheetBg);

        // One counter runs across groups and rows, so every label and row container under this
        // sheet gets a different suffix.
        int counter = 0;
        foreach (KeyValuePair<string, StatSheetGroup> pair in statSheet.groups) {
            EvilGuiLabel grpLabel = EvilGuiLabel.create(sheetRoot + ".grpLabel_" + counter++, pair.Value.title, 0, 0, container);
            grpLabel.setFontScale(0.7f);
            grpLabel.setColor(UnityEngine.Color.blue);
            foreach (StatMapper mapper in pair.Value.mappers) {
                // Each row takes the full container width and a twentieth of its height in
                // relative coordinates.
                var grpContainer = EvilGuiContainer.create(sheetRoot + ".grpCnt_" + counter++, 0, 0, 1.0f, 0.05f, container);
                grpContainer.setCoordsType(EvilGuiComponent.CoordsType.Relative);


                string[] groupAndStat = mapper.ID.Split('.');
                string label = mapper.label;
                // The displayed value comes from the unit's indexer, while the bracketed base
                // value comes from rpgUnit.objectStats for the same group and stat.
                float val = myGameUnit[groupAndStat[0]][groupAndStat[1]].asFloat;
                float baseVal = myGameUnit.rpgUnit.objectStats[groupAndStat[0]][groupAndStat[1]].asFloat;
                string txt = val.ToString("0.0");
                string baseTxt = "(" + baseVal.ToString("0.0") + ")";

                EvilGuiLabel grpCounterLabel = EvilGuiLabel.create(sheetRoot + ".grpLabel_" + counter++, label, 0, 0, grpContainer);
                grpCounterLabel.setColor(UnityEngine.Color.black);
                grpCounterLabel.setFontScale(0.4f);

                EvilGuiLabel grpLabelValue = EvilGuiLabel.create(sheetRoot + ".grpLabel_" + counter++, txt, 60f, 0, grpContainer, EvilGuiComponent.Align.Top, EvilGuiComponent.Align.Right);
                grpLabelValue.setColor(UnityEngine.Color.black);
                grpLabelValue.setFontScale(0.4f);

                // Only the current-value label is tracked. The name and base-value labels are
                // never refreshed after creation.
                valuesLabel[mapper.ID] = grpLabelValue;

                EvilGuiLabel grpLabelBaseValue = EvilGuiLabel.create(sheetRoot + ".grpLabel_" + counter++, baseTxt, 0, 0, grpContainer, EvilGuiComponent.Align.Top, EvilGuiComponent.Align.Right);
                grpLabelBaseValue.setColor(UnityEngine.Color.black);
                grpLabelBaseValue.setFontScale(0.4f);

            }
        }


        // Clipping, scrolling and vertical stacking are applied after all children exist. Rows
        // stack from the top with 4 units of absolute spacing.
        container.setClipArea(0, 0, (int)container.w, (int)container.h);
        container.enableScrolling(true);
        container.setLayout(EvilGuiContainer.ContainerLayout.VerticalStacked, EvilGuiComponent.Align.Top);
        container.setSpacing(4f, EvilGuiContainer.SpacingType.Absolute);

        return sheetBg;
    }

    /// <summary>
    /// Clearing the map stops the recalculation handler from writing into labels that no longer
    /// exist.
    /// </summary>
    public void destroyInventoryGui(EvilGuiComponent inventoryGui) {
        EvilGui.Self.destroyGuiComponent(inventoryGui.guiID, inventoryGui.name);
        valuesLabel.Clear();
    }

}
