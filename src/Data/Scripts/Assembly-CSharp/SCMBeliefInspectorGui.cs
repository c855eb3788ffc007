/*
 * Runs a belief-tree panel. The leaves property collects BeliefTreeLeaf components from the
 * panel's slots and caches them. init restores each leaf's state from a saved tree or its default
 * and wires a click handler, and marking or hovering a leaf shows it in the inspector. Confirming
 * an Unlocked leaf while unspent points remain spends one point, moves the leaf to
 * WaitingAcquisitionConfirm and records it in leavesWaitingForAcquisition. Clicking a leaf that is
 * already waiting calls revertPointsFromLeaf instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class BeliefTreePanel : SCMMarkerPanel
{
    public SCMBeliefInspectorGui inspectorGui;
    private BeliefTreeLeaf[] _leaves;
    [HideInInspector]
    public List<BeliefTreeLeaf> leavesWaitingForAcquisition = new List<BeliefTreeLeaf>();
    /// <summary>
    /// Built on first read and cached. Slots that are null or lack a BeliefTreeLeaf are skipped, so
    /// indexes here can differ from slot indexes.
    /// </summary>
    public BeliefTreeLeaf[] leaves
    {
        get
        {
            if (_leaves != null)
                return _leaves;

            var list = new List<BeliefTreeLeaf>();

            for (var i = 0; i < slots.Length; i++)
            {
                if (slots[i] != null)
                {
                    BeliefTreeLeaf leaf = slots[i].GetComponent<BeliefTreeLeaf>();

                    if (leaf != null)
                    {
                        list.Add(leaf);
                    }
                }
            }

            _leaves = list.ToArray();

            return _leaves;
        }
    }

    protected override void onMarked(GameObject go)
    {
        if (go == null)
            return;

        BeliefTreeLeaf leaf = go.GetComponent<BeliefTreeLeaf>();

        // Acquiring needs Confirm pressed in the same frame as the mark; otherwise the leaf is
        // only shown in the inspector below.
        if (leaf != null && ownerPlayerController.inputPlayer.GetButtonDown("Confirm"))
        {
            if (leaf.currentState == BeliefTreeLeaf.LeafState.Unlocked && BeliefsInterface.cachedUnspentDogPoints > 0)
            {
                BeliefsInterface.cachedUnspentDogPoints--;
                leaf.changeLeafState(BeliefTreeLeaf.LeafState.WaitingAcquisitionConfirm);
                leavesWaitingForAcquisition.Add(leaf);

                EvilAudioManager.Self.PlaySFX("GLOBAL", "confirm", EvilAudioManager.LoopType.NoLoop);
            }
            else
            {
                EvilAudioManager.Self.PlaySFX("GLOBAL", "failed", EvilAudioManager.LoopType.NoLoop);
            }
        }

        if (leaf != null)
        {
            selected(leaf);
        }
    }

    protected override void onHover(GameObject go)
    {
        if (go == null)
            return;

        BeliefTreeLeaf leaf = go.GetComponent<BeliefTreeLeaf>();

        if (leaf != null)
        {
            selected(leaf);
        }
    }
    
    /// <summary>
    /// The empty override means the base implementation is not run for this panel.
    /// </summary>
    public override void updateSelectionMarker()
    {
    }

    public void init(PlayerController _ownerPlayer, BeliefTree savedTree)
    {
        initializePanel(_ownerPlayer);

        for (int i = 0; i < leaves.Length; i++)
        {
            leaves[i].init();

            // Saved states are matched by index, so saved entry i sets the state of the i-th
            // cached leaf.
            if (savedTree.leaves != null)
            {
                leaves[i].savedState = savedTree.leaves[i].state;
            }
            else
            {
                leaves[i].savedState = leaves[i].defaultState;
            }

            leaves[i].changeLeafState(leaves[i].savedState, false);

            leaves[i].GetComponent<SimpleGameMenuButtonBehaviour>().setOnClick((GameObject sender) =>
            {
                BeliefTreeLeaf leafObject = sender.GetComponent<BeliefTreeLeaf>();

                // Unlike onMarked, a click on a waiting leaf undoes the pending acquisition
                // through BeliefsInterface.
                if (leafObject.currentState == BeliefTreeLeaf.LeafState.WaitingAcquisitionConfirm)
                {
                    EvilAudioManager.Self.PlaySFX("GLOBAL", "cancel", EvilAudioManager.LoopType.NoLoop);

                    BeliefsInterface.revertPointsFromLeaf(leafObject);
                }
                else if (leafObject.currentState == BeliefTreeLeaf.LeafState.Unlocked && BeliefsInterface.cachedUnspentDogPoints > 0)
                {
                    BeliefsInterface.cachedUnspentDogPoints--;
                    leafObject.changeLeafState(BeliefTreeLeaf.LeafState.WaitingAcquisitionConfirm);
                    leavesWaitingForAcquisition.Add(leafObject);

                    EvilAudioManager.Self.PlaySFX("GLOBAL", "confirm", EvilAudioManager.LoopType.NoLoop);
                }
                else
                {
                    EvilAudioManager.Self.PlaySFX("GLOBAL", "failed", EvilAudioManager.LoopType.NoLoop);
                }
            });

            leaves[i].myTreePanel = this;
        }
    }
    
    public void OnDestroy()
    {
    }

    public void setMoveSource(string container, int slot)
    {
        updateSelection();
    }

    private void selected(BeliefTreeLeaf leaf)
    {
        inspectorGui.toggleLeafInspector(true, leaf);
    }
}
