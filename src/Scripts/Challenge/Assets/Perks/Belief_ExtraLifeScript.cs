public class Belief_ExtraLifeScript : PerkScript {

	private static bool _hasExtraLife;
	public static bool hasExtraLife {
		get {
			return _hasExtraLife;
		}
	}

	void Start () {
		if (_hasExtraLife) { return; }
		_hasExtraLife = true;
		if (ChallengeGameplay.Self != null) { Gameplay.lives++; }
	}

	void OnDestroy () {
		if (!_hasExtraLife) { return; }
		_hasExtraLife = false;
		if (ChallengeGameplay.Self != null) { Gameplay.lives--; }
	}

}
