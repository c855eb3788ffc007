using UnityEngine;

/// <summary>
/// The inspector box of the player interfaces: it tells about the item, stat or perk under the marker.
/// Item and stat inspectors share the place: showing one hides the other.
/// </summary>
public class SCMInspectorGui : MonoBehaviour {

    public GameObject statInspector;
    public UILabel statTitleLabel;
    public UILabel statDescriptionLabel;

    public GameObject itemInspector;
    public UILabel itemNameLabel;
    public UILabel itemDescriptionLabel;

    private GuiGameUnit inspectedItem;

    public void toggleStatInspector(bool show, string title, string description) {
        setActive(itemInspector, false);
        setActive(statInspector, show);
        if (!show) return;
        setText(statTitleLabel, title);
        setText(statDescriptionLabel, description);
    }

    /// <summary>
    /// Fills the item inspector with what the slot holds.
    /// </summary>
    public void setItemInspector(GuiGameUnit ggu) {
        inspectedItem = ggu;
        if (ggu == null || ggu.gameUnit == null) {
            setText(itemNameLabel, string.Empty);
            setText(itemDescriptionLabel, string.Empty);
            return;
        }
        string id = ggu.gameUnit.gameUnitID;
        setText(itemNameLabel, CatalogManager.Self[id]);
        setText(itemDescriptionLabel, CatalogManager.Self[id + "_Description"]);
    }

    public void toggleItemInspector(bool show, PlayerController owner, GuiGameUnit ggu) {
        if (ggu != inspectedItem)
            setItemInspector(ggu);
        show = show && ggu != null && ggu.gameUnit != null;
        setActive(statInspector, false);
        setActive(itemInspector, show);
    }

    private static void setActive(GameObject go, bool active) {
        if (go != null)
            go.SetActive(active);
    }

    private static void setText(UILabel label, string text) {
        if (label != null)
            label.text = text;
    }
}
