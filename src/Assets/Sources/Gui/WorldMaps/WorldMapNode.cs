/*
 * A map node whose id is its level, or the alternate level once a profile flag is set. It is
 * unlocked when every required level and flag in its level group holds. At play time it shows a
 * LOCKED child and pulses its icon's bloom while selected. In the editor it drops links that no
 * longer reference it.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class WorldMapNode : MonoBehaviour
{
	public enum GameplayType
	{
		challenge,
		arena,
		campaign,
	}
	public List<WorldMapLink> links;
	
	public string level;
	
	public string alternateBooleanId;
	public string alternateLevel;
	
	public bool forceUnlock;
	
	public string id
	{
		get
		{
			// The alternate id applies only when alternateBooleanId is non-empty and its profile
			// flag is true.
			if (!StringExt.IsNullOrEmpty(alternateBooleanId) && TorletraProfileSavegame.GetBool(alternateBooleanId))
			{
				return alternateLevel;
			}
			return level;
		}
	}
	
	Material iconMaterial;
	
	public bool selected;
	
	public bool unlocked
	{
		get
		{
			// forceUnlock bypasses all requirements.
			if (forceUnlock) return true;
			bool unlocked = true;
			
			try
			{
				
				if (TORLETRALevels.levelGroupDefinitions[id].unlockLevelsRequirement != null)
				{
					foreach (string str in TORLETRALevels.levelGroupDefinitions[id].unlockLevelsRequirement)
					{
						if (!TorletraProfileSavegame.getLevelUnlocked(str))
						{
							unlocked = false;
							break;
						}
					}
				}
				
				if (TORLETRALevels.levelGroupDefinitions[id].unlockBoolsRequirement != null)
				{
					foreach (string str in TORLETRALevels.levelGroupDefinitions[id].unlockBoolsRequirement)
					{
						if (!TorletraProfileSavegame.GetBool(str))
						{
							unlocked = false;
							break;
						}
					}
				}
			}
			catch
			{
				Debug.LogError("level group not found "+id);
			}
			return unlocked;
		}
	}
	
	void Start()
	{
		if (!Application.isPlaying) return;
		// Runs only in play mode. The icon material is a per-node instance, so changing its bloom
		// does not affect other nodes.
		transform.FindChild("LOCKED").gameObject.SetActive(!unlocked);
		if (!Application.isPlaying) return;
		iconMaterial = transform.FindChild("icon").GetComponent<MeshRenderer>().material;
	}
	
    // Update is called once per frame
    void Update()
	{
		if (Application.isEditor)
		{
			for (int i=0; i<links.Count; i++)
			{
				// Removing an entry shifts the rest down, so i is decremented to recheck the same
				// index.
				if (links[i]==null || (links[i].nodeA!=this && links[i].nodeB!=this))
				{
					links.RemoveAt(i);
					i--;
				}
			}			
		}
		else
		{
			float mul = 0;
			float currentMul = iconMaterial.GetFloat("_BloomMUL");
			if (selected)
			{
				// While selected, the target swings between 0 and 0.5 four radians per second.
				// MoveTowards limits the change to 2 per second, so deselecting fades the bloom
				// out.
				mul = ((Mathf.Sin(Time.time*4)+1)/2)*0.5f;
			}
			else
			{
				mul = 0;
			}
			iconMaterial.SetFloat("_BloomMUL", Mathf.MoveTowards(currentMul, mul, Time.deltaTime*2));
		}
    }
}
