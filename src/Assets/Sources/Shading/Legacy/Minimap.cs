/*
 * Builds a minimap that a dedicated orthographic camera renders into the game GUI texture. Rooms,
 * doors and door mechanisms get minimap objects as they are added. AreaAsset rasterises tile data
 * into chunked textures, tinting by material and darkening by height. Each Update centres the
 * camera on the watched ground point and places one icon per active player. World x and z map to
 * minimap x and y, flipped and scaled by scale.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Minimap : MonoBehaviour
{
	public static Minimap Self;
	
	private Camera camera;
	
	GameObject[] playersIcons;
	
	#region static components
	static Color bgColor = new Color(0.8f, 0.8f, 0.8f, 1);
	static Color wallColor = Color.black;
	static Color doorColor = Color.yellow;
	static Color doorBlinkColor = Color.green;
	
	/// <summary>
	/// scale is both the world-to-minimap factor and the base for the icon size; doorWidth is the
	/// pixel width of the door textures.
	/// </summary>
	public static int doorWidth = 2;
	public static float scale = 0.1f;
	
	public static Shader shader;
	
	/// <summary>
	/// These are built once in the first Awake and shared by every later minimap.
	/// </summary>
	public static Texture2D[] doorTexture;
	public static Texture2D[] doorMechanismTexture;
	#endregion
	
	
	List<RoomBehaviour> rooms = new List<RoomBehaviour>();
	public List<DoorMechanism> doorMechanisms = new List<DoorMechanism>();
	/// <summary>
	/// The set keeps one minimap door per door, even when two rooms list the same door.
	/// </summary>
	HashSet<DoorBehaviour> doors = new HashSet<DoorBehaviour>();
	
	
	#region construction/destruction
	public static Minimap create()
	{
		GameObject go = new GameObject("minimap");
		Minimap minimap = go.AddComponent<Minimap>();
		// Placed at y 1000, away from the game world.
		go.transform.position = Vector3.up*1000;
        Minimap.Self = minimap;
		return minimap;
	}
	
	public void linkToGameGui()
	{
		UITexture uiTexture = GameGui.Self.minimapTexture;
		// Renders at a height of 640 pixels, with the width following the GUI texture's aspect
		// ratio.
		this.camera = createView(Mathf.FloorToInt(640*uiTexture.aspectRatio), 640);
		uiTexture.mainTexture = camera.targetTexture;
	}	
	
    public Camera createView(int width, int height)
    {
        RenderTexture aRenderTexture = new RenderTexture(width, height, 32);      
        Camera camera = new GameObject("minimapCamera").AddComponent<Camera>();
		camera.orthographic = true;
		camera.transform.parent = transform;
		// The camera sees only the minimap layer, so the world objects are excluded from it.
		camera.cullingMask = 1 << GameOptions.minimapLayer;
		camera.farClipPlane = 5;
		camera.orthographicSize = 3.5f;
		camera.targetTexture = aRenderTexture;
        return camera;
    }
	#endregion
	
	
	#region drawing
	/// <summary>
	/// The last tile with a recognised material sets the tint. Each channel is then reduced by 0.2
	/// per layer of the highest tile top; for example, the background's 0.8 at top layer 1 becomes
	/// 0.6.
	/// </summary>
	static Color getTileColor(List<TileMap3dManager.Tile> tiles)
	{
		Color tileColor = bgColor;
		short topLayer = short.MinValue;
		foreach (TileMap3dManager.Tile t in tiles)
		{
			short currentLayer = t.layer;
			currentLayer += TileMap3dManager.Self.tilesetsMetadata.getTileHeight(t.name);
			if (topLayer<currentLayer) 
				topLayer=currentLayer;


			if (t.material=="Water")
				tileColor = new Color32(63, 107, 225, 255);
			if (t.material=="Lava")
				tileColor = new Color32(255, 61,13, 255);
			if (t.material=="Poison")
				tileColor = new Color32(0, 153, 30, 255);
			if (t.material=="Mud")
				tileColor = new Color32(157, 92, 52, 255);
		}
		Vector3 height = Vector3.one*0.2f*topLayer;
		tileColor.r-=height.x;
		tileColor.g-=height.y;
		tileColor.b-=height.z;
		
		return tileColor;
	}	
	#endregion	
	
	
	// area create
	public void addArea(Tile3dBehaviour.Coord position, int width, int height, string iconName)
	{
		// Builds an area asset for an arbitrary tile rectangle and shows it immediately.
		MinimapArea.create(position, new AreaAsset(position, width, height), iconName).show();
	}
	
	// Use this for initialization
	void Awake()
	{
		// Only "minimap show all" is handled; it reveals every known room, door and mechanism.
		Console.registerCommand("minimap", delegate(string command, string param, string[] parArray)
		{
			switch (param)
			{
			case "show all":
				foreach (var r in rooms)
				{
					r.minimapRoom.show();
				}
				foreach (var d in doors)
				{
					d.minimapDoor.show();
				}
				foreach (var d in doorMechanisms)
				{
					d.minimapMechanism.show();
				}
				break;
			}
		}, "minimap show all: show the minimap");
		
		// Entry 0 of each texture pair holds the normal colour and entry 1 the blink colour.
		if (doorTexture==null)
		{
			doorTexture = new Texture2D[2];
			doorMechanismTexture = new Texture2D[2];
			for (int i=0; i<2; i++)
			{
				doorTexture[i] = new Texture2D(doorWidth, 1);
				doorTexture[i].filterMode = FilterMode.Point;
				for (int j=0; j<doorWidth; j++)
				{
					if (i==0) doorTexture[i].SetPixel(j,0,doorColor);
					if (i==1) doorTexture[i].SetPixel(j,0,doorBlinkColor);
				}
				doorTexture[i].Apply();
				
				doorMechanismTexture[i] = (Texture2D)Resources.Load("MinimapIcons/doorMechanism"+i);
			}
			Material material = (Material)Resources.Load("MinimapMaterial");
			shader = material.shader;
		}
		
		// There are four player icons, indexed by player key, and each stays hidden until its
		// player is active. If the player icon resource is missing, a one-pixel green texture is
		// used instead.
		playersIcons = new GameObject[4];
		for (int i=0; i<4; i++)
		{
			Texture2D texture = (Texture2D)Resources.Load("MinimapIcons/player");
			if (texture==null)
			{
				texture = new Texture2D(1,1);
				texture.filterMode = FilterMode.Point;
				texture.SetPixel(0, 0, Color.green);
				texture.Apply();
			}
			
			GameObject player = GameObject.CreatePrimitive(PrimitiveType.Quad);
			// The icon quads are visual only, so their colliders are removed.
			Destroy(player.GetComponent<Collider>());
			player.transform.localScale = Vector3.one*2*scale;
			player.transform.parent = transform;
			
			Material material = (Material)Resources.Load("MinimapMaterial");
			Material minimapMaterial = player.GetComponent<MeshRenderer>().material;
			minimapMaterial.shader = material.shader;
			minimapMaterial.SetTexture("_MainTex", texture);
			minimapMaterial.color = Color.white;
			
			player.layer = GameOptions.minimapLayer;
			
			playersIcons[i] = player;
			player.SetActive(false);
		}
	}
	
	
	public void addRoom(RoomBehaviour room)
	{
		rooms.Add(room);
		// Each room gets a minimap area, and each door it links to gets a minimap door the first
		// time it is seen.
		room.minimapRoom = MinimapArea.create(room);
		
		foreach (RoomBehaviour.Link l in room.links)
		{
			if (l.door==null) continue;
			if (doors.Contains(l.door)) continue;
			doors.Add(l.door);
			l.door.minimapDoor = MinimapDoor.create(l.door);
		}
	}
	
	void Update()
	{
		// Nothing moves until both a camera controller and the minimap camera (from linkToGameGui)
		// exist.
		if (CameraController.Self==null) return;
		if (camera==null) return;
		// keep center
		
		camera.transform.localPosition = worldToMinimapPoint(CameraController.Self.groundWatchedPoint);
		
		
		foreach (KeyValuePair<int, GamePlayManager.PlayerEntity> entry in GamePlayManager.Self.activeGamePlayers)
		{
			if (!entry.Value.playerRewiredInput.isPlaying) continue;
			if (!playersIcons[entry.Key].activeSelf)
				playersIcons[entry.Key].SetActive(true);
			
			Vector3 worldPos = entry.Value.playerController.transform.position;
			if (entry.Value.playerController.isDead())
			{
				// A dead player's icon is sent far outside the camera's view rather than hidden.
				worldPos = -Vector3.one*10000;
			}
			
			
			playersIcons[entry.Key].transform.localPosition = new Vector3(-worldPos.x, -worldPos.z, -2)*scale;
		}
	}
	
	void OnDestroy()
	{
		Minimap.Self = null;
	}
	
	/// <summary>
	/// For example, p = (20, 0, 5) gives (-2, -0.5, -1) at a scale of 0.1.
	/// </summary>
	public Vector3 worldToMinimapPoint(Vector3 p)
	{
		return new Vector3(-p.x, -p.z, -10)*scale;
	}
	
	
	
	
	/// <summary>
	/// Covers a width by height tile rectangle with textures of at most 2048 pixels per side, one
	/// pixel per tile, where a clear pixel means empty.
	/// </summary>
	public class AreaAsset
	{
		public const int maxTextureSize = 2048;
		
		public Texture2D[,] textures;
		public int width;
		public int height;
		
		
		public AreaAsset(RoomBehaviour room)
		:this(new Tile3dBehaviour.Coord((int)room.transform.position.x, (int)room.transform.position.z), room.metadata.width, room.metadata.height)
		{
		}
		
		public AreaAsset(Tile3dBehaviour.Coord position, int width, int height)
		{
			this.width = width;
			this.height = height;
			/////
			if (textures!=null)
			{
				for (int x=0; x<textures.GetLength(0); x++)
				{
					for (int y=0; y<textures.GetLength(1); y++)
					{
						if (textures[x,y]!=null)
						{
							UnityEngine.Object.Destroy(textures[x,y]);
						}
					}
				}
			}
			// The chunk count per axis is rounded up; for example, a width of 3000 gives 2
			// columns.
			textures = new Texture2D[Mathf.CeilToInt(width/((float)maxTextureSize)), Mathf.CeilToInt(height/((float)maxTextureSize))];

			TilesShape perimeterShape = new TilesShape();
			
			for (int x=0; x<width; x++)
			{
				for (int y=0; y<height; y++)
				{
					Texture2D texture = textures[x/maxTextureSize, y/maxTextureSize];
					if (texture==null)
					{
						int tWidth = maxTextureSize;
						int tHeight = maxTextureSize;
						// Last chunks take the remainder; for example, 3000 % 2048 is 952. An
						// exact multiple such as 4096 gives 0, which is reset to a full 2048.
						if (x/maxTextureSize == (textures.GetLength(0)-1))
						{
							tWidth = width % maxTextureSize;
						}
						if (y/maxTextureSize == (textures.GetLength(1)-1))
						{
							tHeight = height % maxTextureSize;
						}
						
						if (tWidth==0) tWidth = maxTextureSize;
						if (tHeight==0) tHeight = maxTextureSize;
						
						texture = new Texture2D(tWidth, tHeight);
						textures[x/maxTextureSize, y/maxTextureSize] = texture;
					}
					
					
					// Each pixel starts clear. The first tile that is not "Filler" colours it from
					// the whole stack and adds it to the shape.
					texture.SetPixel(x%maxTextureSize, y%maxTextureSize, Color.clear);
					List<TileMap3dManager.Tile> tiles = TileMap3dManager.Self.getTiles(position.x+x, position.y+y);
					
					if (tiles==null)
						continue;
					
					foreach (TileMap3dManager.Tile t in tiles)
					{
						if (t.type == "Filler") continue;
						texture.SetPixel(x%maxTextureSize, y%maxTextureSize, Minimap.getTileColor(tiles));
						
						perimeterShape.Add(new Tile3dBehaviour.Coord(x,y));
						break;
					}
				}
			}
			// Outline cells of the filled shape are painted in the wall colour.
			foreach (Tile3dBehaviour.Coord c in perimeterShape.Perimeter())
			{
				textures[c.x/maxTextureSize, c.y/maxTextureSize].SetPixel(c.x, c.y, Minimap.wallColor);
			}
			
			// Apply uploads the pixel edits; chunks with no tiles stay null and are skipped.
			for (int x=0; x<textures.GetLength(0); x++)
			{
				for (int y=0; y<textures.GetLength(1); y++)
				{
					if (textures[x,y]!=null)
					{
						textures[x,y].Apply();
					}
				}
			}			
		}
	}
}
