using UnityEngine;

/// <summary>
/// The "press the button" prompt on a player's hud: pressButton() gives the press feedback,
/// a quick squash of the prompt.
/// </summary>
public class PressButtonGui : MonoBehaviour {
	public PlayerController player;
	public float pressScale = 0.8f;
	public float pressTime = 0.2f;

	private Easing pressEasing;

	public void pressButton(){
		if( pressEasing != null )
			pressEasing.clear();
		transform.localScale = Vector3.one * pressScale;
		pressEasing = Easing.easeFloat( pressScale, 1f, pressTime, EasingType.OutCubic, RenderTimerType.UnityUpdate )
			.setOnEasingProgressFloat( (Easing es, float val) => {
				if( this != null )
					transform.localScale = Vector3.one * val;
			});
	}
}
