/*
 * Turns the attached Projector off and back on in every Update.
 */
using UnityEngine;

public class ProjectorRefresherPrimary : MonoBehaviour {
    Projector proj;

    void Start() {
        proj = GetComponent<Projector>();
    }

    void Update() {
        proj.enabled = false;
        proj.enabled = true;
    }
}
