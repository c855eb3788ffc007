/*
 * Pressing A plays the TESTFADE effect on the PLAYER channel through the audio manager singleton;
 * pressing S stops it. Both calls pass a value of 4.
 */
using UnityEngine;

public class audioTester : MonoBehaviour {

	public int a,b;


	private void Start(){
		// Keeps Update polling while the window is unfocused.
		Application.runInBackground = true;
	}

	private void Update () {
        if (Input.GetKeyDown(KeyCode.A))
        {
            EvilAudioManager.Self.PlaySFX("PLAYER", "TESTFADE", 4, EvilAudioManager.LoopType.NoLoop);
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            EvilAudioManager.Self.StopSFXbyName("PLAYER", "TESTFADE",false,4);
        }


	}
}
