/*
 * During level loading, outside the editor GUI, replaces a placed decoration with a
 * GenericDecorationTE at the same pose and removes the scene prefab.
 */
using UnityEngine;

public class TiledGenericDecoration : MonoBehaviour
{
	public string locationInsideStaticObjects;
	[HideInInspector] public bool alreadyCulled = false;

	void Start()
	{
		if (alreadyCulled || EditorGui.Self != null || !GamePlayManager.loading)	return;

		new GenericDecorationTE("StaticObjects/"+locationInsideStaticObjects+"/"+name, transform.position, transform.rotation);

		SceneManager.Self.RemoveGamePrefab(gameObject.GetComponent<GamePrefab>(), true);
	}
}
