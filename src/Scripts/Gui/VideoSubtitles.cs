using UnityEngine;

/// <summary>
/// The subtitle line under the story videos: a text shown for a given time.
/// </summary>
public class VideoSubtitles : MonoBehaviour
{
	public static VideoSubtitles Self;

	public UILabel label;

	private float hideTime;

	void Awake()
	{
		Self = this;
	}

	public void setSubtitle(string text, float lifetime)
	{
		label.text = text;
		hideTime = Time.time + lifetime;
	}

	void Update()
	{
		if (label.text != string.Empty && Time.time >= hideTime)
			label.text = string.Empty;
	}
}
