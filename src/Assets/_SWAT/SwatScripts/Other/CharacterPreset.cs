/*
 * Dresses a pooled character by writing textures from a main preset and from layered equipment
 * presets into each body part's material. It also fades the colour of those materials for a fog
 * effect. Start runs once: it hooks the pool's activation and deactivation events, makes each
 * bound renderer own its material, and caches those materials in a fixed 24-slot array. refresh
 * resolves the main preset from the game unit and applies it, clearing any part the preset leaves
 * unset. It then overlays every equipment preset and reassigns each material's shader. Update
 * fades the alpha of the cached materials after enableFog or disableFog records a change time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterPreset : MonoBehaviour {

	/// <summary>
	/// Holds the extra presets layered over the main preset, keyed by id; any add or remove raises
	/// onChange, which the owning component wires to refresh.
	/// </summary>
	public class Equipment
	{
		public delegate void OnChange();
		public event OnChange onChange;
		public Dictionary<string,CharacterPresetManager.Preset> equipmentPresets =new Dictionary<string, CharacterPresetManager.Preset>();

		public void add(string id, CharacterPresetManager.Preset p)
		{
			// A duplicate id keeps the first preset, but onChange still fires, so a refresh runs
			// anyway.
			if (!equipmentPresets.ContainsKey(id))
			{
				equipmentPresets.Add(id, p);
			}
			if (onChange != null)
				onChange.Invoke();
		}

		public void remove(string id)
		{
			// Removing an id that is absent is a no-op for the dictionary, yet the event still
			// fires.
			equipmentPresets.Remove(id);
			if (onChange != null)
				onChange.Invoke();
		}
	}

	/// <summary>
	/// Each component builds its own 1x1 transparent texture in Start and destroys it in OnDestroy;
	/// it stands in for any part the main preset leaves unset.
	/// </summary>
	private Texture2D clearTexture=null;
	public bool ___childs;
	/// <summary>
	/// Renderer slots are filled in the Inspector or by Autobind; every method skips a slot that is
	/// null.
	/// </summary>
	public SkinnedMeshRenderer head=null;
	public SkinnedMeshRenderer headNpc = null;
	public SkinnedMeshRenderer chest=null;
	public SkinnedMeshRenderer handL=null;
	public SkinnedMeshRenderer handR=null;
	public SkinnedMeshRenderer hat=null;
	public SkinnedMeshRenderer item=null;
	public SkinnedMeshRenderer offhand=null;
	public SkinnedMeshRenderer pants=null;
	public SkinnedMeshRenderer tail=null;
	public SkinnedMeshRenderer legs = null;
	public SkinnedMeshRenderer wheels = null;
	public SkinnedMeshRenderer carapace = null;

	public SkinnedMeshRenderer body = null;
	public SkinnedMeshRenderer bodyFace = null;
	public SkinnedMeshRenderer mane = null;
	public SkinnedMeshRenderer ground_effect_cycle = null;
	public SkinnedMeshRenderer ground_effect_plane = null;

	public SkinnedMeshRenderer mole_body = null;
	public SkinnedMeshRenderer mole_face = null;

	public SkinnedMeshRenderer wings = null;
	public SkinnedMeshRenderer talons = null;

	Animator anim;
	/// <summary>
	/// Slots 0 to 23 are fixed per part; body and bodyFace take two slots each (13-14 and 15-16).
	/// The array stays null until Start runs.
	/// </summary>
	Material[] materials;

	bool _init = false;
	[HideInInspector]
	string _preset = null;
	public string preset
	{
		set
		{
			// A new non-null id runs Start, which does nothing once initialised, and then refresh.
			// Null or an unchanged id is only stored.
			if (_preset != value && value!=null)
			{
				_preset = value;
				Start();
				refresh();
			}
			else
			{
				_preset = value;
			}
		}
		get
		{
			return _preset;
		}
	}

	public CharacterPresetManager.Preset mainPreset
	{
		get
		{
			// Assigning the property here re-enters refresh when the stored id differs. Example:
			// after setPreset stores the unit id, the first refresh stores the preset string,
			// which runs a nested refresh. That inner call finds the same string, so it goes no
			// deeper.
			preset=GetComponent<GameUnitConnector>()["Fixed"]["characterPreset"].asString;
			if (preset.IsNullOrEmpty())
			{
				Debug.LogError("New preset not set for game unit " + GetComponent<GameUnitConnector>().gameUnit.gameUnitID);
			}
			return CharacterPresetManager.Self.getPreset(preset);
		}
	}
	Equipment _equipment = null;
	[HideInInspector]
	public Equipment equipment
	{
		set
		{
			if (_equipment != null)
			{
				_equipment.onChange -= refresh;
			}
			_equipment = value;
			if (_equipment != null)
			{
				_equipment.onChange += refresh;
			}
		}
		get
		{
			return _equipment;
		}
	}

	public void disableItemsForDialog()
	{
		// Expects both item and offhand to be bound.
		item.enabled = false;
		offhand.enabled = false;
	}
	
	/// <summary>
	/// Called by the pool when the object is taken for use; the preset is assigned one frame later
	/// through the coroutine.
	/// </summary>
	void onObjectActivated(PooledObjectControllerBehaviour myself)
	{
		StartCoroutine(setPreset());
	}

	IEnumerator setPreset()
	{
		// Waits one frame before reading the game unit id.
		yield return null;
		preset = GetComponent<GameUnitConnector>().gameUnit.gameUnitID;
	}


	void onObjectDeactivated(PooledObjectControllerBehaviour myself)
	{
		// Null takes the setter's plain-store branch, so no refresh runs. The fresh empty holder
		// drops the previous equipment's subscription through the equipment setter.
		preset = null;
		equipment=new Equipment();
	}

	public void Start () 
	{
		// Guards against repeat calls from the preset setter, so event handlers are hooked only
		// once.
		if (_init)
			return;

		var pooledObject = GetComponent<PooledObjectControllerBehaviour>();
		pooledObject.onActivation += onObjectActivated;
		pooledObject.onDeactivation += onObjectDeactivated;

		anim = GetComponent<Animator>();

			// The setter subscribes refresh to this holder.
			equipment = new Equipment();
		
		_init = true;

		if (clearTexture == null)
		{
			// One fully transparent pixel, repeated across the mesh's UVs, so a cleared part
			// renders nothing opaque.
			clearTexture = new Texture2D(1, 1);
			clearTexture.SetPixel(0, 0, Color.clear);
			clearTexture.Apply();
			clearTexture.wrapMode = TextureWrapMode.Repeat;
			clearTexture.Apply();
			clearTexture.name = "clear";
		}

		materials = new Material[24];
		if (head != null)
		{
			// Reading material gives this renderer its own copy, and assigning it back makes
			// sharedMaterial that copy. Later sharedMaterial edits then affect only this
			// character.
			head.material=head.material;
			materials[0] = head.sharedMaterial;
		}
		if (headNpc != null)
		{
			headNpc.material = headNpc.material;
			materials[1] = headNpc.sharedMaterial;
		}
		if (chest != null)
		{
			chest.material = chest.material;
			materials[2] = chest.sharedMaterial;
		}
		if (handL != null)
		{
			handL.material = handL.material;
			materials[3] = handL.sharedMaterial;
		}
		if (handR != null)
		{
			handR.material = handR.material;
			materials[4] = handR.sharedMaterial;
		}
		if (hat != null)
		{
			hat.material = hat.material;
			materials[5] = hat.sharedMaterial;
		}
		if (item != null)
		{
			item.material = item.material;
			materials[6] = item.sharedMaterial;
		}
		if (offhand != null)
		{
			offhand.material = offhand.material;
			materials[7] = offhand.sharedMaterial;
		}
		if (pants != null)
		{
			pants.material = pants.material;
			materials[8] = pants.sharedMaterial;
		}
		if (tail != null)
		{
			tail.material = tail.material;
			materials[9] = tail.sharedMaterial;
		}
		if (legs != null)
		{
			legs.material = legs.material;
			materials[10] = legs.sharedMaterial;
		}
		if (wheels != null)
		{
			wheels.material = wheels.material;
			materials[11] = wheels.sharedMaterial;
		}
		if (carapace != null)
		{
			carapace.material = carapace.material;
			materials[12] = carapace.sharedMaterial;
		}
		if (body != null)
		{
			// Same instancing for every material in the array. Slots 13 and 14 assume the body has
			// at least two materials; bodyFace below makes the same assumption.
			var m=body.materials;
			body.materials = m;
			materials[13] = body.sharedMaterials[0];
			materials[14] = body.sharedMaterials[1];
		}
		if (bodyFace != null)
		{
			var m = bodyFace.materials;
			bodyFace.materials = m;
			materials[15] = bodyFace.sharedMaterials[0];
			materials[16] = bodyFace.sharedMaterials[1];
		}
		if (mane != null)
		{
			mane.material = mane.material;
			materials[17] = mane.sharedMaterial;
		}
		if (ground_effect_cycle != null)
		{
			ground_effect_cycle.material = ground_effect_cycle.material;
			materials[18] = ground_effect_cycle.sharedMaterial;
		}
		if (ground_effect_plane != null)
		{
			ground_effect_plane.material = ground_effect_plane.material;
			materials[19] = ground_effect_plane.sharedMaterial;
		}
		if (mole_body != null)
		{
			mole_body.material = mole_body.material;
			materials[20] = mole_body.sharedMaterial;
		}
		if (mole_face != null)
		{
			mole_face.material = mole_face.material;
			materials[21] = mole_face.sharedMaterial;
		}
		if (wings != null)
		{
			wings.material = wings.material;
			materials[22] = wings.sharedMaterial;
		}
		if (talons != null)
		{
			talons.material = talons.material;
			materials[23] = talons.sharedMaterial;
		}
		// If fog is active when Start runs, every cached material starts opaque black.
		if (!fogLifted)
			foreach (Material m in materials)
			{
				if (m != null)
					m.color = new Color(0f, 0f, 0f, 1f);
			}
		refresh();
	}

	/// <summary>
	/// Time on EvilTimer.timers[0] when fog last toggled; Update measures its fade from here.
	/// </summary>
	float lastFogChange=0f;

	public void enableFog()
	{
		// Repeated calls while fog is already on do not restart the fade.
		if (!fogLifted)
			return;
		fogLifted = false;
		lastFogChange = EvilTimer.timers[0].time;
	}

	public void disableFog()
	{
		if (fogLifted)
			return;
		fogLifted = true;
		lastFogChange = EvilTimer.timers[0].time;
	}

	/// <summary>
	/// Fog starts lifted; a full fade takes fadeTime seconds of EvilTimer.timers[0] time.
	/// </summary>
	bool fogLifted = true;
	float fadeTime = 0.25f;
	void Update()
	{
		// x is fade progress. Example: 0.125 s after disableFog, x = 0.5, giving alpha 0.5. Writes
		// continue until x reaches 1.5, that is 0.375 s. On those last frames alpha runs past 0 or
		// 1 by up to 0.5.
		float x=(EvilTimer.timers[0].time - lastFogChange) / fadeTime;
		if (x<=1.5f)
		{ 
			foreach (Material m in materials)
			{
				if (m == null)
					continue;
				Color col=m.color;
				// Only alpha changes; the colour stays black. Lifting fades from 1 toward 0, and
				// fogging fades from 0 toward 1.
				if (fogLifted)
					col = new Color(0f, 0f, 0f, 1f - x);
				else
					col = new Color(0f, 0f, 0f, x);
				m.color = col;
			}
		}
	}

	void OnDestroy()
	{
		// Unhooks refresh so the holder's event no longer references this component.
		if (equipment != null)
			equipment.onChange -= refresh;
		if (clearTexture != null)
			Destroy(clearTexture);
	}

	/// <summary>
	/// The main preset goes first, with fill on, so parts it leaves unset are cleared. Equipment
	/// presets then override only the parts they set, in dictionary enumeration order. A later
	/// entry that sets the same part wins.
	/// </summary>
	public void refresh()
	{
		var p = mainPreset;

		applyPreset(p, true);

		if (equipment != null)
		foreach (var k in equipment.equipmentPresets.Keys)
		{
			applyPreset(equipment.equipmentPresets[k], false);
		}

		// Reassigns every bound material's shader to itself. For body and bodyFace this covers all
		// materials on the renderer, not only the two cached slots.
		Shader s=null;

		if (head != null)
		{
			s = head.sharedMaterial.shader;
			head.sharedMaterial.shader=null;
			head.sharedMaterial.shader = s;
		}
		if (headNpc != null)
		{
			s = headNpc.sharedMaterial.shader;
			headNpc.sharedMaterial.shader = null;
			headNpc.sharedMaterial.shader = s;
		}
		if (chest != null)
		{
			s = chest.sharedMaterial.shader;
			chest.sharedMaterial.shader = null;
			chest.sharedMaterial.shader = s;
		}
		if (handL != null)
		{
			s = handL.sharedMaterial.shader;
			handL.sharedMaterial.shader = null;
			handL.sharedMaterial.shader = s;
		}
		if (handR != null)
		{
			s = handR.sharedMaterial.shader;
			handR.sharedMaterial.shader = null;
			handR.sharedMaterial.shader = s;
		}
		if (hat != null)
		{
			s = hat.sharedMaterial.shader;
			hat.sharedMaterial.shader = null;
			hat.sharedMaterial.shader = s;
		}
		if (item != null)
		{
			s = item.sharedMaterial.shader;
			item.sharedMaterial.shader = null;
			item.sharedMaterial.shader = s;
		}
		if (offhand != null)
		{
			s = offhand.sharedMaterial.shader;
			offhand.sharedMaterial.shader = null;
			offhand.sharedMaterial.shader = s;
		}
		if (pants != null)
		{
			s = pants.sharedMaterial.shader;
			pants.sharedMaterial.shader = null;
			pants.sharedMaterial.shader = s;
		}
		if (tail != null)
		{
			s = tail.sharedMaterial.shader;
			tail.sharedMaterial.shader = null;
			tail.sharedMaterial.shader = s;
		}
		if (legs != null)
		{
			s = legs.sharedMaterial.shader;
			legs.sharedMaterial.shader = null;
			legs.sharedMaterial.shader = s;
		}
		if (wheels != null)
		{
			s = wheels.sharedMaterial.shader;
			wheels.sharedMaterial.shader = null;
			wheels.sharedMaterial.shader = s;
		}
		if (carapace != null)
		{
			s = carapace.sharedMaterial.shader;
			carapace.sharedMaterial.shader = null;
			carapace.sharedMaterial.shader = s;
		}
		if (mane != null)
		{
			s = mane.sharedMaterial.shader;
			mane.sharedMaterial.shader = null;
			mane.sharedMaterial.shader = s;
		}
		if (body != null)
		{
			var ms = body.sharedMaterials;
			for(int i=0;i<ms.Length;i++)
			{
				s = ms[i].shader;
				ms[i].shader=null;
				ms[i].shader = s;
			}
		}
		if (bodyFace != null)
		{
			var ms = bodyFace.sharedMaterials;
			for (int i = 0; i < ms.Length; i++)
			{
				s = ms[i].shader;
				ms[i].shader = null;
				ms[i].shader = s;
			}
		}
		if (ground_effect_cycle != null)
		{
			s = ground_effect_cycle.sharedMaterial.shader;
			ground_effect_cycle.sharedMaterial.shader = null;
			ground_effect_cycle.sharedMaterial.shader = s;
		}
		if (ground_effect_plane != null)
		{
			s = ground_effect_plane.sharedMaterial.shader;
			ground_effect_plane.sharedMaterial.shader = null;
			ground_effect_plane.sharedMaterial.shader = s;
		}
		if (mole_body != null)
		{
			s = mole_body.sharedMaterial.shader;
			mole_body.sharedMaterial.shader = null;
			mole_body.sharedMaterial.shader = s;
		}
		if (mole_face != null)
		{
			s = mole_face.sharedMaterial.shader;
			mole_face.sharedMaterial.shader = null;
			mole_face.sharedMaterial.shader = s;
		}
		if (wings != null)
		{
			s = wings.sharedMaterial.shader;
			wings.sharedMaterial.shader = null;
			wings.sharedMaterial.shader = s;
		}
		if (talons != null)
		{
			s = talons.sharedMaterial.shader;
			talons.sharedMaterial.shader = null;
			talons.sharedMaterial.shader = s;
		}
	}

	/// <summary>
	/// The equipment holder's onChange event runs refresh after the preset is stored.
	/// </summary>
	public void addEquipmentPreset(string id, CharacterPresetManager.Preset p)
	{
		equipment.add(id, p);
	}

	public void removeEquipmentPreset(string id)
	{
		equipment.remove(id);
	}

	/// <summary>
	/// With fillNotSetTextures true, an unset part receives the transparent texture; with it false,
	/// an unset part keeps its current texture. Only _MainTex is written. handL and handR both take
	/// the preset's hand texture.
	/// </summary>
	void applyPreset(CharacterPresetManager.Preset p, bool fillNotSetTextures)
	{
		if (head != null)
		{
			if (p.head == null)
			{
				if (fillNotSetTextures)
					head.sharedMaterial.SetTexture("_MainTex", clearTexture);
			}
			else
				head.sharedMaterial.SetTexture("_MainTex", p.head);
		}

		if (headNpc != null)
		{
			if (p.headNpc == null)
			{
				if (fillNotSetTextures)
					headNpc.sharedMaterial.SetTexture("_MainTex", clearTexture);
			}
			else
				headNpc.sharedMaterial.SetTexture("_MainTex", p.headNpc);
		}

		if (chest != null)
		{
			if (p.chest == null)
			{
				if (fillNotSetTextures)
					chest.sharedMaterial.SetTexture("_MainTex", clearTexture);
			}
			else
				chest.sharedMaterial.SetTexture("_MainTex", p.chest);
		}

		if (handL != null)
		{
			if (p.hand == null)
			{
				if (fillNotSetTextures)
					handL.sharedMaterial.SetTexture("_MainTex", clearTexture);
			}
			else
				handL.sharedMaterial.SetTexture("_MainTex", p.hand);
		}

		if (handR != null)
		{
			if (p.hand == null)
			{
				if (fillNotSetTextures)
					handR.sharedMaterial.SetTexture("_MainTex", clearTexture);
			}
			else
				handR.sharedMaterial.SetTexture("_MainTex", p.hand);
		}


		if (hat != null)
		{
			if (p.hat == null)
			{
				if (fillNotSetTextures)
					hat.sharedMaterial.SetTexture("_MainTex", clearTexture);
			}
			else
				hat.sharedMaterial.SetTexture("_MainTex", p.hat);
		}

		if (item != null)
		{
			if (p.item == null)
			{
				if (fillNotSetTextures)
					item.sharedMaterial.SetTexture("_MainTex", clearTexture);
			}
			else
				item.sharedMaterial.SetTexture("_MainTex", p.item);
		}
		if (offhand != null)
		{
			if (p.offhand == null)
			{
				if (fillNotSetTextures)
				offhand.sharedMaterial.SetTexture("_MainTex", clearTexture);
			}
			else
				offhand.sharedMaterial.SetTexture("_MainTex", p.offhand);
		}
		if (pants != null)
		{
			if (p.pants == null)
			{
				if (fillNotSetTextures)
					pants.sharedMaterial.SetTexture("_MainTex", clearTexture);
			}
			else
				pants.sharedMaterial.SetTexture("_MainTex", p.pants);
		}

		if (tail != null)
		{
			if (p.tail == null)
			{
				if (fillNotSetTextures)
					tail.sharedMaterial.SetTexture("_MainTex", clearTexture);
			}
			else
				tail.sharedMaterial.SetTexture("_MainTex", p.tail);
		}

		if (legs != null)
		{
			if (p.legs == null)
			{
				if (fillNotSetTextures)
					legs.sharedMaterial.SetTexture("_MainTex", clearTexture);
			}
			else
			{
				legs.sharedMaterial.SetTexture("_MainTex", p.legs);
				// walkType is set only when a legs or wheels texture is applied. Legs set 0 and
				// wheels set 1. If one preset sets both, wheels runs later and leaves 1.
				anim.SetFloat("walkType", 0f);
			}
		}
		if (wheels != null)
		{
			if (p.wheels == null)
			{
				if (fillNotSetTextures)
					wheels.sharedMaterial.SetTexture("_MainTex", clearTexture);
			}
			else
			{
				wheels.sharedMaterial.SetTexture("_MainTex", p.wheels);
				anim.SetFloat("walkType", 1f);
			}
		}
		if (carapace != null)
		{
			if (p.carapace == null)
			{
				if (fillNotSetTextures)
					carapace.sharedMaterial.SetTexture("_MainTex", clearTexture);
			}
			else
				carapace.sharedMaterial.SetTexture("_MainTex", p.carapace);
		}

		if (mane != null)
		{
			if (p.mane == null)
			{
				if (fillNotSetTextures)
					mane.sharedMaterial.SetTexture("_MainTex", clearTexture);
			}
			else
			{
				mane.sharedMaterial.SetTexture("_MainTex", p.mane);
			}
		}

		if (body != null)
		{
			// Only material index 1 receives the texture; index 0 is left untouched. The material
			// array is copied out, edited and assigned back.
			var ms = body.sharedMaterials;
			if (p.body == null)
			{
				if (fillNotSetTextures)
					ms[1].SetTexture("_MainTex", clearTexture);
			}
			else
			{
				ms[1].SetTexture("_MainTex", p.body);
			}
			body.sharedMaterials = ms;
		}
		if (bodyFace != null)
		{
			var ms = bodyFace.sharedMaterials;
			if (p.bodyFace == null)
			{
				if (fillNotSetTextures)
					ms[1].SetTexture("_MainTex", clearTexture);
			}
			else
			{
				ms[1].SetTexture("_MainTex", p.bodyFace);
			}
			bodyFace.sharedMaterials = ms;
		}

		if (ground_effect_cycle != null)
		{
			if (p.ground_effect_cycle == null)
			{
				if (fillNotSetTextures)
					ground_effect_cycle.sharedMaterial.SetTexture("_MainTex", clearTexture);
			}
			else
			{
				ground_effect_cycle.sharedMaterial.SetTexture("_MainTex", p.ground_effect_cycle);
			}
		}

		if (ground_effect_plane != null)
		{
			if (p.ground_effect_plane == null)
			{
				if (fillNotSetTextures)
					ground_effect_plane.sharedMaterial.SetTexture("_MainTex", clearTexture);
			}
			else
			{
				ground_effect_plane.sharedMaterial.SetTexture("_MainTex", p.ground_effect_plane);
			}
		}

		if (mole_body != null)
		{
			if (p.mole_body == null)
			{
				if (fillNotSetTextures)
					mole_body.sharedMaterial.SetTexture("_MainTex", clearTexture);
			}
			else
			{
				mole_body.sharedMaterial.SetTexture("_MainTex", p.mole_body);
			}
		}

		if (mole_face != null)
		{
			if (p.mole_face == null)
			{
				if (fillNotSetTextures)
					mole_face.sharedMaterial.SetTexture("_MainTex", clearTexture);
			}
			else
			{
				mole_face.sharedMaterial.SetTexture("_MainTex", p.mole_face);
			}
		}
		if (wings != null)
		{
			if (p.wings == null)
			{
				if (fillNotSetTextures)
					wings.sharedMaterial.SetTexture("_MainTex", clearTexture);
			}
			else
			{
				wings.sharedMaterial.SetTexture("_MainTex", p.wings);
			}
		}

		if (talons != null)
		{
			if (p.talons == null)
			{
				if (fillNotSetTextures)
					talons.sharedMaterial.SetTexture("_MainTex", clearTexture);
			}
			else
			{
				talons.sharedMaterial.SetTexture("_MainTex", p.talons);
			}
		}
	}

	/// <summary>
	/// Tries each name as a child of this transform in order and returns the renderer on the first
	/// child found. If that child has no SkinnedMeshRenderer, the result is null and later names
	/// are not tried. Returns null when no name matches.
	/// </summary>
	SkinnedMeshRenderer getSkinnedMeshRenderer(params string[] names)
	{
		foreach(string n in names)
		{
			Transform t=transform.FindChild(n);
			if (t == null)
				continue;
			return t.GetComponent<SkinnedMeshRenderer>();
		}
		return null;
	}


	/// <summary>
	/// Runs from the component's Inspector context menu. Slots with two names accept either child
	/// name, and the first listed is tried first.
	/// </summary>
	[ContextMenu("Autobind")]
	public void Autobind()
	{
		head = getSkinnedMeshRenderer("def_human__head", "face");
		headNpc = getSkinnedMeshRenderer("def_human__headNPC", "faceNPC");
		chest = getSkinnedMeshRenderer("def_human__chest");
		handL = getSkinnedMeshRenderer("def_human__hand_L");
		handR = getSkinnedMeshRenderer("def_human__hand_R");
		hat = getSkinnedMeshRenderer("def_human__hat", "hat");
		item = getSkinnedMeshRenderer("def_human__item");
		offhand = getSkinnedMeshRenderer("def_human__offHand");
		pants = getSkinnedMeshRenderer("def_human__pants");
		tail = getSkinnedMeshRenderer("def_human__tail");
		body = getSkinnedMeshRenderer("def_human_body");
		bodyFace = getSkinnedMeshRenderer("def_human_body_face");
		carapace = getSkinnedMeshRenderer("carapace");
		legs = getSkinnedMeshRenderer("legs");
		wheels = getSkinnedMeshRenderer("wheels");
		mane = getSkinnedMeshRenderer("def_human__mane", "mane");
		ground_effect_cycle = getSkinnedMeshRenderer("ground_effect_cycle");
		ground_effect_plane = getSkinnedMeshRenderer("ground_effect_plane");
		mole_body = getSkinnedMeshRenderer("mole_body");
		mole_face = getSkinnedMeshRenderer("mole_face");
		wings = getSkinnedMeshRenderer("wings");
		talons = getSkinnedMeshRenderer("talons");
	}

	/// <summary>
	/// Built on the first call that finds any bound part, then returned as the same list instance,
	/// so renderer slots changed later are not reflected. handL, handR, legs and both ground
	/// effects are never included. If nothing is bound, the list stays empty and is rebuilt on each
	/// call.
	/// </summary>
	List<GameObject> partsList=new List<GameObject>();
	public List<GameObject> getCharacterParts()
	{
		if (partsList.Count!=0)
		{
			return partsList;
		}
		{
			if (head != null)
				partsList.Add(head.gameObject);
			if (headNpc != null)
				partsList.Add(headNpc.gameObject);
			if (chest != null)
				partsList.Add(chest.gameObject);
			if (hat != null)
				partsList.Add(hat.gameObject);
			if (item != null)
				partsList.Add(item.gameObject);
			if (offhand != null)
				partsList.Add(offhand.gameObject);
			if (pants != null)
				partsList.Add(pants.gameObject);
			if (tail != null)
				partsList.Add(tail.gameObject);
			if (body != null)
				partsList.Add(body.gameObject);
			if (bodyFace != null)
				partsList.Add(bodyFace.gameObject);
			if (carapace != null)
				partsList.Add(carapace.gameObject);
			if (wheels != null)
				partsList.Add(wheels.gameObject);
			if (mane != null)
				partsList.Add(mane.gameObject);
			if (mole_body != null)
				partsList.Add(mole_body.gameObject);
			if (mole_face != null)
				partsList.Add(mole_face.gameObject);
			if (wings != null)
				partsList.Add(wings.gameObject);
			if (talons != null)
				partsList.Add(talons.gameObject);
		}
		return partsList;
	}
};
