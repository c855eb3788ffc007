/*
 * Links an object to its parent by index and by scene object kind.
 */
using UnityEngine;

[System.Serializable]
public struct GameObjectParentEditorSavedata
{
    public int objectI;
    public SceneObjectType objectType;
    public int parentI;
    public SceneObjectType parentType;
}
