/*
 * Stores the player that owns it and shows or hides its GameObject, changing the active state only
 * when it differs from the requested one.
 */
using UnityEngine;

public class GenericGizmo : MonoBehaviour
{
	protected PlayerController ownedByPlayer;

	public void setOwner ( PlayerController pc )
	{
		ownedByPlayer = pc;
	}
	
	public virtual void hideMarker ()
	{
		if ( gameObject.activeInHierarchy )
			gameObject.SetActive(false);
	}
	
	public virtual void showMarker ()
	{
		if ( !gameObject.activeInHierarchy )
			gameObject.SetActive(true);
	}
}
