/*
 * Shows the owner's special ability name in a label and, when the object named specialAbilityLabel
 * is hovered or marked, opens the stat inspector with that ability's name and computed
 * description.
 */
using UnityEngine;

public class SCMSpecialAbilityTooltipPanel : SCMInventoryMarkerPanel 
{
    private UILabel mainLabel;

    public void setLabel()
    {
	// Looked up once from the first slot and then cached, so setLabel needs slots to hold at least
	// one entry.
	if(mainLabel == null)
	    mainLabel = slots[0].GetComponent<UILabel>();

	mainLabel.text = "[specialAbility] " + ownerPlayerController.superActionHandler.abilityName;
    }

        
    protected override void onHover(GameObject go)
    {

	if (go == null || ownerPlayerController.superActionHandler == null)
	    return;
	
	   
	if (go.name == "specialAbilityLabel")
	{
	    selected();
	}
    }
    
    
    
    
    protected override void onMarked(GameObject go)
    {
	if (go == null || ownerPlayerController.superActionHandler == null)
	    return;
	
	
	
	if (go.name == "specialAbilityLabel")
	{
	    selected();
	}
    }



    public override void updateSelectionMarker()
    {
	// Clearing the colour hides the move marker instead of positioning it.
	moveSrcMarker.color = Color.clear;
    }

    private void selected()
    {
	guiInventory.inspectorGui.toggleStatInspector(true, ownerPlayerController.superActionHandler.abilityName, ownerPlayerController.superActionHandler.getComputedDescription());
    }

    
    
    void OnDestroy()
    {
	// Passing true includes inactive children, so hidden slots also get their OnDestroy called.
	GuiInventorySlot[] slotsDestroy = GetComponentsInChildren<GuiInventorySlot>(true);
	
	foreach (GuiInventorySlot obj in slotsDestroy)
	 obj.OnDestroy();
    }
    
    
}
