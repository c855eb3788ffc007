/*
 * Drives a world map where the party's character puppets stand on the current node, travel along
 * links to unlocked neighbours and enter a node's level. Start spawns the HUD and one puppet per
 * playing player. Each Update either steers the party or advances a walk along movingLink.
 * Arriving at a node updates currentNode, the HUD text and the saved map position. The static
 * walkSoundId holds a looping footstep sound started when a walk begins. It is stopped when the
 * party is idle or the map is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Rewired;

public class WorldMapGui : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so it refers to whichever instance woke last.
	/// </summary>
	protected static WorldMapGui _self;
	
	public delegate void OnLoadScene(string level);
	public delegate void OnSelectTeam();	
	
	OnLoadScene onLoadScene;
	OnSelectTeam onSelectTeam;	
	
	
	public WorldMapNode currentNode;
	
	public Transform camera;
	List<NPCController> puppets = new List<NPCController>();
	
	GameObject hud;
	UIWidget hudWidget;
	
	/// <summary>
	/// A non-null movingLink means the party is walking. movingI is the walk progress from 0 to 1,
	/// and moveDirection is 1 when leaving from nodeA and -1 when leaving from nodeB.
	/// </summary>
	WorldMapLink movingLink;
	float movingI;
	float moveTime = 1;
	float moveDirection = 1;
	
	int randomI;
	float fadeInOffset;
	
	/// <summary>
	/// Indexed by puppet order so that puppets do not overlap. Offsets and speeds both hold four
	/// entries.
	/// </summary>
	Vector3[] offsets = new Vector3[] {
		new Vector3(-0.2f,0,0.1f), new Vector3(0.25f,0,0.25f), new Vector3(-0.25f,0,-0.3f), new Vector3(0.2f,0,-0.25f)
    };
	float[] speeds = new float[] { 1, 1.1f, 1.2f, 1.25f };
	static int? walkSoundId;
	bool initPosition;
	
    public static WorldMapGui Self 
	{ 
		get 
		{
			return _self; 
		}
	}
	
	
	/// <summary>
	/// Returns the first child node whose id matches, or the first child node at all for "*";
	/// returns null when nothing matches.
	/// </summary>
	public WorldMapNode getNode(string id)
	{
		foreach (WorldMapNode node in this.transform.GetComponentsInChildren<WorldMapNode>())
		{
			if (node.id==id || id=="*")
			{
				return node;
			}
		}
		return null;
	}
	
	/// <summary>
	/// The prefab name is "Gui/WorldMapGui" plus the suffix. The callbacks are assigned after
	/// Instantiate, which is before Start runs, so the HUD buttons and enterLevel can use them.
	/// </summary>
	public static WorldMapGui create(OnLoadScene onLoadScene, OnSelectTeam onSelectTeam, string prefab)
	{
		GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Gui/WorldMapGui"+prefab));
		WorldMapGui mapGui = go.GetComponent<WorldMapGui>();
		mapGui.onLoadScene = onLoadScene;
		mapGui.onSelectTeam = onSelectTeam;
		return mapGui;
	}
	
	void Awake()
	{
		_self = this;
	}
	
	public void destroy()
	{
		// The HUD is instantiated as its own object rather than a child, so it must be destroyed
		// separately.
		Destroy(hud);
		Destroy(gameObject);
	}
	
    // Use this for initialization
    void Start()
	{
		// Unlocks the id of every child node, then re-sends Start so each node refreshes its
		// LOCKED marker.
		Console.registerCommand("unlockMap", delegate(string command, string param, string[] parArray)
		{
			foreach (WorldMapNode node in this.transform.GetComponentsInChildren<WorldMapNode>())
			{
				TorletraProfileSavegame.unlockLevel(node.id);
				node.SendMessage("Start");
			}
		}, "Unlocks All Map Levels - use only in world map");
		
    	// currentNode must already be assigned, because Start, the puppet placement and the HUD
    	// text all read it.
    	currentNode.selected = true;
		
		if (SceneManager.Self == null)
			SceneManager.Create();		
		
		
		hud = (GameObject)GameObject.Instantiate(Resources.Load("Gui/WorldMapHud"));
		hudWidget = hud.GetComponent<UIWidget>();
		
		hud.transform.FindChild("ENTER").GetComponent<UIButton>().onClick.Add(new EventDelegate(enterLevel));
		hud.transform.FindChild("TEAM").GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate
		{
			onSelectTeam();
		}));
		

		int i = 0;
		puppets.Clear();
		
		// Builds a puppet from the player's saved character when one can be instantiated;
		// otherwise it falls back to a fresh NPC of the selected character.
		foreach (GamePlayManager.PlayerEntity player in GamePlayManager.Self.playingPlayers)
		{
			GameUnitEditorSavedata savedCharacter = State_Game.gameplay.getPlayerFromSavegame(player.selectedCharacter);
			NPCController npc = null;
			if (savedCharacter!=null)
			{
				GameUnit gu = savedCharacter.instantiate(true, null, null);
				if (gu!=null)
				{
					npc = gu.gameObject.AddComponent<NPCController>();
				}
			}
			if (npc==null)
			{
				npc = NPCController.create(player.selectedCharacter);
			}
			
			if (savedCharacter!=null)
			{
				// Only characters loaded from a save get their saved inventory restored.
				StartCoroutine(initInventory(npc.GetComponent<GameUnitConnector>().gameUnit, savedCharacter.inventory));
			}
			
			npc.disableVisibleCheck = true;
			
			npc.transform.position = currentNode.transform.position;
			npc.transform.position += offsets[i];
			puppets.Add(npc);
			
			i++;
		}
		setHud();	
		
		// initPosition is still false here, so this first call snaps the camera instead of easing
		// it.
		handleCamera();
	}
	
	/// <summary>
	/// Waits one frame, then empties every slot of every container and removes the removed units
	/// from the scene. Only after that does it fill the inventory from the save data, so the unit
	/// ends up holding the saved items.
	/// </summary>
	IEnumerator initInventory(GameUnit gu, InventorySavedata inventorySavedata)
	{
		yield return null;
				
		foreach (string container in gu.rpgUnit.inventory.containers.Keys)
		{
			for (int i=0; i<gu.rpgUnit.inventory.containers[container].slots.Length; i++)
			{
				GameUnit removedUnit = gu.rpgUnit.inventory.containers[container].removeFromSlot(i);
				if (removedUnit!=null)
				{
					SceneManager.Self.RemoveGameUnit(removedUnit, false);
				}
			}
		}
		
		inventorySavedata.fill(gu.rpgUnit.inventory, null, true);
	}

	/// <summary>
	/// Checks players in order and acts on the first one with usable input. Confirm enters the
	/// level unless a menu or the console is open; otherwise it returns the link to walk, or null.
	/// </summary>
	WorldMapLink handleInput()
	{
		foreach (GamePlayManager.PlayerEntity player in GamePlayManager.Self.playingPlayers)
		{
			if (player.playerRewiredInput.GetButtonDown("Confirm") && IngameMenuGui.Self==null && !Console.opened)
			{
				enterLevel();
				return null;
			}
			
			Vector3 dirInput = new Vector3(player.playerRewiredInput.GetAxis("Menu Horizontal"), 0, player.playerRewiredInput.GetAxis("Menu Vertical"));
			
			// A squared magnitude of 0.4 means the stick must be pushed about 0.63 of its range
			// before it counts.
			if (dirInput.sqrMagnitude>=0.4f)
			{
				float minimalAngle = float.MaxValue;
				
				WorldMapLink closestLink = null;
				
				foreach (WorldMapLink link in currentNode.links)
				{
					WorldMapNode nearNode = null;
					if (link.nodeA!=currentNode)
					{
						nearNode = link.nodeA;
					}
					else
					{
						nearNode = link.nodeB;
					}

					// The link chosen is the one whose vector from the neighbour to the current
					// node has the smallest angle to the input.
					Vector3 dirPath = (currentNode.transform.position-nearNode.transform.position).normalized;
					float angle = Vector3.Angle(dirPath, dirInput.normalized);
					if (angle<minimalAngle)
					{
						minimalAngle = angle;
						

						closestLink = link;
					}
				}
				
				// The best link is used only when it lies within 90 degrees of the input and its
				// far end is unlocked; otherwise this player yields no move.
				if (minimalAngle<90)
				{
					if (currentNode!=closestLink.nodeA && closestLink.nodeA.unlocked)
					{
						return closestLink;
					}
					
					if (currentNode!=closestLink.nodeB && closestLink.nodeB.unlocked)
					{
						return closestLink;
					}				
				}
			}
		}
		
		return null;
	}
	
	void enterLevel()
	{
		if (onLoadScene!=null) onLoadScene(currentNode.id);				
	}
	
    // Update is called once per frame
    void Update()
	{
		handleCamera();
		if (movingLink==null)
		{
			if (walkSoundId.HasValue)
            {
                EvilAudioManager.Self.StopSFXbyID(walkSoundId.Value);
                walkSoundId = null;
            }
			
			// The HUD starts fading back in only after 0.05 seconds have passed since arrival.
			if (Time.time - fadeInOffset>0.05f)
			{
				hudWidget.alpha = Mathf.MoveTowards(hudWidget.alpha, 1, Time.deltaTime*8);
			}
			int i = 0;
			// Pins each puppet's x and z to the node plus its offset, but keeps its own y.
			foreach (NPCController n in puppets)
			{
				Vector3 newPosition = currentNode.transform.position;
				newPosition += offsets[i];
				
				Vector3 snappedPosition = n.transform.position;
				
				snappedPosition.x = newPosition.x;
				snappedPosition.z = newPosition.z;
				
				
				n.transform.position = snappedPosition;
				
				i++;
			}
			
			
			if (IngameMenuGui.Self==null)
			{
				// This local shadows the field and is copied into it below once a move is chosen.
				WorldMapLink movingLink = handleInput();
				if (movingLink!=null)
				{
                    if (!walkSoundId.HasValue)
                    {
                        walkSoundId = EvilAudioManager.Self.PlaySFX("GLOBAL", "passetto", EvilAudioManager.LoopType.LoopNewSound);
                    }

					currentNode.selected = false;
					movingI = 0;
					this.movingLink = movingLink;
					

					
					if (currentNode==movingLink.nodeA)
					{
						moveDirection = 1;
					}
					else
					{					
						moveDirection = -1;
					}
					
					// A value from 0 to 2 that shifts which puppet gets which speed, so the
					// fastest walker varies between walks.
					randomI = UnityEngine.Random.Range(0,3);
					// The walk lasts a quarter second per unit of spline length; for example, a
					// length of 8 takes 2 seconds.
					moveTime = movingLink.pathLength*0.25f;
				}
			}
		}
		else
		{
			//moving
			
			hudWidget.alpha = Mathf.MoveTowards(hudWidget.alpha, 0, Time.deltaTime*8);
			
			// Progress uses the game timer's delta rather than Time.deltaTime and is clamped, so
			// it lands exactly on 1.
			movingI +=EvilTimer.timers[0].deltaTime*1/moveTime;
			movingI = Mathf.Clamp01(movingI);
			int i=0;
			foreach (NPCController n in puppets)
			{			
				// A speed above 1 makes a puppet reach the end early, where interp clamps it. A
				// negative value walks the link from its far end; for example, -0.2 samples at
				// 0.8.
				Vector3 newPosition = movingLink.interp(movingI*speeds[(i+randomI)%speeds.Length]*moveDirection);
				
				newPosition += offsets[i];
				
				// The per-frame displacement divided by delta gives the velocity that move
				// expects.
				Vector3 velocity = newPosition-n.transform.position;
				velocity *= 1/EvilTimer.timers[0].deltaTime;
				
				n.move(velocity.x, velocity.z, false, true);
				
				n.target.setTarget(newPosition, false);
				i++;
			}
			
			// The exact comparison works because movingI was clamped. The new current node is
			// whichever end the party did not start from.
			if (movingI==1)
			{
				if (currentNode!=movingLink.nodeA)
				{
					currentNode = movingLink.nodeA;
				}
				else
				{
					currentNode = movingLink.nodeB;
				}
				
				movingLink = null;
				
				fadeInOffset = Time.time;
				currentNode.selected = true;
				setHud();
				State_Game.gameplay.setMapPosition(currentNode.id);
			}
		}
    }
	
	/// <summary>
	/// Aims at the puppets' average position plus (0, 8, 6). The first call snaps the camera there;
	/// later calls ease it by a factor of deltaTime*5 per frame.
	/// </summary>
	void handleCamera()
	{
		Vector3 newPosition = Vector3.zero;
		foreach (NPCController n in puppets)
		{			
			newPosition += n.transform.position;
		}
		newPosition /= puppets.Count;
		newPosition += new Vector3(0,8,6);
		
		if (!initPosition)
		{
			camera.position = newPosition;
			initPosition = true;
		}
		else
		{
			camera.position = Vector3.Lerp(camera.position, newPosition, Time.deltaTime*5);
		}
		
	}
	
	void setHud()
	{
		// Reads the catalog keys "LVL_" and "LVLDESC_" followed by the node id.
		hud.transform.FindChild("CONTAINER").FindChild("TITLE").GetComponent<UILabel>().text = CatalogManager.Self["LVL_"+currentNode.id];
		hud.transform.FindChild("CONTAINER").FindChild("DESCRIPTION").GetComponent<UILabel>().text = CatalogManager.Self["LVLDESC_"+currentNode.id];
	}
	
    bool quitting;
    /// <summary>
    /// The flag lets OnDestroy skip unregistering and freeing the scene while the application is
    /// quitting.
    /// </summary>
    void OnApplicationQuit() 
    { 
		quitting = true;
	} 
	
	void OnDestroy()
	{
		if (walkSoundId.HasValue)
        {
            EvilAudioManager.Self.StopSFXbyID(walkSoundId.Value);
            walkSoundId = null;
        }

        if (quitting)
			return;
		Console.unregisterCommand("unlockMap");
		if (SceneManager.Self!=null)
			SceneManager.Self.freeScene();
	}
}
