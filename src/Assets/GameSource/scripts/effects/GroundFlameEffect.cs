using UnityEngine;

/// <summary>
/// Keeps this object's world up axis at world up, whatever its parent's rotation.
/// </summary>
public class GroundFlameEffect : MonoBehaviour {

    // Use this for initialization
    void Start()
    {
        // Registered here and removed in OnDestroy, so the manager never keeps a destroyed
        // Animator.
        GamePlayManager.registerAnimator(this.GetComponent<Animator>());
    }

    void OnDestroy()
    {
        GamePlayManager.unregisterAnimator(this.GetComponent<Animator>());
    }

    // Update is called once per frame
    void Update()
    {
        this.transform.up = Vector3.up;
    }
}
