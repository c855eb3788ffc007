/*
 * Runs one grid of selectable text slots in the name entry screen, with a marker widget showing
 * the current cell. With a controller, Update moves the selection through setSelection, throttled,
 * and the Confirm button acts on the selected slot. With a mouse, onClickButton does the same
 * work, and hovering raises onSelected or onDeselected. Moving past an edge fires the matching
 * out-of-bounds callback instead of moving the marker. init must be called before Start, because
 * updateSelection reads ownerPlayerController without a null check.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class NameReaderPanel : MonoBehaviour {
    public NameReaderGui readerGui;
    public UIWidget marker;

    /// <summary>
    /// Created on the first controller frame as a half-transparent copy of marker; it marks the
    /// slot that readerGui records as the move source.
    /// </summary>
    UIWidget moveSrcMarker = null;
    /// <summary>
    /// Filled in Start in row-major order from child objects named by their index, so the children
    /// must be named "0" through rows*columns-1.
    /// </summary>
    GameObject[] slots;

    /// <summary>
    /// Raised when the selection would leave the grid on that side; the selection is then clamped
    /// and the marker stays where it was.
    /// </summary>
    public OnOutOfBounds outOfBoundsLeft = null;
    public OnOutOfBounds outOfBoundsRight = null;
    public OnOutOfBounds outOfBoundsTop = null;
    public OnOutOfBounds outOfBoundsBottom = null;

    PlayerController ownerPlayerController = null;

    public int rows;
    public int columns;

    private int selectedX;
    private int selectedY;

    /// <summary>
    /// Time of the last controller step; steps are spaced at least 0.2 seconds apart.
    /// </summary>
    private float lastInput=0.0f;

    void Start() {
        slots = new GameObject[rows * columns];
        for (int y = 0; y < rows; ++y) {
            for (int x = 0; x < columns; ++x) {
                int i = y * columns + x;
                // Index is y * columns + x, so with 10 columns the cell (3, 2) is child "23".
                slots[i] = transform.FindChild(i.ToString()).gameObject;
            }
        }

        updateSelection();
    }

    /// <summary>
    /// The edges are checked left, right, top, then bottom, and only one callback fires. The marker
    /// moves only when the new cell is in bounds.
    /// </summary>
    public void setSelection(int x, int y) {
        selectedX = x;
        selectedY = y;

        if (selectedX < 0) {
            // out of bounds
            if (outOfBoundsLeft != null)
                outOfBoundsLeft();
        } else if (selectedX >= columns) {
            // out of bounds
            if (outOfBoundsRight != null)
                outOfBoundsRight();
        } else if (selectedY < 0) {
            // out of bounds
            if (outOfBoundsTop != null)
                outOfBoundsTop();
        } else if (selectedY >= rows) {
            // out of bounds
            if (outOfBoundsBottom != null)
                outOfBoundsBottom();
        } else {
            // in bounds, updating selection
            updateSelection();
        }

        // Clamping keeps the indices valid after an out-of-bounds attempt. For example, with 10
        // columns, x = 10 fires outOfBoundsRight and leaves selectedX at 9.
        selectedX = Mathf.Clamp(selectedX, 0, columns - 1);
        selectedY = Mathf.Clamp(selectedY, 0, rows - 1);
    }

    public void disableMarker() {
        marker.gameObject.SetActive(false);
    }

    public void enableMarker() {
        // Resetting the timer makes the first controller step wait 0.2 seconds after the panel
        // gains focus.
        lastInput = Time.time;
        marker.gameObject.SetActive(true);
        updateSelection();
    }

    public void updateSelection() {
        // slots is null until Start runs, so an early call only updates the move marker.
        if (slots != null)
            marker.transform.position = slots[selectedY * columns + selectedX].transform.position;

        if (moveSrcMarker != null) {
            if (readerGui.moveSrcContainer == null) {
                // Color.clear hides the move marker while no move is in progress, without
                // deactivating it.
                moveSrcMarker.color = Color.clear;
            } else {
                moveSrcMarker.color = new Color(1f, 1f, 1f, 0.5f);
                moveSrcMarker.transform.position = slots[readerGui.moveSrcSlot].transform.position;
            }
        }
        
        // Runs after the positioning, so a keyboard user ends with the marker hidden even when
        // this is called from enableMarker.
        if (ownerPlayerController.isUsingKeyboard) {
            // got focused while using keyboard
            disableMarker();
        }
    }

    private void Update() {
        if (GamePlayManager.gamePaused) return;

        if (ownerPlayerController.isUsingController) {
            if (moveSrcMarker == null) {
                GameObject go = NGUITools.AddChild(marker.transform.parent.gameObject, marker.gameObject);
                moveSrcMarker = go.GetComponent<UIWidget>();
                moveSrcMarker.color = new Color(1f, 1f, 1f, .5f);
            }
            
            if (marker.gameObject.activeSelf) {
                if ((Time.time - lastInput) > .2f) {
                    float x = ownerPlayerController.inputPlayer.GetAxis("Menu Horizontal");
                    // Horizontal input wins; the vertical axis is read only while the horizontal
                    // axis is inside the 0.1 dead zone.
                    if (Mathf.Abs(x) > 0.1f) {
                        if (Mathf.Sign(x) > 0f) {
                            setSelection(selectedX + 1, selectedY);
                            lastInput = Time.time;
                        } else {
                            setSelection(selectedX - 1, selectedY);
                            lastInput = Time.time;
                        }
                    } else {
                        float y = ownerPlayerController.inputPlayer.GetAxis("Menu Vertical");
                        if (Mathf.Abs(y) > 0.1f) {
            				// A positive vertical axis moves up, which is a lower row index,
            				// because row 0 is the top row.
            				if (Mathf.Sign(y) > 0f) {
                                setSelection(selectedX, selectedY - 1);
                                lastInput = Time.time;
                            }else {
                                setSelection(selectedX, selectedY + 1);
                                lastInput = Time.time;
                            }
                        }
                    }
                }
                
                int i = selectedY * columns + selectedX;
                UILabel selectedText = slots[i].GetComponent<UILabel>();
                if (ownerPlayerController.inputPlayer.GetButtonDown("Confirm")) {
                    // The action depends on this panel's GameObject name. In the "Confirmation"
                    // panel it depends on the slot's own name: 0 confirms, 1 and 2 call clearName
                    // with true and false.
                    switch (name) {
                        case "Keyboard":
                            if (selectedText != null)
                                readerGui.addTextPart(selectedText.text);
                            break;
                        case "Confirmation":
                            if (selectedText != null) {
                                switch (selectedText.gameObject.name) {
                                    case "0":
                                        readerGui.confirmName();
                                        break;
                                    case "1":
                                        readerGui.clearName(true);
                                        break;
                                    case "2":
                                        readerGui.clearName(false);
                                        break;
                                }
                            }
                            break;
                    }
                }

                // Runs every frame while the marker is active. It is skipped during a move when
                // the slot itself carries a label. GetComponentInChildren also checks the slot
                // itself.
                if (onSelected != null && (readerGui.moveSrcContainer == null || selectedText==null)) {
                    UILabel label = slots[i].GetComponentInChildren<UILabel>();
                    if (label != null)
                        onSelected(label);
                    else {
                        if (onDeselected != null)
                            onDeselected();
                    }
                }
            }
        } else {
            // When nothing is hovered, no event is raised, so the last selection stays in effect.
            if (UICamera.hoveredObject != null) {
                UILabel label = UICamera.hoveredObject.GetComponent<UILabel>();
                if (label != null) {
                    if (onSelected != null)
                        onSelected(label);
                } else {
                    if (onDeselected != null)
                        onDeselected();
                }
            }
        }
    }

    /// <summary>
    /// Must run before Start; see the ownerPlayerController dependency in updateSelection.
    /// </summary>
    public void init(NameReaderGui _readerGui, PlayerController _ownerPlayerController) {
        readerGui = _readerGui;
        ownerPlayerController = _ownerPlayerController;
    }

    /// <summary>
    /// Stores the move source on readerGui, where updateSelection reads it to place moveSrcMarker.
    /// </summary>
    public void setMoveSource(string container, int slot) {
        readerGui.moveSrcContainer = container;
        readerGui.moveSrcSlot = slot;
        updateSelection();
    }

    public void onClickButton(UILabel selectedText) {
        // Controller users confirm through Update instead, so clicks are ignored here to avoid
        // acting twice.
        if (ownerPlayerController.isUsingController)
            return;

        switch (name) {
            case "Keyboard":
                if (selectedText != null)
                    readerGui.addTextPart(selectedText.text);
                break;
            case "Confirmation":
                if (selectedText != null) {
                    switch (selectedText.gameObject.name) {
                        case "0":
                            readerGui.confirmName();
                            break;
                        case "1":
                            readerGui.clearName(true);
                            break;
                        case "2":
                            readerGui.clearName(false);
                            break;
                    }
                }
                break;
        }
    }

    public delegate void OnSelected(UILabel text);
    public event OnSelected onSelected;
    public delegate void OnDeselected();
    public event OnDeselected onDeselected;

    public delegate void OnOutOfBounds();
}
