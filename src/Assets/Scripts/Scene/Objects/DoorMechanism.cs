using UnityEngine;

// A mechanism (pressure plate, lever) that works the doors of its room: while a player stands on it its state
// (stateI) climbs from 0 to 1 in activationTime, and sinks back when left. The room opens its doors as the
// average state of its mechanisms reaches 1, and then tells them (doorIsOpen) that their job is done.
public class DoorMechanism : MonoBehaviour
{
    public float activationTime = 1f;
    public Animator animator;

    [HideInInspector]
    public float stateI;
    [HideInInspector]
    public MinimapDoorMechanism minimapMechanism;

    private int playersOnMechanism;
    private bool done;

    void Start()
    {
        if (animator == null)
            animator = GetComponentInChildren<Animator>();

        if (transform.parent != null)
        {
            RoomBehaviour room = transform.parent.GetComponentInChildren<RoomBehaviour>();
            if (room != null)
                room.registerDoorMechanism(this);
        }
    }

    void Update()
    {
        if (done || GamePlayManager.gamePaused)
            return;

        float step = EvilTimer.deltaTime() / Mathf.Max(activationTime, 0.01f);
        stateI = Mathf.Clamp01(stateI + (playersOnMechanism > 0 ? step : -step));

        if (animator != null)
            animator.SetFloat("state", stateI);
    }

    // The doors of the room are open: the mechanism stays worked
    public void doorIsOpen()
    {
        done = true;
        stateI = 1f;
        if (animator != null)
            animator.SetBool("done", true);
    }

    void OnTriggerEnter(Collider coll)
    {
        if (isPlayer(coll))
            playersOnMechanism++;
    }

    void OnTriggerExit(Collider coll)
    {
        if (isPlayer(coll) && playersOnMechanism > 0)
            playersOnMechanism--;
    }

    private static bool isPlayer(Collider coll)
    {
        Transform root = SceneManager.Self.GetRootGameObject(coll.transform);
        return root != null && root.GetComponent<PlayerController>() != null;
    }
}
