using UnityEngine;

public class GameGuiIconAnimator : MonoBehaviour {

	private float lastChange;
    private float i;
    private float nextDelta;
    private UITexture tex;
	void Start () {
        tex = GetComponent<UITexture>();
	}

	void Update () {
		if (Time.time - lastChange > nextDelta){
            lastChange = Time.time;
            if (i == 0)
            {
                tex.uvRect = new Rect(0, 0.75f, tex.uvRect.width, tex.uvRect.height);
                nextDelta = 1 + Random.Range(0f, 2f);
                int choice = Random.Range(0, 100);
                if (choice < 70)
                {
                    i = 1;
                }
                if (choice >= 70 && choice < 80)
                {
                    i = 2;
                }
                if (choice >= 80 && choice < 90)
                {
                    i = 3;
                }
                if (choice >= 90 && choice < 100)
                {
                    i = 4;
                }
            }

            else if (i == 1)
            {
                tex.uvRect = new Rect(0, 0.5f, tex.uvRect.width, tex.uvRect.height);
                nextDelta = 0.075f;
                i = 0;
            }

            else if (i == 2)
            {
                tex.uvRect = new Rect(0.25f, 0.75f, tex.uvRect.width, tex.uvRect.height);

                nextDelta = 0.5f;
                i = 0;
            }

            else if (i == 3)
            {
                tex.uvRect = new Rect(0.5f, 0.75f, tex.uvRect.width, tex.uvRect.height);

                nextDelta = 0.5f;
                i = 0;
            }


            else if (i == 4)
            {
                tex.uvRect = new Rect(0.25f, 0.25f, tex.uvRect.width, tex.uvRect.height);

                nextDelta = 0.5f;
                i = 0;
            }    	
        }
	}
}
