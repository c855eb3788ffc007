/// <summary>
/// Sets the static hasFreeItem flag on Start and clears it on destroy.
/// </summary>
public class Belief_FreeFirstDispenserItemScript : PerkScript {

	private static bool _hasFreeItem;
	public static bool hasFreeItem {
		get {
			return _hasFreeItem;
		}
	}

	void Start () {
		_hasFreeItem = true;
	}

	void OnDestroy () {
		_hasFreeItem = false;
	}

}
