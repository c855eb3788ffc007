/*
 * Shows text as a mesh of textured quads, one per character, drawn in the current skin's bitmap
 * font. create builds the object with its mesh components, gives it zero size and registers it
 * under a parent. beforePositioning measures the text in font units, scales it with pixelScale and
 * stores the result in rw and rh. onComponentChange then rebuilds the mesh, placing the first line
 * at the rh that beforePositioning stored. onSkinChange takes the new state's material, font
 * texture and colour, then refreshes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A line (or lines) of text in the skin's bitmap font. Its size comes from its text: the font size is
/// either relative to the parent's height (setFontSize) or the skin's size times a scale (setFontScale).
/// </summary>
public class EvilGuiLabel : EvilGuiComponent {
    public string text = string.Empty;
    /// <summary>
    /// A value of zero or less means no relative size is set, and pixelScale then uses the skin's
    /// size times fontScale.
    /// </summary>
    public float fontSize = -1;
    public float fontScale = 1;

    private Color textColor;
    private bool customColor = false;

    public static EvilGuiLabel create(string name, string text, float x, float y) {
        return create(name, text, x, y, null, EvilGuiComponent.Align.Top, EvilGuiComponent.Align.Left);
    }

    public static EvilGuiLabel create(string name, string text, float x, float y, EvilGuiComponent parentComponent) {
        return create(name, text, x, y, parentComponent, EvilGuiComponent.Align.Top, EvilGuiComponent.Align.Left);
    }

    public static EvilGuiLabel create(string name, string text, float x, float y, EvilGuiComponent parentComponent, EvilGuiComponent.Align verticalAlign, EvilGuiComponent.Align horizontalAlign) {
        EvilGui gui = EvilGui.instance();
        GameObject go = new GameObject();
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();

        EvilGuiLabel cmp = go.AddComponent<EvilGuiLabel>();
        cmp.setName(name);
        cmp.text = text;
        cmp.setSkin("Generic");
        // Width and height start at zero because beforePositioning replaces them with the size of
        // the text.
        cmp.InitGui(x, y, 0, 0, verticalAlign, horizontalAlign);
        cmp.evilgui = gui;
        cmp.attachTransform = cmp.transform;
        cmp.register(parentComponent);
        return cmp;
    }

    public void setText(string _text) {
        this.text = _text;
        this.refresh();
    }

    public EvilGuiLabel setAlignment(EvilGuiComponent.Align vAlign, EvilGuiComponent.Align hAlign) {
        this.verticalAlign = vAlign;
        this.horizontalAlign = hAlign;
        return this;
    }

    /// <summary>
    /// Font size as a fraction of the parent's height (of the screen without a parent).
    /// </summary>
    public EvilGuiLabel setFontSize(float size) {
        this.fontSize = size;
        this.refresh();
        return this;
    }

    /// <summary>
    /// Font size as a multiple of the skin's font size.
    /// </summary>
    public EvilGuiLabel setFontScale(float scale) {
        // fontSize is reset so that pixelScale takes the scale path; without this, an earlier
        // setFontSize would still win.
        this.fontSize = -1;
        this.fontScale = scale;
        this.refresh();
        return this;
    }

    public override void setColor(Color _color) {
        this.textColor = _color;
        // Once set, this colour overrides the skin state's colour in getColor, and onSkinChange
        // keeps it across skin changes.
        this.customColor = true;
        if (this.GetComponent<Renderer>() != null)
            this.GetComponent<Renderer>().material.color = _color;
    }

    public override Color getColor() {
        if (this.customColor)
            return this.textColor;
        // The skin state's text colour is used when no colour was set, and white when there is no
        // state.
        return this.actualState != null ? this.actualState.textColor : Color.white;
    }

    public override void onSkinChange(string skinName) {
        if (this.actualState.textMaterial != null)
            this.GetComponent<Renderer>().material = this.actualState.textMaterial;
        EvilGuiFont font = this.getFont();
        if (font != null && font.fontTexture != null)
            this.GetComponent<Renderer>().material.mainTexture = font.fontTexture;
        this.GetComponent<Renderer>().material.color = this.getColor();
        this.refresh();
    }

    private EvilGuiFont getFont() {
        if (this.actualState == null || this.evilgui == null || this.evilgui.fonts == null)
            return null;
        return this.evilgui.getFont(this.actualState.textFont);
    }

    /// <summary>
    /// Converts font units to pixels. For example, fontSize 0.05 with a parent rh of 400 gives a
    /// size of 20, and a base size of 32 gives a scale of 0.625. The Max with 1 keeps a base size
    /// under 1 from causing a division by zero.
    /// </summary>
    private float pixelScale(EvilGuiFont font) {
        float size;
        if (this.fontSize > 0)
            size = (this.parentComponent != null ? this.parentComponent.rh : Screen.height) * this.fontSize;
        else
            size = this.actualState.textFontSize * this.fontScale;
        return size / Mathf.Max(1f, font.getBaseSize());
    }

    /// <summary>
    /// The label is as large as its text.
    /// </summary>
    public override void beforePositioning() {
        EvilGuiFont font = this.getFont();
        // A missing font or empty text collapses the label to zero size.
        if (font == null || this.text == string.Empty) {
            this.rw = 0;
            this.rh = 0;
            return;
        }
        float scale = this.pixelScale(font);
        string[] lines = this.text.Split('\n');
        float width = 0;
        // Each character adds its advance plus the state's kerning, and the widest line sets the
        // width. For example, "ab" with advances 10 and 12 and kerning 1 gives 24, which at scale
        // 0.5 becomes rw 12.
        foreach (string line in lines) {
            float lineWidth = 0;
            foreach (char c in line)
                lineWidth += font.getChar(c.ToString()).xadvance + this.actualState.textKerning;
            width = Mathf.Max(width, lineWidth);
        }
        this.rw = Mathf.CeilToInt(width * scale);
        // Every line takes the base size plus line spacing. Two lines with base 32 and spacing 4
        // at scale 0.5 give 2 × 36 × 0.5 = 36.
        this.rh = Mathf.CeilToInt(lines.Length * (font.getBaseSize() + this.actualState.textLineSpacing) * scale);
    }

    /// <summary>
    /// Builds one textured quad per character, lines from the top down.
    /// </summary>
    public override void onComponentChange() {
        EvilGuiFont font = this.getFont();
        Mesh mesh = this.GetComponent<MeshFilter>().mesh;
        // Clearing first means that when there is no font or camera, the label shows nothing.
        mesh.Clear();
        if (font == null || this.guiCamera == null)
            return;

        float scale = this.pixelScale(font);
        // Gives the size of one pixel in the mesh's local space. Positions below are computed in
        // pixels and multiplied by it, and the quads lie flat in x and z.
        Vector3 unit = this.Map2D(1, 1) - this.Map2D(0, 0);
        float lineHeight = (font.getBaseSize() + this.actualState.textLineSpacing) * scale;
        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>();
        List<int> triangles = new List<int>();

        string[] lines = this.text.Split('\n');
        for (int l = 0; l < lines.Length; l++) {
            float penX = 0;
            // Lines go down from rh, and yoffset moves each glyph down from its line's top.
            float top = this.rh - l * lineHeight;
            foreach (char c in lines[l]) {
                EvilGuiChar chr = font.getChar(c.ToString());
                float x0 = penX + chr.xoffset * scale;
                float y1 = top - chr.yoffset * scale;
                float x1 = x0 + chr.width * scale;
                float y0 = y1 - chr.height * scale;
                int b = vertices.Count;
                vertices.Add(new Vector3(x0 * unit.x, 0, y0 * unit.z));
                vertices.Add(new Vector3(x1 * unit.x, 0, y0 * unit.z));
                vertices.Add(new Vector3(x0 * unit.x, 0, y1 * unit.z));
                vertices.Add(new Vector3(x1 * unit.x, 0, y1 * unit.z));
                // The uvs go in the order of the four corners just added: bottom-left,
                // bottom-right, top-left, top-right.
                uv.Add(chr.uv3);
                uv.Add(chr.uv4);
                uv.Add(chr.uv1);
                uv.Add(chr.uv2);
                // Two triangles that share the b to b+3 diagonal cover the quad.
                triangles.AddRange(new int[] { b, b + 1, b + 3, b, b + 3, b + 2 });
                penX += (chr.xadvance + this.actualState.textKerning) * scale;
            }
        }
        // Vertices are assigned before triangles so that the indices refer to vertices the mesh
        // already has.
        mesh.vertices = vertices.ToArray();
        mesh.uv = uv.ToArray();
        mesh.triangles = triangles.ToArray();
    }
}
