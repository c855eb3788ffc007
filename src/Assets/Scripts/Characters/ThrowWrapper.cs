/*
 * Relays a startThrow call to the CharacterController on target.
 */
using UnityEngine;

public class StartThrowWrapper : MonoBehaviour
{
    public GameObject target;

    public void startThrow()
    {
        target.GetComponent<CharacterController>().startThrow();
    }
}
