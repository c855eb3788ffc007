/*
 * Makes the GameUnit's connector GameObject active again; its signature matches OnDropped.
 */
using UnityEngine;
using Rewired;


public class ItemDropper : MonoBehaviour {

	public Transform dropPoint;

	public void InventoryDropItem(GameUnit gu) {
		gu.connector.gameObject.SetActive(true);
	}

}
