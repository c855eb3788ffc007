using UnityEngine;

/// <summary>
/// Simple script to avoid common problems of guis rendering on top instead of lower than the ones that
/// should be displayed above them.
/// </summary>
public abstract class ProgressiveDepthGui : MonoBehaviour {
    private NguiWidgetDepthManager nguiWidgetDepthManager = null;
    protected UIWidget mainWidget = null;

    protected void Awake() {
        nguiWidgetDepthManager = GetComponent<NguiWidgetDepthManager>();
        mainWidget = GetComponent<UIWidget>();
    }

    /// <summary>
    /// Hands out consecutive depths through the shared counter, restarting at 0 when areAllGuisFree
    /// is true. A gui with no depth manager uses one depth on mainWidget; with a manager it uses
    /// one depth per tier.
    /// </summary>
    protected static void setProgressiveDepth(ProgressiveDepthGui gui, ref int currentDepth) {
        if (gui.areAllGuisFree()) {
            currentDepth = 0;
        }

        if (gui.nguiWidgetDepthManager == null) {
            gui.mainWidget.depth = currentDepth++;
        } else {
            // use help widget depth manager
            currentDepth += gui.nguiWidgetDepthManager.setWidgetDepth(currentDepth);
        }
    }

    protected abstract bool areAllGuisFree();
}
