using UnityEngine;

/// <summary>
/// A room (or any area) drawn on the minimap from its tiles: one quad per texture of its AreaAsset,
/// plus an optional icon at its centre. It stays hidden until the area is discovered (show).
/// </summary>
public class MinimapArea : MonoBehaviour
{
	public Minimap.AreaAsset asset;

	public static MinimapArea create(RoomBehaviour room)
	{
		Tile3dBehaviour.Coord position = new Tile3dBehaviour.Coord((int)room.transform.position.x, (int)room.transform.position.z);
		return create(position, new Minimap.AreaAsset(room), null);
	}

	public static MinimapArea create(Tile3dBehaviour.Coord position, Minimap.AreaAsset asset, string iconName)
	{
		GameObject go = new GameObject("minimapArea");
		go.transform.parent = Minimap.Self.transform;
		go.transform.localPosition = Vector3.zero;
		MinimapArea area = go.AddComponent<MinimapArea>();
		area.asset = asset;

		int size = Minimap.AreaAsset.maxTextureSize;
		for (int x = 0; x < asset.textures.GetLength(0); x++)
		{
			for (int y = 0; y < asset.textures.GetLength(1); y++)
			{
				Texture2D texture = asset.textures[x, y];
				if (texture == null) continue;
				Vector3 center = new Vector3(position.x + x * size + texture.width * 0.5f, 0, position.y + y * size + texture.height * 0.5f);
				createQuad(go.transform, center, new Vector2(texture.width, texture.height), texture, -1);
			}
		}

		if (!string.IsNullOrEmpty(iconName))
		{
			Texture2D icon = (Texture2D)Resources.Load("MinimapIcons/" + iconName);
			Vector3 center = new Vector3(position.x + asset.width * 0.5f, 0, position.y + asset.height * 0.5f);
			createQuad(go.transform, center, Vector2.one * 2, icon, -1.5f);
		}

		go.SetActive(false);
		return area;
	}

	/// <summary>
	/// A minimap quad showing texture over the world rectangle of the given centre (x, z) and size,
	/// at depth z in front of the minimap camera.
	/// </summary>
	public static GameObject createQuad(Transform parent, Vector3 worldCenter, Vector2 worldSize, Texture texture, float z)
	{
		GameObject quad = GameObject.CreatePrimitive(PrimitiveType.Quad);
		Destroy(quad.GetComponent<Collider>());
		quad.layer = GameOptions.minimapLayer;
		quad.transform.parent = parent;
		Vector3 p = Minimap.Self.worldToMinimapPoint(worldCenter);
		quad.transform.localPosition = new Vector3(p.x, p.y, z);
		// the minimap mirrors both world axes: turn the picture half round
		quad.transform.localRotation = Quaternion.Euler(0, 0, 180);
		quad.transform.localScale = new Vector3(worldSize.x, worldSize.y, 1) * Minimap.scale;
		Material material = quad.GetComponent<MeshRenderer>().material;
		material.shader = Minimap.shader;
		material.SetTexture("_MainTex", texture);
		material.color = Color.white;
		return quad;
	}

	public void show()
	{
		gameObject.SetActive(true);
	}
}
