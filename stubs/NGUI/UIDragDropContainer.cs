// Stands in for NGUI (UIDragDropContainer): plain: names where dropped items go (itself when unset).
using UnityEngine;

public class UIDragDropContainer : MonoBehaviour
{
	public Transform reparentTarget;

	void Start()
	{
		if (reparentTarget == null) reparentTarget = transform;
	}
}
