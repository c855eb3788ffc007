using UnityEngine;

// The wall piece that closes an active door slot leading to no room: built like GenericDecorationTE,
// it lives in the tilemap's quadtree and is only instanced while its area is in view.
public class DoorFillerTE : EQTElement {

	string		name;
	public Vector3 direction;

	GameObject	linkedObject = null;

	public DoorFillerTE(string _name, Vector3 pos, Vector3 dir)
	{
		name = _name;
		direction = dir;

		initStatic(pos);

		TileMap3dManager.Self.quadtree.registerElement(this);
	}

	public override void OnEnterArea()
	{
		linkedObject = ResourceManager.loadAndInstantiateGameObject(name);
		linkedObject.transform.position = position;
		linkedObject.transform.forward = direction;
	}

	public override void OnExitArea()
	{
		if (linkedObject == null)	return;
		ResourceManager.freeGameObject(linkedObject, true);
		linkedObject = null;
	}
}
