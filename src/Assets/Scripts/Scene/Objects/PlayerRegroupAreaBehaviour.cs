/*
 * Lets logic-engine scripts wait until any playing player comes within 1 unit of this object.
 * waitRegroup stores the callback, and Update fires it with "activate".
 */
using UnityEngine;

[LogicEngineClass]
public class PlayerRegroupAreaBehaviour : MonoBehaviour
{
    LEBCallMethod.MessageCallback callback;
    bool lastState = false;
    [LogicEngineMethod(typeof(void), new string[] { "activate" })]
    public void waitRegroup(LEBCallMethod.MessageCallback _callback)
    {
        callback = _callback;
    }

    void Update()
    {
        foreach (GamePlayManager.PlayerEntity pe in GamePlayManager.Self.playingPlayers)
        {
            Vector3 playerPos = pe.playerController.transform.position;
            if (Vector3.Distance(transform.position, playerPos) <= 1.0f)
            {
                // lastState is set once and not cleared here, so the callback fires at most once
                // per component.
                if (lastState == false && callback != null)
                {
                    lastState = true;
                    callback("activate", null);
                }
            }
        }
    }
}
