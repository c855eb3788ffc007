/*
 * Shows a texture on a quad mesh of its own. setImage puts the texture and colour on the
 * renderer's material, first swapping in the skin state's image material when there is one.
 * beforePositioning fills a side given as negative from the other side through the texture's
 * proportions. onComponentChange rebuilds the mesh to the resolved size.
 */
using UnityEngine;

/// <summary>
/// A picture. A size of -1 (width or height) keeps the picture's proportions from the other side.
/// </summary>
public class EvilGuiImage : EvilGuiComponent {
    public Texture image;

    /// <summary>
    /// Kept apart from the material so setImage can put it back after a material swap. White leaves
    /// the texture's colours as they are.
    /// </summary>
    private Color imageColor = Color.white;

    public static EvilGuiImage create(string name, Texture image, float x, float y, float w, float h) {
        return create(name, image, x, y, w, h, null, EvilGuiComponent.Align.Top, EvilGuiComponent.Align.Left);
    }

    public static EvilGuiImage create(string name, Texture image, float x, float y, float w, float h, EvilGuiComponent parentComponent, EvilGuiComponent.Align verticalAlign, EvilGuiComponent.Align horizontalAlign) {
        EvilGui gui = EvilGui.instance();
        GameObject go = new GameObject();
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();

        EvilGuiImage cmp = go.AddComponent<EvilGuiImage>();
        cmp.setName(name);
        cmp.setSkin("Generic");
        cmp.setImage(image);
        cmp.InitGui(x, y, w, h, verticalAlign, horizontalAlign);
        cmp.evilgui = gui;
        cmp.attachTransform = cmp.transform;
        cmp.register(parentComponent);
        return cmp;
    }

    public void setImage(Texture _image) {
        this.image = _image;
        if (this.actualState != null && this.actualState.imageMaterial != null)
            this.GetComponent<Renderer>().material = this.actualState.imageMaterial;
        this.GetComponent<Renderer>().material.mainTexture = _image;
        this.GetComponent<Renderer>().material.color = this.imageColor;
        this.refresh();
    }

    public override void setColor(Color _color) {
        this.imageColor = _color;
        this.GetComponent<Renderer>().material.color = _color;
    }

    public override Color getColor() {
        return this.imageColor;
    }

    /// <summary>
    /// Running setImage again picks up the new skin's image material.
    /// </summary>
    public override void onSkinChange(string skinName) {
        if (this.image != null)
            this.setImage(this.image);
    }

    /// <summary>
    /// A side given as -1 follows the other one in the picture's proportions.
    /// </summary>
    public override void beforePositioning() {
        if (this.image == null || this.image.height == 0)
            return;
        // A 200×100 texture gives an aspect of 2. A width of -1 with rh 50 becomes rw 100; a
        // height of -1 with rw 50 becomes rh 25.
        float aspect = (float)this.image.width / this.image.height;
        if (this.w < 0)
            this.rw = Mathf.RoundToInt(this.rh * aspect);
        else if (this.h < 0)
            this.rh = Mathf.RoundToInt(this.rw / aspect);
    }

    public override void onComponentChange() {
        Mesh mesh = this.GetComponent<MeshFilter>().mesh;
        mesh.Clear();
        // The mesh is emptied first, so without a GUI camera the image shows nothing.
        if (this.guiCamera == null)
            return;
        // The difference of two mapped corners makes the quad span rw by rh in the camera's space,
        // starting at the object's origin, in the x-z plane.
        Vector3 size = this.Map2D(this.rw, this.rh) - this.Map2D(0, 0);
        mesh.vertices = new Vector3[] {
            new Vector3(0, 0, 0), new Vector3(size.x, 0, 0),
            new Vector3(0, 0, size.z), new Vector3(size.x, 0, size.z)
        };
        mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
        // Two triangles, 0-1-3 and 0-3-2, cover the quad. The UVs run from 0 to 1, so the whole
        // texture stretches over it.
        mesh.triangles = new int[] { 0, 1, 3, 0, 3, 2 };
    }
}
