using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The beliefs interface: one tree panel per belief tree. Dog points are spent on the leaves
/// (cachedUnspentDogPoints) and only reach the profile when the player applies; reverting or
/// closing gives back the points of the leaves still waiting for confirmation.
/// </summary>
public class BeliefsInterface : GameInterface {

	public static BeliefsInterface self;
	public static int cachedUnspentDogPoints;

	public BeliefTreePanel[] treePanels;
	public UILabel unspentPointsLabel;
	public BeliefApplyRevertGui applyRevertGui;

	public static BeliefsInterface create( GamePlayManager.PlayerEntity ownerPlayerEntity ){
		if( self == null ){
			self = NGUITools.AddChild( GameOptions.Self.GuiRoot, Resources.Load("BeliefsInterface") as GameObject ).GetComponent<BeliefsInterface>();
		}else{
			self.gameObject.SetActive( true );
		}
		self.ownerPlayerEntity = ownerPlayerEntity;
		self.interfaceType = GameInterfaceTypes.Beliefs;
		self.init();
		return self;
	}

	private void init(){
		cachedUnspentDogPoints = TorletraProfileSavegame.getUnspentDogPoints();
		BeliefTree[] trees = BeliefTreeManager.savedBeliefTrees;
		for( int i = 0; i < treePanels.Length && i < trees.Length; i++ ){
			treePanels[i].leavesWaitingForAcquisition.Clear();
			treePanels[i].init( ownerPlayerController, trees[i] );
			// a tree shows once the profile knows it (BeliefTreeManager.unlockTree)
			treePanels[i].gameObject.SetActive( trees[i].currentTreeState == BeliefTreeState.Known );
		}
		if( applyRevertGui != null ){
			applyRevertGui.initialize( apply, revert, ownerPlayerEntity );
		}
	}

	void Update(){
		if( unspentPointsLabel != null ){
			unspentPointsLabel.text = cachedUnspentDogPoints.ToString();
		}
	}

	public static void revertPointsFromLeaf( BeliefTreeLeaf leaf ){
		leaf.changeLeafState( BeliefTreeLeaf.LeafState.Unlocked, false );
		if( leaf.myTreePanel != null ){
			leaf.myTreePanel.leavesWaitingForAcquisition.Remove( leaf );
		}
		cachedUnspentDogPoints++;
	}

	/// <summary>
	/// Acquires the leaves waiting for confirmation, saves the trees and the points left, and gives the players the
	/// perks of the leaves acquired (BeliefTreeManager.addRuntimePerk).
	/// </summary>
	public void apply( GameObject sender = null ){
		BeliefTree[] trees = BeliefTreeManager.savedBeliefTrees;
		for( int i = 0; i < treePanels.Length && i < trees.Length; i++ ){
			foreach( BeliefTreeLeaf leaf in treePanels[i].leavesWaitingForAcquisition ){
				leaf.changeLeafState( BeliefTreeLeaf.LeafState.Acquired, true );
				BeliefTreeManager.addRuntimePerk( leaf.perkApplied );
			}
			treePanels[i].leavesWaitingForAcquisition.Clear();
			trees[i].saveTree( treePanels[i] );
		}
		TorletraProfileSavegame.setUnspentDogPoints( cachedUnspentDogPoints );
		EvilAudioManager.Self.PlaySFX("GLOBAL", "confirm", EvilAudioManager.LoopType.NoLoop);
	}

	public void revert( GameObject sender = null ){
		foreach( BeliefTreePanel panel in treePanels ){
			foreach( BeliefTreeLeaf leaf in new List<BeliefTreeLeaf>( panel.leavesWaitingForAcquisition ) ){
				revertPointsFromLeaf( leaf );
			}
		}
	}

	public override void closeInterface(){
		revert();
		base.closeInterface();
		gameObject.SetActive( false );
	}
}
