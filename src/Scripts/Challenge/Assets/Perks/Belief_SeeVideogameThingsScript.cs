/// <summary>
/// Sets the static seeVideogameThings flag on Start and clears it on destroy.
/// </summary>
public class Belief_SeeVideogameThingsScript : PerkScript {

	private static bool _seeVideogameThings;
	public static bool seeVideogameThings {
		get {
			return _seeVideogameThings;
		}
	}

	void Start () {
		_seeVideogameThings = true;
	}

	void OnDestroy () {
		_seeVideogameThings = false;
	}

}
