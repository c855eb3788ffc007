/*
 * Base Unity component for a screen-space GUI element. It keeps its layout as floats and resolves
 * it into an integer pixel rectangle against its parent or the screen. It then moves its
 * GameObject to the matching world point in front of a GUI camera. Setters only mark the component
 * changed; each Update calls drawComponent, which redoes layout, the transform, the render queue
 * and the clip shader values only when something changed, then clears the flag. Components form a
 * tree through parentComponent and childs, and register must run before anything is drawn. Input
 * reaches the virtual on* handlers, which swap skin states, play skin sounds and call named
 * delegates, while Easing callbacks drive fades and slides by writing the same properties.
 */
using UnityEngine;
using System.Collections.Generic;

public class EvilGuiComponent : MonoBehaviour {

    /// <summary>
    /// recalcSizeAndPos only tests each axis for Relative, so any other value on a single axis
    /// means absolute pixels; RelativePosition and RelativeSize act as presets that setCoordsType
    /// expands into per-axis values.
    /// </summary>
    public enum CoordsType {
        Absolute,
        Relative,
        RelativePosition,
        RelativeSize
    }

    /// <summary>
    /// setState maps Normal, Hover and Clicked to skin states; Selected has no case there, so it
    /// keeps the current skin state but still reaches children and refresh.
    /// </summary>
    public enum GuiState
    {
        Normal,
        Hover,
        Clicked,
        Selected
    }

    /// <summary>
    /// verticalAlign reads Top, Bottom and Middle and horizontalAlign reads Left, Right and Middle;
    /// any other value leaves that axis's coordinate as it was.
    /// </summary>
    public enum Align
    {
        Top,
        Bottom,
        Left,
        Right,
        Middle
    }

    [SerializeField]
    protected CoordsType _coordsType_X, _coordsType_Y, _coordsType_W, _coordsType_H;

    /// <summary>
    /// Each setter here and below flags changed so the next drawComponent recomputes layout;
    /// writing the protected fields directly skips that.
    /// </summary>
    public CoordsType coordsType_X
    {
        get
        {
            return this._coordsType_X;
        }
        set
        {
            this._coordsType_X = value;
            this.changed = true;
        }
    }

    public CoordsType coordsType_Y
    {
        get
        {
            return this._coordsType_Y;
        }
        set
        {
            this._coordsType_Y = value;
            this.changed = true;
        }
    }

    public CoordsType coordsType_W
    {
        get
        {
            return this._coordsType_W;
        }
        set
        {
            this._coordsType_W = value;
            this.changed = true;
        }
    }

    public CoordsType coordsType_H
    {
        get
        {
            return this._coordsType_H;
        }
        set
        {
            this._coordsType_H = value;
            this.changed = true;
        }
    }

    /// <summary>
    /// Pixels when the axis is Absolute, fractions of the parent size when Relative, so w = 0.5
    /// means half the parent width.
    /// </summary>
    [SerializeField]
    protected float _x = 0, _y = 0, _w = 100, _h = 100;
    [SerializeField]
    protected int _zorder = 1;

    public float x
    {
        get
        {
            return this._x;
        }
        set
        {
            this._x = value;
            this.changed = true;
        }
    }

    public float y
    {
        get
        {
            return this._y;
        }
        set
        {
            this._y = value;
            this.changed = true;
        }
    }

    public float w
    {
        get
        {
            return this._w;
        }
        set
        {
            this._w = value;
            this.changed = true;
        }
    }

    public float h
    {
        get
        {
            return this._h;
        }
        set
        {
            this._h = value;
            this.changed = true;
        }
    }

    public int zorder
    {
        get
        {
            return this._zorder;
        }
        set
        {
            this._zorder = value;
            this.changed = true;
        }
    }

    /// <summary>
    /// This public field can be assigned directly, but that does not set changed the way the
    /// property does.
    /// </summary>
    public Align _verticalAlign = Align.Top;
    public Align verticalAlign
    {
        get
        {
            return this._verticalAlign;
        }
        set
        {
            this._verticalAlign = value;
            this.changed = true;
        }
    }

    public Align _horizontalAlign = Align.Left;
    public Align horizontalAlign
    {
        get
        {
            return this._horizontalAlign;
        }
        set
        {
            this._horizontalAlign = value;
            this.changed = true;
        }
    }

    /// <summary>
    /// -1 means no cap; otherwise recalcSizeAndPos clamps rw and rh to these. These fields are not
    /// marked changed when set.
    /// </summary>
    public int maxw = -1;
    public int maxh = -1;
    public bool alwaysRefresh = false;
    public bool _gatherClicks = true;
    /// <summary>
    /// Enabling adds the component to EvilGui's scannable list; disabling removes it only when
    /// moves are not gathered either, so it stays scanned while either kind of input is wanted.
    /// </summary>
    public bool gatherClicks {
        get
        {
            return _gatherClicks;
        }
        set {
            this._gatherClicks = value;
            if (value)
                EvilGui.instance().addScannable(this);
            else if (!this._gatherMoves)
                EvilGui.instance().removeScannable(this);
        }
    }
    public bool _gatherMoves = false;
    public bool gatherMoves {
        get
        {
            return _gatherMoves;
        }
        set
        {
            this._gatherMoves = value;
            if (value)
                EvilGui.instance().addScannable(this);
            else if (!this._gatherClicks)
                EvilGui.instance().removeScannable(this);
        }
    }


    /// <summary>
    /// Resolved pixel rectangle in screen space with y counted from the bottom edge; children read
    /// their parent's values, so a stale parent rect gives stale child positions.
    /// </summary>
    public int rx, ry, rw, rh;
    [SerializeField]
    protected bool changed;

    /// <summary>
    /// When set, register parents child components under this transform instead of the component's
    /// own transform.
    /// </summary>
    protected Transform attachTransform;

    protected EvilGuiSkinState actualState;
    public EvilGuiComponent parentComponent;
    /// <summary>
    /// Filled by addChild from setParent; refresh, onStateChange, setAlpha,
    /// setMaterialPropertyFloat and disappear all recurse through it.
    /// </summary>
    public List<EvilGuiComponent> childs;

    public EvilGui evilgui;

    public EvilGuiSkin skin;
    public string guiID;
    public bool hasfocus;

    public delegate void EvilGuiEvent(Vector3 coords, EvilGuiComponent cmp);
    /// <summary>
    /// One handler per event name: registering again replaces it, and removal stores null instead
    /// of deleting the key, which hasDelegate treats as absent.
    /// </summary>
    protected Dictionary<string, EvilGuiEvent> delegates;

    /// <summary>
    /// When set, inside defers hit testing entirely to this component.
    /// </summary>
    protected EvilGuiComponent masterComponent;

    public Camera guiCamera;
    /// <summary>
    /// Pixel offsets added after alignment.
    /// </summary>
    public int axisOffsetX = 0;
    public int axisOffsetY = 0;

    /// <summary>
    /// Starting value for appear and disappear fades.
    /// </summary>
    protected float alphaValue = 1;

    /// <summary>
    /// Set by register; until then drawComponent runs only the input and beforeUpdate hooks.
    /// </summary>
    public bool ready = false;

    // some user defined tags
    public string tagString;
    public int tagInt;
    public float tagFloat;
    public object tagObject;

    // clipping members
    public int xclip = -1;
    public int yclip = -1;
    public int wclip = -1;
    public int hclip = -1;
    /// <summary>
    /// Normalized screen rectangle (x1, y1, x2, y2) that clipComponent passes to the material.
    /// </summary>
    public Vector4 componentClipArea;
    public bool clip;
    public bool clippedOut;

    /// <summary>
    /// The collections are created here so that delegates and children can be added right after the
    /// component is added.
    /// </summary>
    void Awake()
    {
        this.delegates = new Dictionary<string, EvilGuiEvent>();
        this.childs = new List<EvilGuiComponent>();
        if (!evilgui)
            evilgui = EvilGui.instance();
    }

    /// <summary>
    /// The property setters flag changed, and the layout is then computed at once so rx to rh are
    /// current. RelativePosition, for example, makes x and y fractions and w and h pixels.
    /// </summary>
    public EvilGuiComponent setCoordsType(CoordsType type)
    {
        switch (type)
        {
            case CoordsType.Absolute:
            case CoordsType.Relative:
                this.coordsType_H = type;
                this.coordsType_W = type;
                this.coordsType_Y = type;
                this.coordsType_X = type;
                break;
            case CoordsType.RelativePosition:
                this.coordsType_Y = CoordsType.Relative;
                this.coordsType_X = CoordsType.Relative;
                this.coordsType_H = CoordsType.Absolute;
                this.coordsType_W = CoordsType.Absolute;
                break;
            case CoordsType.RelativeSize:
                this.coordsType_Y = CoordsType.Absolute;
                this.coordsType_X = CoordsType.Absolute;
                this.coordsType_H = CoordsType.Relative;
                this.coordsType_W = CoordsType.Relative;
                break;
        }

        this.recalcSizeAndPos();
        return this;
    }

    public EvilGuiComponent setMaxWidth(int _max)
    {
        this.maxw = _max;
        return this;
    }

    public EvilGuiComponent setMaxHeight(int _max)
    {
        this.maxh = _max;
        return this;
    }

    public EvilGuiComponent setMaxSize(int _maxw, int _maxh)
    {
        this.maxw = _maxw;
        this.maxh = _maxh;
        return this;
    }

    /// <summary>
    /// Uses the whole screen as the parent rectangle when there is no parentComponent.
    /// </summary>
    public void recalcSizeAndPos()
    {
        int parentX = 0;
        int parentY = 0;
        int parentW = Screen.width;
        int parentH = Screen.height;

        int relativeX = 0;
        int relativeY = 0;
        int relativeW = 0;
        int relativeH = 0;

        if (this.parentComponent != null)
        {
            parentX = this.parentComponent.rx;
            parentY = this.parentComponent.ry;
            parentW = this.parentComponent.rw;
            parentH = this.parentComponent.rh;
        }

        // Relative values round to the nearest pixel, while absolute ones round up, so x = 10.2
        // gives 11.
        if (this.coordsType_X == CoordsType.Relative)
            relativeX = Mathf.RoundToInt(parentW * this.x);
        else
            relativeX = Mathf.CeilToInt(this.x);

        if (this.coordsType_Y == CoordsType.Relative)
            relativeY = Mathf.RoundToInt(parentH * this.y);
        else
            relativeY = Mathf.CeilToInt(this.y);

        if (this.coordsType_W == CoordsType.Relative)
            relativeW = Mathf.RoundToInt(parentW * this.w);
        else
            relativeW = Mathf.CeilToInt(this.w);

        if (this.coordsType_H == CoordsType.Relative)
            relativeH = Mathf.RoundToInt(parentH * this.h);
        else
            relativeH = Mathf.CeilToInt(this.h);

        this.rw = relativeW;
        this.rh = relativeH;

        // The size is clamped before alignment, so positions are based on the capped size.
        if (this.maxw != -1)
            this.rw = Mathf.Min(this.rw, this.maxw);
        if (this.maxh != -1)
            this.rh = Mathf.Min(this.rh, this.maxh);

        // This hook sees the final rw and rh and can change them before they feed the alignment
        // below.
        this.beforePositioning();

        // With Top, y counts down from the parent's top edge: parentH 600, rh 100, relativeY 20
        // gives ry 480 plus parentY. Middle uses integer halves, so 600/2 - 101/2 = 250 before
        // subtracting relativeY.
        if (this.verticalAlign == Align.Top)
            this.ry = parentH - this.rh - relativeY + parentY;
        if (verticalAlign == Align.Bottom)
            this.ry = relativeY + parentY;
        if (verticalAlign == Align.Middle)
            this.ry = parentH / 2 - this.rh / 2 - relativeY + parentY;

        // With Right, x counts in from the parent's right edge: parentW 800, rw 200, relativeX 10
        // gives rx 590 plus parentX.
        if (horizontalAlign == Align.Right)
            this.rx = parentW - this.rw - relativeX + parentX;
        if (horizontalAlign == Align.Left)
            this.rx = relativeX + parentX;
        if (horizontalAlign == Align.Middle)
            this.rx = parentW / 2 - this.rw / 2 - relativeX + parentX;

        this.rx += this.axisOffsetX;
        this.ry += this.axisOffsetY;

        // When drawComponent calls this, the flag is cleared again at the end of that call; any
        // other caller schedules a redraw.
        this.changed = true;
    }

    /// <summary>
    /// Mouse button events turn on gatherClicks and drag events turn on gatherMoves; the component
    /// is added to the scannable list for every event name, including enter, exit and focus names.
    /// </summary>
    public void registerDelegate(string eventName, EvilGuiEvent handler)
    {
        this.delegates[eventName] = handler;
        if (eventName == "onMouseUp" || eventName == "onMouseDown")
        {
            this.gatherClicks = true;
        }

        if (eventName == "onDragMove" || eventName == "onDragStart" || eventName == "onDragEnd")
        {
            this.gatherMoves = true;
        }
        this.evilgui.addScannable(this);
    }

    /// <summary>
    /// The gather flag is recomputed from whichever handlers of that group remain, and the
    /// component leaves the scannable list only when neither group is wanted.
    /// </summary>
    public void removeDelegate(string eventName)
    {
        this.delegates[eventName] = null;
        if (eventName == "onMouseUp" || eventName == "onMouseDown")
        {
            this.gatherClicks = this.hasDelegate("onMouseUp") || this.hasDelegate("onMouseDown");
        }

        if (eventName == "onDragMove" || eventName == "onDragStart" || eventName == "onDragEnd")
        {
            this.gatherMoves = this.hasDelegate("onDragMove") || this.hasDelegate("onDragStart") || this.hasDelegate("onDragEnd");
        }
        if (!this.gatherClicks && !this.gatherMoves)
            this.evilgui.removeScannable(this);
    }

    private bool hasDelegate(string eventName)
    {
        return this.delegates.ContainsKey(eventName) && this.delegates[eventName] != null;
    }

    /// <summary>
    /// A missing or removed handler is skipped without error.
    /// </summary>
    public void dispatchEvent(string eventName, Vector3 coords, EvilGuiComponent cmp)
    {
        if (this.hasDelegate(eventName))
        {
            EvilGuiEvent cb = this.delegates[eventName];
            cb(coords, cmp);
        }
    }

    /// <summary>
    /// Resetting to Normal makes actualState point into the new skin before the subclass hook runs.
    /// </summary>
    public EvilGuiComponent setSkin(string skinName)
    {
        this.skin = EvilGui.instance().getSkin(skinName);
        this.setState(GuiState.Normal);
        this.onSkinChange(skinName);
        return this;
    }

    /// <summary>
    /// skin must be set for the three mapped states. The base onStateChange pushes the same state
    /// to every child, and refresh then marks the whole subtree changed.
    /// </summary>
    public void setState(GuiState state)
    {
        switch (state)
        {
            case GuiState.Normal:
                this.actualState = skin.normal;
                break;
            case GuiState.Hover:
                this.actualState = skin.hover;
                break;
            case GuiState.Clicked:
                this.actualState = skin.clicked;
                break;
        }
        this.onStateChange(state);
        this.refresh();
    }

    public virtual void onSkinChange(string skinName) {}
    public virtual void onStateChange(GuiState state)
    {
        foreach (EvilGuiComponent cmp in this.childs)
        {
            cmp.setState(state);
        }
    }

    /// <summary>
    /// Turns a pixel point into the world point guiPlaneDistance in front of guiCamera, so
    /// guiCamera must be assigned before the first draw.
    /// </summary>
    public Vector3 Map2D(int x, int y)
    {
        return this.guiCamera.ScreenToWorldPoint(new Vector3(x, y, this.evilgui.guiPlaneDistance));
    }

    /// <summary>
    /// Reverse direction: world position to screen pixels, with z holding the depth from the
    /// camera.
    /// </summary>
    public Vector3 Map3D(Vector3 pos)
    {
        return this.guiCamera.WorldToScreenPoint(pos);
    }

    /// <summary>
    /// "Menu.Play" gives guiID "Menu" and name "Play", and a name with no dot gets guiID "Default".
    /// With more dots, everything after the second part is dropped.
    /// </summary>
    public EvilGuiComponent setName(string _name)
    {
        string[] arr = _name.Split('.');
        if (arr.Length == 1)
        {
            this.name = arr[0];
            this.guiID = "Default";
        }
        else
        {
            this.name = arr[1];
            this.guiID = arr[0];
        }
        this.gameObject.name = this.name;
        return this;
    }

    /// <summary>
    /// Only the setters run here, which flag changed; the layout itself waits for register or the
    /// next draw.
    /// </summary>
    public EvilGuiComponent InitGui(float _x, float _y, float _w, float _h, Align _vAlign, Align _hAlign)
    {
        this.x = _x;
        this.y = _y;
        this.w = _w;
        this.h = _h;
        this.verticalAlign = _vAlign;
        this.horizontalAlign = _hAlign;
        return this;
    }

    public EvilGuiComponent addChild(EvilGuiComponent cmp)
    {
        this.childs.Add(cmp);
        return this;
    }

    /// <summary>
    /// Attaches under the parent's attachTransform when it has one; with no parent, the component
    /// goes under the EvilGui object and lays out against the screen. Only after that is it marked
    /// ready and refreshed, so the first draw has a parent rectangle to use.
    /// </summary>
    public EvilGuiComponent register(EvilGuiComponent _parentComponent)
    {
        if (_parentComponent)
        {
            if (_parentComponent.attachTransform != null)
                this.setParent(_parentComponent.attachTransform);
            else
                this.setParent(_parentComponent.transform);
        }
        else
        {
            this.attachToGui();
        }

        EvilGui gui = EvilGui.instance();
        gui.addComponent(this.gameObject.GetComponent<EvilGuiComponent>());
        this.ready = true;
        this.refresh();
        return this;
    }

    public EvilGuiComponent attachToGui()
    {
        EvilGui gui = EvilGui.instance();
        this.transform.parent = gui.gameObject.transform;

        return this;
    }

    /// <summary>
    /// _parent must carry an EvilGuiComponent. The child's zorder is set one above the parent's so
    /// its render queue sorts after it.
    /// </summary>
    public EvilGuiComponent setParent(Transform _parent)
    {
        this.transform.parent = _parent;
        this.parentComponent = _parent.gameObject.GetComponent<EvilGuiComponent>();
        this.parentComponent.addChild(this.gameObject.GetComponent<EvilGuiComponent>());
        this.zorder = this.parentComponent.zorder + 1;
        this.recalcSizeAndPos();
        return this;
    }

    public void Update()
    {
        this.drawComponent(false);
    }

    /// <summary>
    /// The input and beforeUpdate hooks run every frame, even before ready. On a change, the order
    /// is hook, layout, move, hook, then render queue and clipping, but the last two only with a
    /// Renderer. refresh marks the children changed so they also recompute.
    /// </summary>
    public void drawComponent(bool forceRedraw)
    {
        this.onInputUpdate();
        this.beforeUpdate();

        if (!this.ready)
            return;

        if (this.changed || forceRedraw || this.alwaysRefresh)
        {
            this.beforeComponentChange();
            this.recalcSizeAndPos();

            Vector3 res = this.Map2D(rx, ry);
            this.transform.position = res;

            this.onComponentChange();

            if (this.GetComponent<Renderer>() != null)
            {
                // zorder 3, for example, gives queue 4003, drawn after lower queues.
                this.GetComponent<Renderer>().material.renderQueue = 4000 + this.zorder;
                this.updateClipArea();
                this.clipComponent();
            }
            this.refresh();
        }
        this.changed = false;
        this.onUpdate();
    }

    /// <summary>
    /// The projected screen point is floored into x and y. It lands on rx and ry as given only with
    /// Absolute axes, Left and Bottom alignment, no parent and no axis offsets.
    /// </summary>
    public EvilGuiComponent set3DPosition(Vector3 _pos)
    {
        Vector3 gpos = this.Map3D(_pos);
        this.x = Mathf.FloorToInt(gpos.x);
        this.y = Mathf.FloorToInt(gpos.y);
        this.refresh();
        return this;
    }

    public EvilGuiComponent setClipArea(int _xclip, int _yclip, int _wclip, int _hclip)
    {
        this.xclip = _xclip;
        this.yclip = _yclip;
        this.wclip = _wclip;
        this.hclip = _hclip;
        this.refresh();
        return this;
    }

    /// <summary>
    /// Normalizes this component's clip rectangle to screen fractions; -1 gives the whole screen.
    /// On 800×600 with rx 100, ry 60 and clip (0, 0, 400, 300), the result is (0.125, 0.1, 0.625,
    /// 0.6).
    /// </summary>
    public Vector4 getClipAreaScreenSpace()
    {
        if (this.xclip == -1)
            return new Vector4(0, 0, 1, 1);
        float x1 = (float)(this.xclip + this.rx) / (float)Screen.width;
        float y1 = (float)(this.yclip + this.ry) / (float)Screen.height;
        float w = (float)this.wclip / (float)Screen.width;
        float h = (float)this.hclip / (float)Screen.height;
        return new Vector4(x1, y1, x1 + w, y1 + h);
    }

    /// <summary>
    /// Intersects the clip rectangles of every ancestor, but not this component's own, by taking
    /// the largest minimum and the smallest maximum on each side.
    /// </summary>
    public EvilGuiComponent updateClipArea()
    {
        Vector4 area = new Vector4(0, 0, 1, 1.01f);
        for (EvilGuiComponent cmp = this.parentComponent; cmp != null; cmp = cmp.parentComponent)
        {
            Vector4 parentArea = cmp.getClipAreaScreenSpace();
            area = new Vector4(
                Mathf.Max(area.x, parentArea.x),
                Mathf.Max(area.y, parentArea.y),
                Mathf.Min(area.z, parentArea.z),
                Mathf.Min(area.w, parentArea.w)
            );
        }
        this.componentClipArea = area;
        return this;
    }

    /// <summary>
    /// Writes the clip rectangle into the _x1, _y1, _x2 and _y2 material properties for the shader.
    /// </summary>
    protected void clipComponent()
    {
        if (this.GetComponent<Renderer>() == null)
            return;
        if (this.GetComponent<Renderer>().material == null)
            return;

        this.GetComponent<Renderer>().material.SetFloat("_x1", this.componentClipArea.x);
        this.GetComponent<Renderer>().material.SetFloat("_y1", this.componentClipArea.y);
        this.GetComponent<Renderer>().material.SetFloat("_x2", this.componentClipArea.z);
        this.GetComponent<Renderer>().material.SetFloat("_y2", this.componentClipArea.w);
    }

    public virtual void onInputUpdate() {}
    public virtual void beforeUpdate () {}

    /// <summary>
    /// Marks this component and its whole subtree changed.
    /// </summary>
    public void refresh()
    {
        this.changed = true;
        foreach (EvilGuiComponent cmp in this.childs)
        {
            cmp.refresh();
        }
    }

    public virtual void onDragStart(Vector3 coords, EvilGuiComponent cmp)
    {
        this.dispatchEvent("onDragStart", coords, cmp);
    }

    public virtual void onDragEnd(Vector3 coords, EvilGuiComponent cmp)
    {
        this.dispatchEvent("onDragEnd", coords, cmp);
    }

    public virtual void onDragMove(Vector3 coords, EvilGuiComponent cmp)
    {
        this.dispatchEvent("onDragMove", coords, cmp);
    }

    /// <summary>
    /// The hook and the delegate run before hasfocus is cleared, so handlers still see the
    /// component as focused.
    /// </summary>
    public virtual void unfocus(EvilGuiComponent cmp)
    {
        this._onLostFocus();
        this.dispatchEvent("onLostFocus", Vector3.zero, cmp);
        this.hasfocus = false;
    }

    /// <summary>
    /// The hook and the delegate run before hasfocus is set, so handlers still see the component as
    /// unfocused.
    /// </summary>
    public virtual void focus(EvilGuiComponent cmp)
    {
        this._onFocus();
        this.dispatchEvent("onFocus", Vector3.zero, cmp);
        this.hasfocus = true;
    }

    public bool focused()
    {
        return this.hasfocus;
    }

    /// <summary>
    /// The Clicked state is set before the sound and the delegate. onMouseUp does not change state,
    /// so Clicked stays until enter or exit sets a new one.
    /// </summary>
    public virtual void onMouseDown(Vector3 coords, EvilGuiComponent cmp)
    {
        this.setState(GuiState.Clicked);
        if (this.skin.clickedDownSound)
        {
            this.skin.clickedDownSound.GetComponent<AudioSource>().Play();
        }
        this.dispatchEvent("onMouseDown", coords, cmp);
    }

    public virtual void onMouseUp(Vector3 coords, EvilGuiComponent cmp)
    {
        if (this.skin.clickedUpSound) {
            this.skin.clickedUpSound.GetComponent<AudioSource>().Play();
        }
        this.dispatchEvent("onMouseUp", coords, cmp);
    }

    public virtual void onMouseEnter(Vector3 coords, EvilGuiComponent cmp)
    {
        this.setState(GuiState.Hover);
        if (this.skin.hoverSound)
        {
            this.skin.hoverSound.GetComponent<AudioSource>().Play();
        }
        this.dispatchEvent("onMouseEnter", coords, cmp);
    }

    public virtual void onMouseExit(Vector3 coords, EvilGuiComponent cmp)
    {
        this.setState(GuiState.Normal);
        this.dispatchEvent("onMouseExit", coords, cmp);
    }

    protected virtual void _onFocus() {}
    protected virtual void _onLostFocus() {}

    public virtual void onComponentChange(){}
    public virtual void beforeComponentChange() {}
    public virtual void onUpdate() {}
    public virtual void beforePositioning() {}

    /// <summary>
    /// The skin offsets shrink the rectangle on each side: rx 100, rw 50 and rectXoffset 5 accept x
    /// from 105 to 145. coords are screen pixels with a bottom origin, matching rx and ry.
    /// </summary>
    public bool inside(Vector3 coords)
    {
        if (this.masterComponent != null)
            return this.masterComponent.inside(coords);
        return new Rect(this.rx+this.skin.rectXoffset, this.ry+this.skin.rectYOffset, this.rw-this.skin.rectXoffset*2, this.rh-this.skin.rectYOffset*2).Contains(coords);
    }

    public virtual void setColor(Color _color) {}

    public virtual Color getColor()
    {
        return Color.white;
    }

    /// <summary>
    /// Keeps the RGB values from getColor. The base getColor returns white and the base setColor
    /// does nothing, so subclasses supply the color. Without a Renderer, it returns before touching
    /// children.
    /// </summary>
    public virtual EvilGuiComponent setAlpha(float alpha, bool propagate = true)
    {
        if (this == null || this.GetComponent<Renderer>() == null)
            return this;
        Color old = this.getColor();
        this.alphaValue = alpha;
        this.setColor(new Color(old.r, old.g, old.b, this.alphaValue));

        if (propagate)
        {
            foreach (EvilGuiComponent cmp in this.childs)
            {
                if (cmp != null)
                    cmp.setAlpha(this.alphaValue);
            }
        }
        return this;
    }

    /// <summary>
    /// Each component visited must have a Renderer.
    /// </summary>
    public virtual EvilGuiComponent setMaterialPropertyFloat(string property, float val, bool recursive)
    {
        this.GetComponent<Renderer>().material.SetFloat(property, val);
        if (recursive)
        {
            foreach (EvilGuiComponent cmp in this.childs)
            {
                cmp.setMaterialPropertyFloat(property, val, recursive);
            }
        }
        return this;
    }

    /// <summary>
    /// Only one fade runs per component: a new appear or disappear clears the previous one.
    /// </summary>
    private Easing fadeEasing = null;
    public Easing appear(float time)
    {
        return this.appear(time, 0);
    }

    /// <summary>
    /// Eases from the current alpha to 1 with OutCubic; a zero time is raised to a tiny positive
    /// duration. Progress steps propagate to children, and completion sets 1 on this component
    /// only.
    /// </summary>
    public Easing appear(float time, float delay)
    {
        if (this.fadeEasing != null)
            this.fadeEasing.clear();
        if (time == 0)
        {
            time = time + 0.001f;
        }
        this.fadeEasing = Easing.easeFloat(this.alphaValue, 1f, time, EasingType.OutCubic, RenderTimerType.UnityUpdate).setDelay(delay).setOnEasingProgressFloat(
            delegate(Easing es, float val)
            {
                this.setAlpha(val);
            }
        ).setOnEasingComplete(
            delegate(Easing es)
            {
                if (this != null)
                    this.setAlpha(1, false);
            }
        );
        return this.fadeEasing;
    }

    public Easing disappear(float time)
    {
        return this.disappear(time, 0);
    }

    /// <summary>
    /// Each child starts its own fade with the same time and delay, and progress here does not
    /// propagate, so every component eases its own alpha. Unlike appear, a zero time is passed on
    /// unchanged.
    /// </summary>
    public Easing disappear(float time, float delay)
    {
        if (this.fadeEasing != null)
            this.fadeEasing.clear();
        foreach (EvilGuiComponent cmp in this.childs)
        {
            if (cmp != null)
                cmp.disappear(time, delay);
        }
        this.fadeEasing = Easing.easeFloat(this.alphaValue, 0f, time, EasingType.OutCubic, RenderTimerType.UnityUpdate).setDelay(delay).setOnEasingProgressFloat(
            delegate(Easing es, float val)
            {
                if (this != null)
                    this.setAlpha(val, false);
            }
        ).setOnEasingComplete(
            delegate(Easing es)
            {
                if (this != null)
                    this.setAlpha(0, false);
            }
        );
        return this.fadeEasing;
    }

    public Easing slideFrom(Vector2 fromPos, float time, EasingType type)
    {
        return this.slideFrom(fromPos, time, 0, type);
    }

    /// <summary>
    /// The target is the x and y captured when this is called, so later changes to x and y do not
    /// move the end point.
    /// </summary>
    public Easing slideFrom(Vector2 fromPos, float time, float delay, EasingType type)
    {
        return this.slideInOut(fromPos, new Vector2(this.x, this.y), time, delay, type);
    }

    public Easing slideTo(Vector2 toPos, float time, EasingType type)
    {
        return this.slideTo(toPos, time, 0, type);
    }

    public Easing slideTo(Vector2 toPos, float time, float delay, EasingType type)
    {
        return this.slideInOut(new Vector2(this.x, this.y), toPos, time, delay, type);
    }

    public Easing slideInOut(Vector2 fromPos, Vector2 toPos, float time, EasingType type)
    {
        return this.slideInOut(fromPos, toPos, time, 0, type);
    }

    public Easing sizeFrom(Vector2 fromPos, float time, EasingType type)
    {
        return this.sizeFrom(fromPos, time, 0, type);
    }

    public Easing sizeFrom(Vector2 fromPos, float time, float delay, EasingType type)
    {
        return this.sizeInOut(fromPos, new Vector2(this.w, this.h), time, delay, type);
    }

    public Easing sizeTo(Vector2 toPos, float time, EasingType type)
    {
        return this.sizeTo(toPos, time, 0, type);
    }

    public Easing sizeTo(Vector2 toPos, float time, float delay, EasingType type)
    {
        return this.sizeInOut(new Vector2(this.w, this.h), toPos, time, delay, type);
    }

    public Easing sizeInOut(Vector2 fromPos, Vector2 toPos, float time, EasingType type)
    {
        return this.sizeInOut(fromPos, toPos, time, 0, type);
    }

    /// <summary>
    /// Each step writes x and y through the setters, flagging changed for a re-layout, in the
    /// component's own units (fractions on Relative axes). These easings are not stored, so a new
    /// slide does not cancel a running one.
    /// </summary>
    public Easing slideInOut(Vector2 fromPos, Vector2 toPos, float time, float delay, EasingType type)
    {
        return Easing.easeVector3(new Vector3(fromPos.x, fromPos.y, 0), new Vector3(toPos.x, toPos.y, 0), time, type, RenderTimerType.UnityUpdate).setDelay(delay).setOnEasingProgressVector3(
            delegate(Easing es, Vector3 val)
            {
                this.x = val.x;
                this.y = val.y;
            }
        );
    }

    /// <summary>
    /// Same as slideInOut, but drives w and h, so Relative axes ease in fractions of the parent
    /// size.
    /// </summary>
    public Easing sizeInOut(Vector2 fromPos, Vector2 toPos, float time, float delay, EasingType type)
    {
        return Easing.easeVector3(new Vector3(fromPos.x, fromPos.y, 0), new Vector3(toPos.x, toPos.y, 0), time, type, RenderTimerType.UnityUpdate).setDelay(delay).setOnEasingProgressVector3(
            delegate(Easing es, Vector3 val)
            {
                this.w = val.x;
                this.h = val.y;
            }
        );
    }

}
