/*
 * Keeps each placement with its kind on a stack. undo pops entries until it meets an object still
 * in the scene, then removes that one through SceneManager with the call that matches how it was
 * placed.
 */
using System.Collections.Generic;
using UnityEngine;

// the editor's undo: takes back the placements, the last one first (Ctrl+Shift+Z)
public class UndoQueue {
    enum Action { PlaceGameUnit, PlaceGamePrefab };

    Stack<KeyValuePair<Action, GameObject>> actions = new Stack<KeyValuePair<Action, GameObject>>();

    public void registerPlaceGameUnit(GameObject placed) {
        actions.Push(new KeyValuePair<Action, GameObject>(Action.PlaceGameUnit, placed));
    }

    public void registerPlaceGamePrefab(GameObject placed) {
        actions.Push(new KeyValuePair<Action, GameObject>(Action.PlaceGamePrefab, placed));
    }

    public void undo() {
        // Entries popped here are gone for good, so one undo takes back at most one live placement
        // and drops the dead ones above it.
        while (actions.Count > 0) {
            KeyValuePair<Action, GameObject> last = actions.Pop();
            GameObject placed = last.Value;
            //already deleted by hand: undo the one before
            if (placed == null) {
                continue;
            }
            // If the object is selected, deselectGameObject runs before the object is removed.
            if (EditorGui.Self.selectedObjects.Contains(placed)) {
                EditorGui.Self.deselectGameObject();
            }
            if (last.Key == Action.PlaceGamePrefab) {
                SceneManager.Self.RemoveGamePrefab(placed.GetComponent<GamePrefab>(), true);
            } else {
                SceneManager.Self.RemoveGameUnit(placed.GetComponent<GameUnitConnector>().gameUnit);
            }
            return;
        }
    }
}
