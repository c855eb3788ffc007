/*
 * Adds a SetMotorBehaviour component to the controller object of every player in GamePlayManager's
 * playing list, run inside three nested Easing.easeNextFrame callbacks started from Start.
 */
using UnityEngine;

public class InitMatchMode : MonoBehaviour
{
    void Start()
    {
        Easing.easeNextFrame(string.Empty, delegate(Easing es)
        {
            Easing.easeNextFrame(string.Empty, delegate(Easing _es)
            {
                Easing.easeNextFrame(string.Empty, delegate(Easing __es)
                {
                    foreach (GamePlayManager.PlayerEntity pent in GamePlayManager.Self.playingPlayers)
                    {
                        pent.playerController.gameObject.AddComponent<SetMotorBehaviour>();
                    }
                });
            });
        });
    }

}
