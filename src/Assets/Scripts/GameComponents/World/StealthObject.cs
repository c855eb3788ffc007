using UnityEngine;

// Keeps an object (a ground trap) hidden: its renderers stay off until it is revealed, either by going off
// (removeStealth) or by a living player coming within the player's detect-hidden range.
public class StealthObject : MonoBehaviour
{
    private Renderer[] renderers;
    private bool hidden;

    void Awake()
    {
        renderers = GetComponentsInChildren<Renderer>(true);
        resetStealth();
    }

    public void resetStealth()
    {
        setHidden(true);
    }

    public void removeStealth()
    {
        setHidden(false);
    }

    private void setHidden(bool value)
    {
        hidden = value;
        if (renderers == null)
            return;
        foreach (Renderer r in renderers)
        {
            if (r != null)
                r.enabled = !value;
        }
    }

    void Update()
    {
        if (!hidden || GamePlayManager.Self == null)
            return;

        foreach (GamePlayManager.PlayerEntity player in GamePlayManager.Self.playingPlayers)
        {
            PlayerController pc = player.playerController;
            if (pc == null || pc.isDead())
                continue;
            if (Vector3.Distance(pc.transform.position, transform.position) <= pc.detectHiddenMeters)
            {
                removeStealth();
                return;
            }
        }
    }
}
