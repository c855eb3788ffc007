/*
 * Keeps a grid of perk icon sprites in step with the player's perks. addedPerk creates one sprite
 * per comma-separated icon name, skipping gearPerk, and removedPerk destroys them; both recompute
 * the cell width from the live icon count. Unique perks are counted instead of duplicated, so only
 * their first add and last remove touch the icons. The static helpers build a bracketed icon
 * string from a perk or its name.
 */
using UnityEngine;
using System.Collections.Generic;

public class PerkBarManager : MonoBehaviour {
	public AnimationCurve 	iconCompressionCurve;

	public UIGrid			perkGrid;

	int						numberOfActiveIcons;

	int						maxGridSpacing = 44;
	int						minGridSpacing = 15;

	int						spriteNumberForMaxSpacing = 7;
	int						spriteNumberForMinSpacing = 22;
	
	Dictionary<Perk, GameObject[]> 	perkIcons = new Dictionary<Perk, GameObject[]>();
	
	/// <summary>
	/// Holds how many times each unique perk is currently held.
	/// </summary>
	Dictionary<Perk, int> 	uniquePerksMultiplicities = new Dictionary<Perk, int>();
	
	public void addedPerk( string iconsNames, Perk perk ) {
		if ( perk.perkUnique ) {
			if ( uniquePerksMultiplicities.ContainsKey( perk ) ) {
				uniquePerksMultiplicities[ perk ]++;
				return;
			} else {
				uniquePerksMultiplicities.Add( perk, 1 );
			}
		}
		List<GameObject> iconsGameObjects = new List<GameObject>();
		string[] icons = iconsNames.Split( new string[] { "," }, System.StringSplitOptions.None );
		foreach ( string iconName in icons ) {
			if ( iconName == "gearPerk" )
				continue;
			
			numberOfActiveIcons++;
			
			GameObject tempObj = NGUITools.AddChild( perkGrid.gameObject, (GameObject)Resources.Load( "Gui/PerkSprite" ) );
			tempObj.GetComponent<UISprite>().spriteName = iconName;
			tempObj.name = iconName;
			iconsGameObjects.Add( tempObj );
		}

		this.perkIcons.Add( perk, iconsGameObjects.ToArray() );
		reorderIcons();
	}
	
	public void removedPerk( string iconsNames, Perk perk ) {
		if ( perk.perkUnique ) {
			if ( uniquePerksMultiplicities[ perk ] > 1 ) {
				uniquePerksMultiplicities[ perk ]--;
				return;
			} else {
				uniquePerksMultiplicities.Remove( perk );
			}
		}
		
		// Decrements once per stored icon, which matches add because gearPerk entries were never
		// stored or counted.
		foreach ( GameObject icon in perkIcons[ perk ] ) {
			numberOfActiveIcons--;
			
			NGUITools.Destroy( icon );
		}
		perkIcons.Remove( perk );
		reorderIcons();
	}
	
	void reorderIcons() {
		// Maps the icon count from 22 (0) to 7 (1), clamped, shapes it by the curve and then
		// spreads it from 15 to 44 pixels. With a linear curve, 7 or fewer icons give 44, 22 or
		// more give 15, and 14.5 gives 29.
		perkGrid.cellWidth = Mathf.FloorToInt( Mathf.Lerp( (float)minGridSpacing, (float)maxGridSpacing, iconCompressionCurve.Evaluate( Mathf.InverseLerp( spriteNumberForMinSpacing, spriteNumberForMaxSpacing, (float)numberOfActiveIcons ) ) ) );
		perkGrid.Reposition();
	}
	
	public static string getPerkIconsString( string perkName, bool ignoreGearPerks = true ) {
		if ( perkName.IsNullOrEmpty() )
			return string.Empty;
		
		return getPerkIconsString( PerkFactory.Self.getPerk( perkName ), ignoreGearPerks );
	}
	
	public static string getPerkIconsString( Perk perk, bool ignoreGearPerks = true ) {
		if ( perk == null )
			return string.Empty;
		string content = string.Empty;
		if ( !perk.perkIcons.IsNullOrEmpty() ) {
			// For example, "fire,gearPerk,,ice" gives "[fire][ice]", or "[fire][gearPerk][ice]"
			// when ignoreGearPerks is false.
			string[] icons = perk.perkIcons.Split( new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries );
			for ( int i = 0; i < icons.Length; i++ ) {
				if ( ignoreGearPerks && icons[ i ] == "gearPerk" )
					continue;
				content += "[" + icons[ i ] + "]";
			}
		}
		return content;
	}
}
