using UnityEngine;

public class NguiWidgetDepthManager : MonoBehaviour {
    public HelperClass[] widgetTiers;

    /// <summary>
    /// Should be called before UIpanel Awake (which happens initially) because during it the
    /// panel will optimize the ngui widgets it handles, and switching the depth after that might
    /// break some widget assumptions, disabling the widget for example.
    /// </summary>
    /// <param name="depth">Depth.</param>
    public int setWidgetDepth(int depth) {
        // Every widget in tier i gets depth + i. Starting at 5 with three tiers gives 5, 6, 7 and
        // returns 3, so the caller continues at 8.
        for (int i = 0; i < widgetTiers.Length; i++) {
            for (int j = 0; j < widgetTiers[i].widgets.Length; j++) {
                widgetTiers[i].widgets[j].depth = depth + i;
            }
        }

        return widgetTiers.Length;
    }

    [System.Serializable]
    public class HelperClass {
        public UIWidget[] widgets;
    }
}
