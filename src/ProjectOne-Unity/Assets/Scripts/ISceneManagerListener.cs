/*
 * Receives scene changes: prefabs and units being added or removed, objects parented or
 * unparented, and a completion notice.
 */
using UnityEngine;

public interface ISceneManagerListener
{
    void addGamePrefab(GamePrefab gamePrefab);
    void removeGamePrefab(GamePrefab gamePrefab);
    void addGameUnit(GameUnit gameUnit);
    void removeGameUnit(GameUnit gameUnit);
    void parentTo(SceneObject obj, GamePrefab parent);
    void parentTo(SceneObject obj, GameUnit parent);
    void unparent(SceneObject obj);
    void sceneComplete();
}
