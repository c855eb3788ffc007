using UnityEngine;

/// <summary>
/// The cheats (the console outside the editor) are on once the player types code, the secret set on this object
/// in the scene. With no code set, they stay off.
/// </summary>
public class CheatCode : MonoBehaviour
{
	private static CheatCode self;

	public static CheatCode Self
	{
		get { return UtilityMethods.findOrCreate(ref self); }
	}

	public string code = string.Empty;

	public bool active { get; private set; }

	// the last characters typed, as many as the code has
	private string typed = string.Empty;

	void Awake()
	{
		self = this;
	}

	void Update()
	{
		if (active || code.Length == 0 || Input.inputString.Length == 0)
			return;
		typed += Input.inputString;
		if (typed.Length > code.Length)
			typed = typed.Substring(typed.Length - code.Length);
		active = typed == code;
	}
}
