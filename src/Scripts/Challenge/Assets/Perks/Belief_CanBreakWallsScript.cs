/// <summary>
/// Sets a static flag on Start and clears it on destroy; canBreakWalls reads it.
/// </summary>
public class Belief_CanBreakWallsScript : PerkScript {

	private static bool _canBreakWalls;
	public static bool canBreakWalls {
		get {
			return _canBreakWalls;
		}
	}

	void Start () {
		_canBreakWalls = true;
	}

	void OnDestroy () {
		_canBreakWalls = false;
	}

}
