/*
 * Refuses drops once reparentTarget holds max children. A negative max accepts every drop, and max
 * 3 allows three children.
 */
using UnityEngine;

public class UIDragDropContainerMaxElements : MonoBehaviour {

	public int max = -1;


	public void OnDropItem(DropRequest dr) {
		if (max < 0) {
			dr.response = true;
		} else if (GetComponent<UIDragDropContainer>().reparentTarget.childCount < max) {
			dr.response = true;
		} else {
			dr.response = false;
		}

	}

}
