/// <summary>
/// In Belsalor games, registers one SupportMeteors rain system that drops supercharger meteor
/// bullets, with delays between 300 and 420. A static flag lets only the first instance register
/// it, and only that owner removes it on destroy.
/// </summary>
public class Belief_SupportMeteorsScript : PerkScript {

	private static bool _isRainActive;
	public static bool isRainActive {
		get {
			return _isRainActive;
		}
	}

	private float minDelay = 300f;
	private float maxDelay = 420f;
	private string bullet = "FallingMagicMeteorBullet";
	private string payload = "supercharger";
	private bool ownsRain;

	void Start () {
		// Later instances return here without setting ownsRain.
		if (_isRainActive) { return; }
		_isRainActive = true;
		ownsRain = true;
		if (BelsalorGameplay.Self != null) { BelsalorGameplay.Self.addMeteorSystem("SupportMeteors", new MeteorRainSystem(minDelay, maxDelay, bullet, payload)); }
	}

	void OnDestroy () {
		if (!ownsRain) { return; }
		_isRainActive = false;
		if (BelsalorGameplay.Self != null) { BelsalorGameplay.Self.removeMeteorSystem("SupportMeteors"); }
	}

}
