using UnityEngine;

// A door between two rooms (rooms[0] is the room it was built in, rooms[1] the room it leads to).
// It stays shut while its rooms are being fought in: it opens when a room is completed, when the room's door
// mechanisms are all worked (setOpeningState reaches 1), or, with the console cheat, when a player walks into it.
// Opening it opens (reveals) the rooms on both sides.
public class DoorBehaviour : MonoBehaviour
{
    public static bool openOnTriggerCheat = false;

    public RoomBehaviour[] rooms = new RoomBehaviour[2];
    public MinimapDoor minimapDoor;
    public DoorMetadata metadata;

    public Animator animator;
    public Collider blockingCollider;

    private bool isOpen;
    private bool locked;

    public void init(DoorMetadata _metadata)
    {
        metadata = _metadata;
        isOpen = false;
        locked = false;
        if (animator == null)
            animator = GetComponentInChildren<Animator>();
        setBlocking(true);
    }

    // The door lies on the main course of the level: nothing of the door itself depends on it
    public void setMain()
    {
    }

    public bool getIsOpen()
    {
        return isOpen;
    }

    // How far the mechanisms of the room have worked the door open (0 shut, 1 open)
    public void setOpeningState(RoomBehaviour room, float openingState)
    {
        if (isOpen || locked)
            return;

        if (animator != null)
            animator.SetFloat("opening", openingState);

        if (openingState >= 1f)
            openDoor(room);
    }

    public void openDoor(RoomBehaviour openedFrom = null)
    {
        if (isOpen)
            return;

        isOpen = true;
        locked = false;
        setBlocking(false);
        if (animator != null)
            animator.SetBool("open", true);

        foreach (RoomBehaviour room in rooms)
        {
            if (room != null && room != openedFrom)
                room.open();
        }

        if (minimapDoor != null)
            minimapDoor.show();
    }

    public void closeAndLock()
    {
        isOpen = false;
        locked = true;
        setBlocking(true);
        if (animator != null)
        {
            animator.SetBool("open", false);
            animator.SetFloat("opening", 0f);
        }
    }

    private void setBlocking(bool blocking)
    {
        if (blockingCollider != null)
            blockingCollider.enabled = blocking;
    }

    void OnTriggerEnter(Collider coll)
    {
        if (!openOnTriggerCheat || isOpen)
            return;

        Transform root = SceneManager.Self.GetRootGameObject(coll.transform);
        if (root != null && root.GetComponent<PlayerController>() != null)
            openDoor(null);
    }
}
