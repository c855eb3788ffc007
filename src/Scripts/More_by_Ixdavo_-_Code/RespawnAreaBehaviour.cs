/*
 * Swaps between unlit and lit child objects. The object starts lit only in play mode (or without
 * an editor) when a RoomBehaviour under its parent is the starting room. Otherwise the first
 * player collider entering the trigger lights it once and plays a 3D sound.
 */
using UnityEngine;

/*
 * fireplace visual effect with sound effect
 * 
 * start room fireplace is activated
 * 
 * the player activates other such fireplaces when spawning
 */
public class RespawnAreaBehaviour : MonoBehaviour {


	public GameObject litPart;
	public GameObject unlitPart;

	private bool isactive;

	private void Start () {
		unlitPart.SetActive (true);
		litPart.SetActive (false);

		// In the editor outside play mode, the fireplace always stays unlit.
		if (EditorGui.Self==null || EditorGui.Self.playMode()) {
			if (transform.parent!=null) {
				RoomBehaviour r = transform.parent.GetComponentInChildren<RoomBehaviour>();
				if (r!=null && r.metadata.isStartingRoom) {
					isactive = true;
					unlitPart.SetActive (false);
					litPart.SetActive (true);
				}
			}
		}
	}

	private void OnTriggerEnter (Collider other) {
		// Once lit, later entries are ignored, so the sound plays at most once.
		if (isactive) {
			return;
		}

		// The collider may belong to a child object, so the PlayerController is looked up on the
		// root.
		Transform root = SceneManager.Self.GetRootGameObject(other.transform);
		if (root==null) {
			return;
		}
		PlayerController pc = root.GetComponent<PlayerController>();
		if (pc!=null) {
			unlitPart.SetActive (false);
			litPart.SetActive (true);

			isactive = true;

			EvilAudioManager.Self.PlaySFX3D ("3DSOUND", "activateFireplace", transform, EvilAudioManager.LoopType.NoLoop);
		}
	}
}
