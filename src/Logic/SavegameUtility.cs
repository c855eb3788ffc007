using UnityEngine;

/// <summary>
/// Saves the player's profile once at the end of a frame in which a save was asked for
/// (TorletraProfileSavegame.scheduleSave), however many times it was asked.
/// </summary>
public class SavegameUtility : MonoBehaviour
{
	private static SavegameUtility self;
	private static bool _saveAtFrameEnd;

	public static bool saveAtFrameEnd
	{
		get { return _saveAtFrameEnd; }
		set
		{
			_saveAtFrameEnd = value;
			if (value && self == null)
				self = UtilityMethods.findOrCreate<SavegameUtility>();
		}
	}

	void Awake()
	{
		self = this;
	}

	void LateUpdate()
	{
		if (!_saveAtFrameEnd)
			return;
		_saveAtFrameEnd = false;
		TorletraProfileSavegame.saveAll();
	}
}
