using UnityEngine;

/// <summary>
/// Listens for the Konami code (up up down down left right left right B A), which switches the Game Boy mode on
/// and off; the Cosoboi perk switches it too. The Game Boy mode gives the game camera the Game Boy's aspect.
/// </summary>
public class KonamiCodeManager : MonoBehaviour
{
	private static KonamiCodeManager self;

	public static KonamiCodeManager Self
	{
		get { return UtilityMethods.findOrCreate(ref self); }
	}

	private static readonly KeyCode[] code = new KeyCode[] {
		KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.DownArrow,
		KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.B, KeyCode.A };

	// how many keys of the code came in a row
	private int entered;
	private bool gameboyMode;

	void Awake()
	{
		self = this;
	}

	void Update()
	{
		if (!Input.anyKeyDown)
			return;
		if (Input.GetKeyDown(code[entered]))
			entered++;
		else if (entered != 2 || !Input.GetKeyDown(code[0])) // after up up, a third up still leaves up up entered
			entered = Input.GetKeyDown(code[0]) ? 1 : 0;

		if (entered == code.Length)
		{
			entered = 0;
			SetGameboyMode(!gameboyMode);
		}
	}

	public void SetGameboyMode(bool active)
	{
		gameboyMode = active;
		if (CameraController.Self != null)
			CameraController.Self.toggleGameboyMode(active);
	}
}
