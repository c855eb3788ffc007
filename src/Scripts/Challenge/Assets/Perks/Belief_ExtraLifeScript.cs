/// <summary>
/// Adds one extra life while held. The first instance sets the static flag and, in a challenge
/// game, adds a life; only that owning instance undoes both on destroy.
/// </summary>
public class Belief_ExtraLifeScript : PerkScript {

	private static bool _hasExtraLife;
	public static bool hasExtraLife {
		get {
			return _hasExtraLife;
		}
	}

	private bool ownsExtraLife;

	void Start () {
		// Later instances return here, so they never own the life.
		if (_hasExtraLife) { return; }
		_hasExtraLife = true;
		ownsExtraLife = true;
		if (ChallengeGameplay.Self != null) { Gameplay.lives++; }
	}

	void OnDestroy () {
		if (!ownsExtraLife) { return; }
		_hasExtraLife = false;
		if (ChallengeGameplay.Self != null) { Gameplay.lives--; }
	}

}
