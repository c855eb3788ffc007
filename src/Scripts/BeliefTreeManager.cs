/*
 * Static helpers for belief trees: the respec cost, tree objects built from unlock flags, and a
 * shared perk list that is built lazily. The list starts with a master perk, into which every
 * acquired "beliefDot_" perk from the saved trees is summed. Other acquired perks are added as
 * separate entries. addRuntimePerk adds a newly bought perk and applies any non-dot perk to each
 * playing player. clearSavedBeliefPerks drops the list so the next access rebuilds it from the
 * save.
 */
using UnityEngine;
using System.Collections.Generic;

public class BeliefTreeManager
{
	public enum Belief { BELIEF_CARAVAN, BELIEF_VAGABONDS, BELIEF_MARKSMEN, BELIEF_PEAKS, BELIEF_ANATOMISTS, BELIEF_TESLA, BELIEF_TREASURES }
	private static Perk masterPerk;

	/// <summary>
	/// For example, level 5 with respecCostPerLevel 100 costs 500.
	/// </summary>
	public static int getRespecCost()
	{
		return TorletraProfileSavegame.getExperienceLevel() * GameOptions.Self.respecCostPerLevel;
	}
	
	/// <summary>
	/// Builds seven trees, one per Belief value, so unlockStatuses needs at least seven entries.
	/// Trees without a flag keep the default currentTreeState.
	/// </summary>
	public static BeliefTree[] initBeliefs(bool[] unlockStatuses)
	{
		BeliefTree[] beliefTrees = new BeliefTree[7];
		for(int i = 0; i < beliefTrees.Length; i++)
		{
			beliefTrees[i] = new BeliefTree();
			if(unlockStatuses[i])
			{
				beliefTrees[i].currentTreeState = BeliefTreeState.Known;
			}
		}
		return beliefTrees;
	}
	
	public static void unlockTree(int treeNumber)
	{
		TorletraProfileSavegame.setBeliefUnlockStatus(true, treeNumber);
	}
	
	private static void buildSavedBeliefPerks()
	{
		allPlayersBeliefPerks = new List<Perk>();
		masterPerk = new Perk("masterBeliefPerk", string.Empty);
		masterPerk.mode = PerkMode.permanent;
		
		masterPerk.perkUnique = true;
		masterPerk.perkNotified = false;
		masterPerk.perkIcons = string.Empty;
		masterPerk.perkPhase = 1;
		
		allPlayersBeliefPerks.Add(masterPerk);
		
		// Any exception while reading the saved trees or resolving perks resets beliefs through
		// the profile save. The list keeps whatever was added before the failure.
		try
		{
			for(int i = 0; i < savedBeliefTrees.Length; i ++)
			{
				if(savedBeliefTrees[i].leaves == null)
				{
					continue;
				}
				
				for(int j = 0; j < savedBeliefTrees[i].leaves.Length; j ++)
				{
					if(savedBeliefTrees[i].leaves[j] == null)
					{
						continue;
					}
					if(savedBeliefTrees[i].leaves[j].state == BeliefTreeLeaf.LeafState.Acquired)
					{
						addPerkToSharedBeliefPerks(savedBeliefTrees[i].leaves[j].perk);
					}
				}
			}
		}
		catch
		{
			TorletraProfileSavegame.resetBeliefsAndPoints(true, null, false);
		}
	}
	
	private static Perk addPerkToSharedBeliefPerks(string perk)
	{
		// "beliefDot_" perks are summed into masterPerk and every player's perks are recalculated.
		// Null is returned so the caller does not apply them separately. Any other name is fetched
		// from PerkFactory and returned.
		if(!perk.StartsWith("beliefDot_"))
		{
			Perk p = PerkFactory.Self.getPerk(perk);
			allPlayersBeliefPerks.Add(p);
			return p;
		}
		Perk specialPerk = PerkFactory.perksRepository[perk];
		masterPerk.hijackWholePerkAndSum(specialPerk);
		
		foreach(GamePlayManager.PlayerEntity pe in GamePlayManager.Self.playingPlayers)
		{
			pe.playerController.connector.gameUnit.rpgUnit.recalcPerks(false);
		}
		
		return null;
	}
	
	public static void clearSavedBeliefPerks()
	{
		allPlayersBeliefPerks = null;
	}
	
	//this adds perks to the shared perks for all players for when a new belief purchased is applied to the game.
	public static void addRuntimePerk(string perkName)
	{
		// Makes sure masterPerk and the list exist before adding, because
		// addPerkToSharedBeliefPerks writes into both.
		if(allPlayersBeliefPerks == null)
		{
			buildSavedBeliefPerks();
		}
		Perk p = addPerkToSharedBeliefPerks(perkName);
		if(p != null)
		{
			foreach(GamePlayManager.PlayerEntity pe in GamePlayManager.Self.playingPlayers)
			{
				pe.playerController.applyBeliefsPerk(p);
			}
		}
	}
	
	public static List<Perk> getSavedBeliefPerks()
	{
		if(allPlayersBeliefPerks == null)
		{
			buildSavedBeliefPerks();
		}
		return allPlayersBeliefPerks;
		
		
	}
	
	private static List<Perk> allPlayersBeliefPerks = null;

	public static BeliefTree[] savedBeliefTrees
	{
		// Read from the profile save on every access, with no caching here.
		get
		{
			return TorletraProfileSavegame.getSavedBeliefTrees();
		}
	}
}
