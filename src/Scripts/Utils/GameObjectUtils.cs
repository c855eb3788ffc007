/*
 * Recursive helpers that walk a GameObject and all its descendants to check for colliders or to
 * set collider state and layers.
 */
using UnityEngine;

public class GameObjectUtils
{
    public static bool haveColliders(GameObject obj)
    {
        // Returns at the first Collider found, on the object itself or on any descendant.
        if(obj.GetComponent<Collider>()){
            return true;
        }

        foreach (Transform child in obj.transform)
        {
            if (haveColliders(child.gameObject))
            {
                return true;
            }
        }

        return false;
    }

	public static void setColliders(GameObject obj, bool enabled, int? layer)
	{
        if (obj.GetComponent<Collider>()) 
        {
			obj.GetComponent<Collider>().enabled = enabled;
		}
		
		// Applies to every object visited, with or without a Collider; null keeps layers.
		if (layer != null)
        {
			obj.layer = (int)layer;
		}
		
		foreach( Transform child in obj.transform ) {
			setColliders( child.gameObject, enabled, layer );
		}
	}

	public static void setRenderers(GameObject obj, bool enabled)
	{
        // Only the layer changes here: defaultLayer when enabled, otherwise triggersLayer.
        if (obj.GetComponent<Renderer>())
        {
			if (enabled)
            {
				obj.layer = GameOptions.defaultLayer;
			}
            else {
				obj.layer = GameOptions.triggersLayer;
			}
		}
		
        foreach(Transform child in obj.transform) {
			setRenderers(child.gameObject, enabled);
		}
	}
}
