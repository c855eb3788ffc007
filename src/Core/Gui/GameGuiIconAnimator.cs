/*
 * Animates an icon by moving its UV window across a sprite sheet. It rests on an idle frame for 1
 * to 3 seconds, then briefly shows one of four other frames before returning to idle. All fields
 * start at zero, so the first Update past time zero shows the idle frame.
 */
using UnityEngine;

public class GameGuiIconAnimator : MonoBehaviour {

	private float lastChange;
    private float nextPose;
    private float nextDelta;
    private UITexture tex;
	void Start () {
        tex = GetComponent<UITexture>();
	}

	void Update () {
		if (Time.time - lastChange > nextDelta){
            lastChange = Time.time;
            if (nextPose == 0)
            {
                // Idle frame; nextDelta sets how long it is held before the chosen frame appears.
                tex.uvRect = new Rect(0, 0.75f, tex.uvRect.width, tex.uvRect.height);
                nextDelta = 1 + Random.Range(0f, 2f);
                // On a roll of 0 to 99, values below 70 (70%) pick the quick 0.075 s frame, and
                // 70–79, 80–89 and 90–99 each pick one of the 0.5 s frames.
                int choice = Random.Range(0, 100);
                if (choice < 70)
                {
                    nextPose = 1;
                }
                if (choice >= 70 && choice < 80)
                {
                    nextPose = 2;
                }
                if (choice >= 80 && choice < 90)
                {
                    nextPose = 3;
                }
                if (choice >= 90 && choice < 100)
                {
                    nextPose = 4;
                }
            }

            else if (nextPose == 1)
            {
                tex.uvRect = new Rect(0, 0.5f, tex.uvRect.width, tex.uvRect.height);
                nextDelta = 0.075f;
                nextPose = 0;
            }

            else if (nextPose == 2)
            {
                tex.uvRect = new Rect(0.25f, 0.75f, tex.uvRect.width, tex.uvRect.height);

                nextDelta = 0.5f;
                nextPose = 0;
            }

            else if (nextPose == 3)
            {
                tex.uvRect = new Rect(0.5f, 0.75f, tex.uvRect.width, tex.uvRect.height);

                nextDelta = 0.5f;
                nextPose = 0;
            }


            else if (nextPose == 4)
            {
                tex.uvRect = new Rect(0.25f, 0.25f, tex.uvRect.width, tex.uvRect.height);

                nextDelta = 0.5f;
                nextPose = 0;
            }    	
        }
	}
}
