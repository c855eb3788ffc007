/*
 * Fills a tooltip sheet of labels with a unit's perks and opens the stat inspector for the perk
 * picked. fillSheet skips perks that have no icon string. It writes each remaining perk's icons
 * and uppercased catalog name into the next label, stores its perk type in shownPerks, and then
 * sets rows to the number of labels filled. onMarked and onHover accept a child only when its name
 * parses as an index below rows.
 */
using UnityEngine;

public class SCMEffectsTooltipPanel : SCMInventoryMarkerPanel
{
    private string[] shownPerks;
    private UILabel[] labels;

    public void fillSheet(GameUnit gameUnit)
    {
        // The label and perk arrays are sized from slots on the first call only and reused
        // afterwards.
        if (labels == null)
        {
            shownPerks = new string[slots.Length];
            labels = new UILabel[slots.Length];

            for (int i = 0; i < slots.Length; i++)
            {
                labels[i] = slots[i].GetComponent<UILabel>();
            }
        }

        var myPerks = gameUnit.getAllPerks();

        int j = 0;
        int count = 0;

        for (int i = 0; i < labels.Length; i++)
        {
            string text = string.Empty;
            // Moves j through the perks until one with icons fills this label, or clears the label
            // once the perks run out. For example, with perks A (no icons) and B, label 0 gets B
            // and label 1 is cleared.
            while (text == string.Empty)
            {
                if (j < myPerks.Length)
                {
                    var icons = PerkBarManager.getPerkIconsString(myPerks[j]);

                    if (!icons.IsNullOrEmpty())
                    {
                        text = icons 
                            + " " + CatalogManager.Self[myPerks[j].perkType].ToUpper();

                        labels[i].text = text;
                        shownPerks[i] = myPerks[j].perkType;

                        count++;
                    }
                    j++;
                }
                else
                {
                    labels[i].text = string.Empty;
                    break;
                }
            }
        }

        rows = count;
    }

    protected override void onMarked(GameObject go)
    {
        if (go == null || ownerPlayerController.superActionHandler == null)
            return;

        int childValueName = -1;

        if( int.TryParse(go.name, out childValueName) && go.transform.parent.GetComponent<SCMEffectsTooltipPanel>() == this && childValueName < rows)
        {
            selected(childValueName);
        }
    }

    protected override void onHover(GameObject go)
    {
        if (go == null || ownerPlayerController.superActionHandler == null)
            return;

        int childValueName = -1;

        if (int.TryParse(go.name, out childValueName) && go.transform.parent.GetComponent<SCMEffectsTooltipPanel>() == this && childValueName < rows)
        {
            selected(childValueName);
        }
    }

    public override void updateSelectionMarker()
    {
        moveSrcMarker.color = Color.clear;
    }

    private void selected(int childValueName)
    {
        guiInventory.inspectorGui.toggleStatInspector(true, CatalogManager.Self[shownPerks[childValueName]], CatalogManager.Self[shownPerks[childValueName] + "_PerkDescription"]);
    }
}
