/*
 * Fills a grid of labels with a game unit's stats as laid out by a named stat sheet. Awake
 * resolves labels[group][slot] from child objects named by index, where each slot holds its own
 * UILabel and optionally a child named value. fillStatSheet then pairs the sheet's groups and
 * mappers with those slots by position, reads each stat from the unit and formats it by the
 * mapper's format code. Awake must run first, and groupsSizes must be at least as large as the
 * sheet's groups.
 */
using UnityEngine;

using System.Linq;

public class StatsheetGui : MonoBehaviour
{
	#region Enums
	public enum CasePolicy
	{
		None,
		FirstUpper,
		AllUpper,
	}
	#endregion

	#region Vars
	/// <summary>
	/// labels[g][s][0] is the slot's main label, and [1] is its value label, or null when the slot
	/// has no value child.
	/// </summary>
	public UILabel[][][] labels;
	public int[] groupsSizes;
	public bool colorPriority;
	public CasePolicy casePolicy = CasePolicy.None;
	#endregion

	#region Veins
	void Awake()
	{
		// Groups are children named 0, 1, 2 and so on, and slots inside group g are children named
		// 0 to groupsSizes[g]-1. A missing group or slot only logs an error and leaves its entry
		// null.
		labels = new UILabel[groupsSizes.Length][][];
		Transform[] groupTransforms = UtilityMethods.getOnlyDirectChildren( this.transform );
		for( int i = 0; i < groupsSizes.Length; i++ )
		{
			labels[i] = new UILabel[groupsSizes[i]][];

			bool found = false;
			foreach( Transform g in groupTransforms )
			{
				if( g.name == i.ToString() )
				{
					Transform[] slotTransforms = UtilityMethods.getOnlyDirectChildren( g );
					for( int j = 0; j < groupsSizes[i]; j++ )
					{
						bool slotFound = false;
						foreach( Transform s in slotTransforms )
						{
							if( s.name == j.ToString() )
							{

								labels[i][j] = new UILabel[2];

								labels[i][j][0] = s.GetComponent<UILabel>();

								Transform[] valueTransforms = UtilityMethods.getOnlyDirectChildren( s );
								foreach( Transform v in valueTransforms )
								{									
									// Matched case-insensitively, so Value or VALUE also work.
									if( v.name.ToLower() == "value" )
									{										
										labels[i][j][1] = v.GetComponent<UILabel>();
									}
								}

								slotFound  = true;
								break;
							}
						}

						if( !slotFound )
							Debug.LogError( "Missing stat structure in Stat Sheet Gui" );
					}

					found  = true;
					break;
				}
			}

			if( !found )
				Debug.LogError( "Missing group structure in Stat Sheet Gui" );

		}
	}
	#endregion


	public void fillStatSheet( string type, GameUnit gu, bool iconsOnly, bool applyStatNamesToGameObjects = false )
	{
		StatSheet ss = StatSheetManager.Self.getStatSheet( type );
		// Sheet groups are taken in the dictionary's Values order and matched to label group i by
		// position.
		StatSheetGroup[] groups = ss.groups.Values.ToArray();
		for( int i = 0; i < groups.Length; i ++ )
		{
			StatMapper[] mappers = groups[i].mappers.ToArray();

			for( int j = 0; j < mappers.Length; j++ )
			{
				string statName = string.Empty;
				// A slot without a value label gets the whole line in one label; otherwise the
				// name and the value go to separate labels.
				if( labels[i][j][1] == null )
				{
					labels[i][j][0].text = outputStatLine( mappers[j], gu, iconsOnly, j, out statName );
					labels[i][j][0].color = Color.white;

					if( colorPriority )
					{
						if( j != 0 )
						{
							// With colorPriority, every row but the first is dimmed to 90%;
							// multiplying Color.white also sets alpha to 0.9.
							labels[i][j][0].color =  Color.white * 0.9f;
						}
					}
				}
				else
				{
					string value;
					labels[i][j][0].text = outputStatLineSplitted( mappers[j], gu, iconsOnly, j, out value, out statName );
					labels[i][j][0].color = Color.white;
					labels[i][j][1].text = value;
					labels[i][j][1].color = Color.white;

					if( colorPriority )
					{
						if( j != 0 )
						{
							labels[i][j][0].color =  Color.white * 0.9f;
							labels[i][j][1].color =  Color.white * 0.9f;
						}
					}
					

				}

				// Optionally renames the label's GameObject to the stat name, which is the part
				// after the dot in the mapper ID.
				if( applyStatNamesToGameObjects )
				 	labels[i][j][0].gameObject.name = statName;


			}

		}
	}

	string outputStatLine( StatMapper statMapper, GameUnit gu, bool iconsOnly, int place, out string statName )
	{
		string line = string.Empty;


		// Mapper IDs take the form group.stat: the two parts index the unit, and the stat part
		// also keys the catalog for the shown name.
		string[] nameVals = statMapper.ID.Split('.');

		statName = nameVals[1];

		string label = " ";
		// With iconsOnly, the line is just the mapper label, a space and the value; otherwise the
		// localized name sits in between, padded by spaces.
		if( !iconsOnly )
			label += setCase( CatalogManager.Self[ nameVals[1] ], place ) + " ";

		// Formats are i for int, f for float with one decimal (3.14 shows 3.1), b for bool and s
		// for string; any other code leaves the line empty.
		switch( statMapper.format )
		{
			case "i":
				line = statMapper.label + label + gu[ nameVals[0] ][ nameVals[1] ].asInt.ToString();
				break;
				
			case "f":
				line = statMapper.label + label + gu[ nameVals[0] ][ nameVals[1] ].asFloat.ToString( "0.0" );
				break;
				
			case "b":
				line = statMapper.label + label + gu[ nameVals[0] ][ nameVals[1] ].asBool.ToString();
				break;
				
			case "s":
				line = statMapper.label + label + gu[ nameVals[0] ][ nameVals[1] ].asString;
				break;
		}




		return line;
	}

	/// <summary>
	/// Works like outputStatLine but returns only the label part and hands the formatted value back
	/// separately.
	/// </summary>
	string outputStatLineSplitted( StatMapper statMapper, GameUnit gu, bool iconsOnly, int place, out string value, out string statName )
	{
		string line = string.Empty;
		value = string.Empty;

		string[] nameVals = statMapper.ID.Split('.');

		statName = nameVals[1];

		string label = " ";
		if( !iconsOnly )
			label += setCase( CatalogManager.Self[ nameVals[1] ], place ) + " ";

		switch( statMapper.format )
		{
			case "i":
				value = gu[ nameVals[0] ][ nameVals[1] ].asInt.ToString();
				line = statMapper.label + label;
				break;
				
			case "f":
				value = gu[ nameVals[0] ][ nameVals[1] ].asFloat.ToString( "0.0" );
				line = statMapper.label + label;
				break;
				
			case "b":
				value = gu[ nameVals[0] ][ nameVals[1] ].asBool.ToString();
				line = statMapper.label + label;
				break;
				
			case "s":
				value = gu[ nameVals[0] ][ nameVals[1] ].asString;
				line = statMapper.label + label;
				break;
		}




		return line;
	}

	/// <summary>
	/// AllUpper uppercases every row, and FirstUpper uppercases the whole text of the first row
	/// only, not just its first letter; None leaves the text unchanged.
	/// </summary>
	string setCase( string input, int place )
	{

		switch( casePolicy )
		{
			case CasePolicy.AllUpper:
				return input.ToUpper();

			case CasePolicy.FirstUpper:
				if( place == 0 )
				{
					return input.ToUpper();
				}
				else
					return input;
		}

		return input;

	}

		
}
