using UnityEngine;

public class PlayerActionPlaceholderSuper : CharacterController.Action {
    protected override void _startAction() {

        playerController.myTalkBalloon = TalkBalloonBehaviour.create(
            "N.Y.I.",
            playerController.characterPrefab.flyingNumbers,
            playerController
            );

        SceneManager.Self.AddGamePrefab("StaticObjects/Effects/ExplosionShockwaveAir", 
                                        controller.transform.position + new Vector3(0, .1f, 0), 
                                        Quaternion.Euler(90.0f, 0.0f, Random.Range(0, 360)), 
                                        null).GetComponent<ExplosionAreaTween>().setRadius(1.0f);


        // Flags are cleared before finishAction(true), so the action ends in the same call that
        // started it.
        animStateBusy = false;
        actionIsActive = false;
        finishAction(true);
    }
}
