/*
 * Singleton component that holds character texture presets and puppet types set in the inspector.
 * Awake publishes the instance through Self and indexes the presets by name.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterPresetManager : MonoBehaviour{	
	protected static CharacterPresetManager _self;
	public static CharacterPresetManager Self{
		get{
			return _self;
		}
	}

	[System.Serializable]
	public class PuppetTypes
	{
		public string puppetID;
		public string puppetComponents;
	}

	[System.Serializable]
	public class Preset
	{
		public string name;
		public string puppetTypeReference;
		public Texture head;
		public Texture headNpc;
		public Texture chest;
		public Texture hand;
		public Texture hat;
		public Texture item;
		public Texture offhand;
		public Texture pants;
		public Texture tail;
		public Texture body;
		public Texture bodyFace;
		public Texture legs;
		public Texture wheels;
		public Texture carapace;
		public Texture mane;
		public Texture ground_effect_cycle;
		public Texture ground_effect_plane;
		public Texture mole_body;
		public Texture mole_face;
		public Texture wings;
		public Texture talons;
	}
	public List<PuppetTypes> typesOfPuppets;
	public List<Preset> presets;

	Dictionary<string, Preset> _presets = new Dictionary<string, Preset>();

	/// <summary>
	/// Dictionary.Add throws on a duplicate preset name, so names in the list must be unique.
	/// Presets added later through addPresetOfName go only into the list, not into this index.
	/// </summary>
	void Awake(){
		_self = this;
		for (int i = 0; i < presets.Count; ++i) {
			_presets.Add (presets[i].name, presets [i]);
		}
	}

	public Preset getPreset(string name){
		return _presets [name];
	}
	
	/// <summary>
	/// Scans the list linearly, so it also finds presets added after Awake; it returns the first
	/// match or null.
	/// </summary>
	public Preset lookForPresetOfName(string name){
		foreach (Preset p in presets) {
			if (p.name == name)
				return p;
		}
		return null;
	}
	
	public Preset addPresetOfName(string name){
		Preset res = new Preset ();
		presets.Add (res);
		res.name = name;
		return res;
	}
}
