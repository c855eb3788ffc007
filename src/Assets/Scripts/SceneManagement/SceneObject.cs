using UnityEngine;

/// <summary>
/// Base of every object the SceneManager keeps track of and saves with the scene: game units (through their
/// LogicEngine connector) and game prefabs. SceneManager.gameObjectsParents is keyed by it.
/// </summary>
public class SceneObject : MonoBehaviour {
}
