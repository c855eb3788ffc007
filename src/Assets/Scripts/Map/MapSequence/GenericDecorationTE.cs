/*
 * A quadtree element that stands in for a decoration and loads the decoration's GameObject only
 * while its area is entered, freeing it again on exit.
 */
using UnityEngine;

public class GenericDecorationTE : EQTElement {

	string		name;
	public Quaternion rotation;

	GameObject	linkedObject = null;

	public GenericDecorationTE(string _name, Vector3 pos, Quaternion rot)
	{
		name = _name;
		position = pos;
		rotation = rot;

		initStatic(position);

		// Registers itself on construction, so creating the object is enough to make it
		// cull-managed.
		TileMap3dManager.Self.quadtree.registerElement(this);
	}

	public override void OnEnterArea()
	{
		linkedObject = ResourceManager.loadAndInstantiateGameObject(name);
		linkedObject.transform.position = position;
		linkedObject.transform.rotation = rotation;

		// Marks the spawned copy so its TiledGenericDecoration does not create another element for
		// it.
		linkedObject.GetComponent<TiledGenericDecoration>().alreadyCulled = true;
	}

	public override void OnExitArea()
	{
		if (linkedObject == null)	return;
		ResourceManager.freeGameObject(linkedObject, true);
		linkedObject = null;
	}
}
