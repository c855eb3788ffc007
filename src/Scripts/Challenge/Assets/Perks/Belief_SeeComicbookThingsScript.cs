/// <summary>
/// Sets the static seeComicbookthings flag on Start and clears it on destroy.
/// </summary>
public class Belief_SeeComicbookThingsScript : PerkScript {

	private static bool _seeComicbookThings;
	public static bool seeComicbookthings {
		get {
			return _seeComicbookThings;
		}
	}

	void Start () {
		_seeComicbookThings = true;
	}

	void OnDestroy () {
		_seeComicbookThings = false;
	}

}
