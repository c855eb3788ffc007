/*
 * SceneObject that holds a GameUnit and a save flag, true by default.
 */
using UnityEngine;

public class GamePrefab : SceneObject
{
    public GameUnit gameUnit;
    public bool save = true;
}
