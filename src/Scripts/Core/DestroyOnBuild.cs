/*
 * Removes its GameObject as soon as Start runs, in every environment.
 */
using UnityEngine;

public class DestroyOnBuild : MonoBehaviour
{

    void Start()
    {
        Destroy(gameObject);
    }

}
