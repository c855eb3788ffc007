/*
 * Base for logic blocks tied to a game unit: readGameUnitOwnerFromMessage records the activating
 * message's sender as owner, and propagate then sends an MDMessage from that owner in place of the
 * given value.
 */
using UnityEngine;
using System;

[System.Serializable]
public class LEBlockGameUnitOwned : LEBlock
{
	public LEBlockGameUnitOwned() {}

    /// <summary>
    /// -1 means no owner; once set, it stays until a later known, non-null sender replaces it.
    /// </summary>
    protected int gameUnitOwnerId = -1;
    protected static int lastGameUnitOwnerId = -1;

    public override void propagate(string socketName = "Propagate", bool deactivate = false, System.Object value = null)
    {
        if (!this.sockets.ContainsKey(socketName))
		{
			Debug.LogError("Could not fine socket: " + socketName);
			return;
		}

		if (this.gameUnitOwnerId != -1)
		{
			value = new MDMessage(this.gameUnitOwnerId);
		}
			
		this.sockets[socketName].propagate(value);
		if(deactivate)
		{
			parentState.deactivate();
		}
    }

    public void readGameUnitOwnerFromMessage()
    {
        object a = parentState.activeParam;
        if (a is MDMessage)
        {
            int snd = ((MDMessage)a).sender;
            if (MessageDispatcher.units.ContainsKey(snd))
            {
                GameUnit snd_gu = (GameUnit)MessageDispatcher.units[snd];
                if (snd_gu != null)
                {
                    this.gameUnitOwnerId = snd;
                }
            }
        }
        // Copied on every call, so it holds -1 or an earlier owner when the message gives none.
        LEBlockGameUnitOwned.lastGameUnitOwnerId = this.gameUnitOwnerId;
    }
}
