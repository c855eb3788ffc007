/*
 * Lays out a container's children by rewriting each child's axis offsets, never its own
 * coordinates. onUpdate takes each child's place without its current offset and works out where
 * the layout wants it. It stores the difference, minus the scroll position. setSliderPos clamps
 * the scroll to the content size that onUpdate last measured, and onDragMove feeds drag deltas
 * into it while scrolling is on.
 */
using UnityEngine;

/// <summary>
/// An invisible box that lays out its children: stacked one after the other (with a spacing) or
/// distributed evenly over its width. With scrolling on, dragging (or the wheel) slides the children
/// inside it; its clip area hides what slides out.
/// </summary>
public class EvilGuiContainer : EvilGuiComponent {

    public enum ContainerLayout {
        Free,
        VerticalStacked,
        HorizontalDistributed
    }

    public enum SpacingType {
        Absolute,
        Relative
    }

    public ContainerLayout layout = ContainerLayout.Free;
    public EvilGuiComponent.Align layoutAlign = EvilGuiComponent.Align.Top;
    public float spacing = 0;
    public SpacingType spacingType = SpacingType.Absolute;
    public bool scrolling = false;
    public float sliderPosX = 0;
    public float sliderPosY = 0;

    private float contentW, contentH;

    public static EvilGuiContainer create(string name, float x, float y, float w, float h) {
        return create(name, x, y, w, h, null, EvilGuiComponent.Align.Top, EvilGuiComponent.Align.Left);
    }

    public static EvilGuiContainer create(string name, float x, float y, float w, float h, EvilGuiComponent parentComponent) {
        return create(name, x, y, w, h, parentComponent, EvilGuiComponent.Align.Top, EvilGuiComponent.Align.Left);
    }

    public static EvilGuiContainer create(string name, float x, float y, float w, float h, EvilGuiComponent parentComponent, EvilGuiComponent.Align verticalAlign, EvilGuiComponent.Align horizontalAlign) {
        EvilGui gui = EvilGui.instance();
        GameObject go = new GameObject();
        EvilGuiContainer cmp = go.AddComponent<EvilGuiContainer>();
        cmp.setName(name);
        cmp.setSkin("Generic");
        cmp.InitGui(x, y, w, h, verticalAlign, horizontalAlign);
        cmp.evilgui = gui;
        cmp.attachTransform = cmp.transform;
        cmp.register(parentComponent);
        return cmp;
    }

    public EvilGuiContainer setLayout(ContainerLayout _layout, EvilGuiComponent.Align align) {
        this.layout = _layout;
        this.layoutAlign = align;
        this.refresh();
        return this;
    }

    public EvilGuiContainer setSpacing(float _spacing, SpacingType type) {
        this.spacing = _spacing;
        this.spacingType = type;
        this.refresh();
        return this;
    }

    public EvilGuiContainer enableScrolling(bool enable) {
        this.scrolling = enable;
        this.gatherMoves = enable;
        return this;
    }

    /// <summary>
    /// Slides the content, kept within what overflows the container.
    /// </summary>
    public EvilGuiContainer setSliderPos(float posX, float posY) {
        // The content can slide only as far as it overflows. Content 300 wide in a box 200 wide
        // allows 0 to 100; content smaller than the box allows only 0.
        this.sliderPosX = Mathf.Clamp(posX, 0, Mathf.Max(0, this.contentW - this.rw));
        this.sliderPosY = Mathf.Clamp(posY, 0, Mathf.Max(0, this.contentH - this.rh));
        this.refresh();
        return this;
    }

    public override void onDragMove(Vector3 coords, EvilGuiComponent cmp) {
        if (this.scrolling)
            this.setSliderPos(this.sliderPosX - coords.x, this.sliderPosY + coords.y);
        base.onDragMove(coords, cmp);
    }

    /// <summary>
    /// Moves every child to its place through its axis offsets, every frame, since the children size themselves.
    /// </summary>
    public override void onUpdate() {
        // Relative spacing is a fraction of the height for a vertical stack and of the width
        // otherwise. For example, 0.1 in a stack 200 high gives 20.
        float space = this.spacingType == SpacingType.Absolute ? this.spacing
            : this.spacing * (this.layout == ContainerLayout.VerticalStacked ? this.rh : this.rw);
        float pos = 0;
        int n = this.childs.Count;
        this.contentW = 0;
        this.contentH = 0;
        for (int i = 0; i < n; i++) {
            EvilGuiComponent c = this.childs[i];
            if (c == null)
                continue;
            // Removing the offset already applied gives where the child would sit on its own, so
            // frame after frame the offsets replace one another rather than add up.
            int naturalX = c.rx - c.axisOffsetX;
            int naturalY = c.ry - c.axisOffsetY;
            int targetX = naturalX, targetY = naturalY;
            if (this.layout == ContainerLayout.VerticalStacked) {
                if (this.layoutAlign == EvilGuiComponent.Align.Bottom)
                    targetY = Mathf.RoundToInt(this.ry + pos);
                else
                    targetY = Mathf.RoundToInt(this.ry + this.rh - pos - c.rh);
                pos += c.rh + space;
                this.contentW = Mathf.Max(this.contentW, c.rw);
                // The stack's height without the trailing gap: 3 × 20 + 2 × 5 = 70.
                this.contentH = pos - space;
            } else if (this.layout == ContainerLayout.HorizontalDistributed) {
                // The width is split into equal slots, one per entry. n counts null entries too,
                // so their slots stay empty.
                float slot = (float)this.rw / n;
                float slotLeft = this.rx + slot * i;
                if (this.layoutAlign == EvilGuiComponent.Align.Middle)
                    targetX = Mathf.RoundToInt(slotLeft + (slot - c.rw) / 2);
                else if (this.layoutAlign == EvilGuiComponent.Align.Right)
                    targetX = Mathf.RoundToInt(slotLeft + slot - c.rw);
                else
                    targetX = Mathf.RoundToInt(slotLeft);
                // Content never counts as wider than the box, so setSliderPos holds sliderPosX at
                // 0 in this layout.
                this.contentW = this.rw;
                this.contentH = Mathf.Max(this.contentH, c.rh);
            }
            // In Free layout the target equals the natural place, so the offset is the scroll
            // alone.
            int offsetX = targetX - naturalX - Mathf.RoundToInt(this.sliderPosX);
            int offsetY = targetY - naturalY + Mathf.RoundToInt(this.sliderPosY);
            // A child is refreshed only when its offsets change, so a layout that stands still
            // costs no refresh.
            if (offsetX != c.axisOffsetX || offsetY != c.axisOffsetY) {
                c.axisOffsetX = offsetX;
                c.axisOffsetY = offsetY;
                c.refresh();
            }
        }
    }
}
