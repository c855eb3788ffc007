using UnityEngine;

/// <summary>
/// The inspector of the beliefs interface: the perk of the leaf under the marker, its description and state.
/// </summary>
public class SCMBeliefInspectorGui : SCMInspectorGui
{
	public void toggleLeafInspector(bool show, BeliefTreeLeaf leaf)
	{
		if (leaf == null)
		{
			toggleStatInspector(false, string.Empty, string.Empty);
			return;
		}
		string description = CatalogManager.Self[leaf.perkApplied + "_PerkDescription"];
		if (!leaf.currentStateString.IsNullOrEmpty())
			description += "\n" + leaf.currentStateString;
		toggleStatInspector(show, CatalogManager.Self[leaf.perkApplied], description);
	}
}
