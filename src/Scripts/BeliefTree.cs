using System;
using UnityEngine;

[Serializable]
public class BeliefTree
{
	public BeliefTreeState currentTreeState;
	
	public BeliefLeaf[] leaves;
	
	//needs to know current leaves and their current states so that it can save itself to, and load itself from, the player save file.
	
	//making our own structure to gain access to the leaves and states.
	
	public void saveTree(BeliefTreePanel treePanel)
	{
		// Replaces the snapshot with one entry per panel leaf, in the same index order.
		leaves = new BeliefLeaf[treePanel.leaves.Length];
		for(int i = 0; i < treePanel.leaves.Length; i ++)
		{
			// Also marks the panel's current state as saved, so later changes can be compared
			// against it.
			treePanel.leaves[i].savedState = treePanel.leaves[i].currentState;
			leaves[i] = new BeliefLeaf();
			leaves[i].state = treePanel.leaves[i].currentState;
			
			leaves[i].perk = treePanel.leaves[i].perkApplied;
		}
	}
	
	[Serializable]
	public class BeliefLeaf
	{
		public BeliefTreeLeaf.LeafState state;
		public string perk;
	}
}
