/*
 * Extension wrappers over GameObjectUtils, each acting on an object and its whole child hierarchy.
 */
using UnityEngine;

public static class GameObjectExtension
{
	public static void EnableColliders(this GameObject obj, int? layer = null)
	{
		GameObjectUtils.setColliders(obj, true, layer);
	}

	public static void DisableColliders(this GameObject obj, int? layer = null)
	{
		// Null becomes defaultLayer, so disabling always relayers the hierarchy, while
		// EnableColliders without a layer keeps existing layers.
		if (layer == null) layer = GameOptions.defaultLayer;
		GameObjectUtils.setColliders(obj, false, layer);
	}

	public static void EnableRenderers(this GameObject obj)
	{
		GameObjectUtils.setRenderers(obj, true);
	}

	public static void DisableRenderers(this GameObject obj)
	{
		GameObjectUtils.setRenderers(obj, false);
	}

	public static bool HaveCollider(this GameObject obj)
	{
		return GameObjectUtils.haveColliders(obj);
	}
}
