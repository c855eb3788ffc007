/*
 * Destroys its GameObject delay seconds after Start, using Unity's timed Destroy.
 */
using UnityEngine;

public class DelayDestroy : MonoBehaviour {

    public float delay;

    void Start()
    {
        Destroy(gameObject, delay);
    }
}
