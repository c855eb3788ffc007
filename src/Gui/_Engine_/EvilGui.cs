/*
 * Central registry and input dispatcher for the GUI. Components are stored by name in components,
 * grouped by guiID in root, and, when hit-testable, stored in scannable under "guiID_name". Each
 * frame Update sends the scroll wheel to the top move-gathering component under the mouse, then,
 * if a gesture is waiting, handles hover enter/exit, mouse down with focus, drag start, drag
 * moves, taps and drag end. The hit tests return the matching scannable component with the highest
 * zorder. destroyGui and destroyGuiComponent remove components from all three tables and destroy
 * their GameObjects.
 */
using UnityEngine;
using System.Collections.Generic;

public class EvilGui : MonoBehaviour {
    public float guiPlaneDistance = 5.0f;
    public bool enableInput = true;
    public bool _________GuiSkins_________;
    public Dictionary<string, EvilGuiComponent> components;
    public Dictionary<string, EvilGuiComponent> scannable;
    public Dictionary<string, List<EvilGuiComponent>> root;
    public float wheelSpeed;

    protected Dictionary<string, EvilGuiSkin> _skins;
    public List<EvilGuiFont> fonts;
    public bool _________Miscellaneous_________;

    public int guiLayerID;
    public Camera guiCamera;
    protected EvilGuiComponent hoverComponent;
    protected EvilGuiComponent dragComponent;

    protected bool mouse0Down = false, mouse0Up = false;

    static EvilGui class_instance;
    
    #region usual

    /// <summary>
    /// Finds the first EvilGui in the scene on first use and caches it in a static field.
    /// </summary>
    public static EvilGui instance() {
        if(class_instance == null)
        class_instance = FindObjectOfType(typeof(EvilGui)) as EvilGui;
        return class_instance;
    }
	
	public static EvilGui Self {
        get {
            if(class_instance == null)
                instance();
            return class_instance;
        }
    }

    /// <summary>
    /// The skin table is built on first request from the "Skins" child. An unknown name is logged
    /// and returns null.
    /// </summary>
    public EvilGuiSkin getSkin(string name) {
        if(_skins == null)
            prepareSkins();

        if(_skins.ContainsKey(name))
            return _skins[name];
        else
            Console.debug("Skin not found: " + name);

        return null;
    }

    /// <summary>
    /// Linear search in list order: the first font with a matching fontName wins, and null is
    /// returned if none matches.
    /// </summary>
    public EvilGuiFont getFont (string name) {
        foreach(EvilGuiFont fnt in fonts) 
            if(fnt.fontName == name)
                return fnt;
        return null;
    }
    /// <summary>
    /// Combining guiID with the name keeps two GUIs' components apart in scannable, while
    /// components is keyed by name alone.
    /// </summary>
    public string getUniqueID(EvilGuiComponent _cmp) {
        return _cmp.guiID + "_" + _cmp.name;
    }

    public void addScannable(EvilGuiComponent _cmp) {
        if(scannable == null)
            scannable = new Dictionary<string, EvilGuiComponent>();
        // Indexer assignment replaces an entry with the same key instead of throwing.
        scannable[getUniqueID(_cmp)] = _cmp;
    }

    public void removeScannable(EvilGuiComponent _cmp) {
        if(scannable == null)
            return;
        if(scannable.ContainsKey(getUniqueID(_cmp)))
            scannable.Remove(getUniqueID(_cmp));
    }

    public void addComponent(EvilGuiComponent comp) {
        if(components == null)
            components = new Dictionary<string, EvilGuiComponent>();

        // The layer ID is read again from GameOptions on every add and applied to the component's
        // GameObject.
        guiLayerID = GameOptions.evilGuiLayer;
        comp.gameObject.layer = guiLayerID;
        comp.guiCamera = guiCamera;
        // The component is attached to root before the name insert. If the name is already taken,
        // the catch swallows the exception, so the component sits in root but getComponent returns
        // the earlier one.
        attach(comp);

        try {
            components.Add(comp.name, comp);
        } catch {}
    }


    public void attach(EvilGuiComponent comp) {
        if(root == null)
            root = new Dictionary<string, List<EvilGuiComponent>>();
        List<EvilGuiComponent> container;
        if(!root.ContainsKey(comp.guiID)) {
            container = new List<EvilGuiComponent>();
            root[comp.guiID] = container;
        } else {
            container = root[comp.guiID];
        }
        container.Add(comp);
    }

    /// <summary>
    /// Works in two passes: it empties the guiID's list and unregisters each live component, then
    /// destroys the GameObjects with DestroyImmediate. Null entries, which include destroyed Unity
    /// objects, are skipped. An unknown guiID does nothing.
    /// </summary>
    public void destroyGui(string guiID) {
        if(root.ContainsKey(guiID)) {
            List<EvilGuiComponent> cmplist = root[guiID];
            List<EvilGuiComponent> toDestroy = new List<EvilGuiComponent>();

            while(cmplist.Count != 0) {
                EvilGuiComponent cmp = cmplist[0];
                cmplist.RemoveAt(0);
                if(cmp != null) {
                    toDestroy.Add(cmp);
                    components.Remove(cmp.name);
                    if(scannable.ContainsKey(getUniqueID(cmp)))
                        scannable.Remove(getUniqueID(cmp));

                }
            }

            foreach(EvilGuiComponent cmp in toDestroy) {
                if(cmp != null) {
                    DestroyImmediate(cmp.gameObject);
                }
            }
            root.Remove(guiID);
        }
    }

    /// <summary>
    /// When several components in the GUI share the name, the last match in the list is the one
    /// freed.
    /// </summary>
    public void destroyGuiComponent(string guiID, string name) {
        EvilGuiComponent toDestroy = null;
        if(root.ContainsKey(guiID)) {
            List<EvilGuiComponent> cmplist = root[guiID];
            foreach(EvilGuiComponent cmp in cmplist) {
                if(cmp != null && cmp.name == name) {
                    toDestroy = cmp;
                }
            }
            if(toDestroy != null) {
                freeComponent(toDestroy, cmplist);
            }
        }
    }

    /// <summary>
    /// Recursively frees a component and its subtree. It detaches the component from its parent,
    /// frees the children first, then removes it from cmplist, components and scannable. Destroy is
    /// deferred to the end of the frame, unlike the DestroyImmediate in destroyGui.
    /// </summary>
    protected void freeComponent(EvilGuiComponent _cmp, List<EvilGuiComponent> cmplist) {
        if(_cmp.parentComponent != null) {
            _cmp.parentComponent.childs.Remove(_cmp);
        }

        // The children are copied first because the recursive calls may remove entries from
        // _cmp.childs, and changing a list during its own foreach would throw.
        List<EvilGuiComponent> children = new List<EvilGuiComponent>();
        foreach(EvilGuiComponent cmp in _cmp.childs)
            children.Add(cmp);
        foreach(EvilGuiComponent cmp in children)
            freeComponent(cmp, cmplist);
        cmplist.Remove(_cmp);

        if(_cmp != null) {
            Destroy(_cmp.gameObject);
            components.Remove(_cmp.name);
            if(scannable.ContainsKey(getUniqueID(_cmp)))
                scannable.Remove(getUniqueID(_cmp));
        }
    }
    /// <summary>
    /// Returns null both when the name is missing and when the component is not of type T.
    /// </summary>
    public T getComponent<T>(string name) where T : EvilGuiComponent {
        return getComponent(name) as T;
    }

    /// <summary>
    /// Any exception, such as a missing name or a components dictionary that is still null, is
    /// caught, logged and turned into null.
    /// </summary>
    public EvilGuiComponent getComponent(string name) {
        try {
            return components[name];
        } catch {
            Console.debug("EvilGuiComponent(EvilGui.getComponent) " + name + " not found");
            return null;
        }
        
    }

    /// <summary>
    /// Rebuilds the table from each direct child of "Skins" and names each skin after its
    /// GameObject, so a later child with the same name replaces an earlier one.
    /// </summary>
    public void prepareSkins() {
        _skins = new Dictionary<string, EvilGuiSkin>();

        Transform skins = transform.FindChild("Skins");
        for(int i = 0; i < skins.childCount; i ++) {
            EvilGuiSkin skin = skins.GetChild(i).gameObject.GetComponent<EvilGuiSkin>();
            skin.skinName = skin.name;
            _skins[skin.skinName] = skin;
        }
    }

    void Awake() {
        // Clearing only depth lets the GUI camera draw on top of what other cameras have already
        // rendered.
        guiCamera.clearFlags = CameraClearFlags.Depth;
        guiLayerID = GameOptions.evilGuiLayer;

        // A negative ID is treated as the GUI layer being absent, and an error is logged.
        if(guiLayerID < 0) {
            Console.error("Error! EvilGui needs a layer named EvilGui to work proerly!");
        }
    }
    #endregion


    void Update() {
        if(!enableInput) return;

		#region mouse scroll
        // Scrolling uses the raw mouse position and runs even when no gesture is waiting. For
        // example, scroll 0.1 with wheelSpeed 50 sends a vertical move of 5.
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        EvilGuiComponent scrollGatherer = moveScan(Input.mousePosition);
        if(scroll != 0 && scrollGatherer != null && scrollGatherer.gatherMoves) {
            scrollGatherer.onDragMove(new Vector3(0, scroll*wheelSpeed, 0), scrollGatherer);
        }
        #endregion

        // Everything below runs only when a gesture is available, and one gesture is consumed per
        // frame.
        if(!GesturesTracker.gestureAvailable()) return;
        GestureSample gesture = GesturesTracker.getGesture();

        #region Mouse Enter/Exit;
        // Hover uses clickScan, which skips clipped-out components, while the grab target uses
        // moveScan, which does not check clipping.
        EvilGuiComponent cmp_nowHover = clickScan(gesture.Position);
        EvilGuiComponent cmp_nowGrab = moveScan(gesture.Position);
        // Enter and exit fire only when the hovered component changes, with exit on the old one
        // before enter on the new one.
        if(hoverComponent != cmp_nowHover) {
            if(hoverComponent != null) {
                hoverComponent.onMouseExit(gesture.Position, hoverComponent);
            }
            if(cmp_nowHover != null) {
                cmp_nowHover.onMouseEnter(gesture.Position, cmp_nowHover);
            }
            hoverComponent = cmp_nowHover;
        }
        #endregion

        #region click Value
        if(gesture.GestureType == GestureType.Begin) {
            // The Unity Object bool conversion is false for null and for destroyed components.
            if(hoverComponent && hoverComponent.gatherClicks) {
                hoverComponent.onMouseDown(gesture.Position, hoverComponent);
                if(!hoverComponent.focused()) {
                    // Focusing the pressed component unfocuses every other focused component whose
                    // name differs.
                    hoverComponent.focus(hoverComponent);
                    foreach(var pair in components)
                        if(pair.Value != null && pair.Value.name != hoverComponent.name && pair.Value.focused())
                            pair.Value.unfocus(pair.Value);
                }
            }
            // A drag target is taken only when none is held, so it stays fixed until DragComplete
            // clears it.
            if(cmp_nowGrab != null && cmp_nowGrab.gatherMoves && dragComponent == null) {
                dragComponent = cmp_nowGrab;
            }
        }
        #endregion


        #region Free Drag
        if(gesture.GestureType == GestureType.FreeDrag && dragComponent != null) {

            if(dragComponent != null && dragComponent.gatherMoves)
                dragComponent.onDragMove(new Vector3(gesture.Delta.x, gesture.Delta.y, 0), dragComponent);
        }
        // onMouseUp fires only on a Tap, so a press that ends in a drag gets onDragEnd instead.
        if(gesture.GestureType == GestureType.Tap && hoverComponent && hoverComponent.gatherClicks) {
            hoverComponent.onMouseUp(gesture.Position, hoverComponent);
        }

        #endregion
        if(gesture.GestureType == GestureType.DragComplete) {

            if(dragComponent != null && dragComponent.gatherMoves)
                dragComponent.onDragEnd(new Vector3(gesture.Delta.x, gesture.Delta.y, 0), dragComponent);
            // Clearing the drag target here lets the next Begin gesture grab a new component.
            dragComponent = null;
        }


        // Both flags are reset at the end of every frame in which input is enabled.
        mouse0Down = false;
        mouse0Up = false;
    }




    /// <summary>
    /// Returns the ready, unclipped, click-gathering component under the point with the highest
    /// zorder. For example, if zorders 5 and 1000 both contain the point, the 1000 one wins. Strict
    /// &gt; keeps the first match found on ties, and a zorder of -1000 or lower is never chosen.
    /// </summary>
    EvilGuiComponent clickScan(Vector3 _mouseCoords) {
        if(components == null || scannable == null)
            return null;
        EvilGuiComponent toReturn = null;
        int zorder = -1000;
        foreach(var pair in scannable) {
            if(!pair.Value.clippedOut && pair.Value.ready && pair.Value.gatherClicks && pair.Value.inside(_mouseCoords) && pair.Value.zorder > zorder) {
                zorder = pair.Value.zorder;
                toReturn = pair.Value;
            }
        }
        return toReturn;
    }

    /// <summary>
    /// Works like clickScan but for move-gathering components, and it does not skip clipped-out
    /// ones.
    /// </summary>
    EvilGuiComponent moveScan(Vector3 _mouseCoords) {
        if(components == null || scannable == null)
            return null;
        EvilGuiComponent toReturn = null;
        int zorder = -1000;
        foreach(var pair in scannable) {
            if(pair.Value.ready && pair.Value.gatherMoves && pair.Value.inside(_mouseCoords) && pair.Value.zorder > zorder) {
                zorder = pair.Value.zorder;
                toReturn = pair.Value;
            }
        }
        return toReturn;


    }
    #region naked static

    /// <summary>
    /// True when a ready, unclipped, click-gathering component lies under the given coordinates.
    /// </summary>
    public bool checkClickableAtCoords(Vector3 _coords) {
        return clickScan(_coords) != null;
    }
    #endregion
}
