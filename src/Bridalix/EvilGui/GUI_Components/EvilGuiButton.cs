/*
 * Builds a button from two children: a frame panel that fills the button and a label placed inside
 * the panel at the skin's text padding. Clicks are hit-tested against the panel's rect, and skin
 * and layout changes are forwarded to both parts.
 */
using UnityEngine;

public class EvilGuiButton : EvilGuiComponent {
    public EvilGuiPanel panelScript;
    public EvilGuiLabel labelScript;

    public EvilGuiButton() {}

    public static EvilGuiButton create(string name, string btntext, float x, float y, float w, float h) {
        return EvilGuiButton.create(name, btntext, x, y, w, h, null, EvilGuiComponent.Align.Top, EvilGuiComponent.Align.Left);
    }

    public static EvilGuiButton create(string name, string btntext, float x, float y, float w, float h, EvilGuiComponent parentComponent) {
        return EvilGuiButton.create(name, btntext, x, y, w, h, parentComponent, EvilGuiComponent.Align.Top, EvilGuiComponent.Align.Left);
    }

    /// <summary>
    /// register runs first so the panel can parent under the button's attachTransform. The
    /// RelativeSize panel with w and h of 1 fills the button. setSkin comes only after both
    /// children exist, because onSkinChange uses them.
    /// </summary>
    public static EvilGuiButton create(string name, string btntext, float x, float y, float w, float h, EvilGuiComponent parentComponent, EvilGuiComponent.Align verticalAlign, EvilGuiComponent.Align horizontalAlign) {
        GameObject newcmp = new GameObject();
        EvilGui gui = EvilGui.instance();
        EvilGuiButton cmp = newcmp.AddComponent<EvilGuiButton>();
        cmp.setName(name);
        cmp.attachTransform = cmp.transform;

        cmp.register(parentComponent);
        EvilGuiSkin skin = gui.getSkin("EvilGuiButton");
        cmp.panelScript = EvilGuiPanel.create(name+"_frame", 0, 0, 1, 1, cmp, EvilGuiComponent.Align.Top, EvilGuiComponent.Align.Left);
        cmp.panelScript.setCoordsType(EvilGuiComponent.CoordsType.RelativeSize);

        cmp.labelScript = EvilGuiLabel.create(name+"_label", btntext, skin.normal.textHorizontalPadding, skin.normal.textVerticalPadding, cmp.panelScript, skin.normal.textVerticalAlign, skin.normal.textHorizontalAlign);
        cmp.w = w;
        cmp.h = h;
        cmp.x = x;
        cmp.y = y;
        cmp.verticalAlign = verticalAlign;
        cmp.horizontalAlign = horizontalAlign;

        cmp.setSkin("EvilGuiButton");
        cmp.Update();
        cmp.labelScript.Update();
        cmp.panelScript.gatherClicks = false;

        cmp.masterComponent = cmp.panelScript;
        cmp.evilgui = gui;

        return cmp;
    }

    /// <summary>
    /// Moves the label to the new state's padding before reskinning both children, so the label's
    /// next layout uses it.
    /// </summary>
    public override void onSkinChange(string skinName) {
        labelScript.x = this.actualState.textHorizontalPadding;
        labelScript.y = this.actualState.textVerticalPadding;
        labelScript.setSkin(skinName);
        panelScript.setSkin(skinName);
    }

    /// <summary>
    /// Marks both parts changed so they lay out against the button's new rect; nothing is done
    /// before create has assigned the panel.
    /// </summary>
    public override void onComponentChange() {
        if (this.panelScript)
        {
            panelScript.refresh();
            labelScript.refresh();
        }
    }
}
