/*
 * Plays a horizontal sprite-sheet animation on the UITexture while it is enabled and the game is
 * not paused, advancing one frame every frameTime seconds and wrapping back to 0 after the last
 * column.
 */
using UnityEngine;

public class SuperchargedManeGui : MonoBehaviour
{
	public float frameTime;
	public int columns = 4;

	float lastFrame;
	int frame;

	UITexture texture;

	void Awake()
	{
		texture             = GetComponent<UITexture>();
		texture.enabled     = false;
	}

	public void toggleSuperchargedMane(bool enabled)
	{
		texture.enabled     = enabled;
	}

	float flashTimer;

	void Update()
	{
		if (!texture.enabled || GamePlayManager.gamePaused)
		{
			return;
		}

		if (Time.time - lastFrame > frameTime)
		{
			if (frame + 1 >= columns)
			{
				frame = 0;
			}
			else
			{
				frame++;
			}

			setFrame();
		}
	}

	void setFrame()
	{
		// Each frame is a 1/columns slice: with 4 columns, frame 2 starts at x 0.5 with width
		// 0.25.
		texture.uvRect = new Rect((1f/ columns) * frame, 0, 1f / columns, 1);

		lastFrame = Time.time;
	}
}
