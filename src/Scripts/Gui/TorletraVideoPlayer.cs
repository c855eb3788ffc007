using UnityEngine;

/// <summary>
/// Plays the story and demo videos on its screen: it keeps the clip (the video material), tells the
/// logic block that asked for it when the video starts and ends, and then goes on to the next scene
/// or back to the main menu. A press of Confirm or Cancel skips the video when the key is let go, so that the
/// menu it goes back to does not take the same press.
/// </summary>
public class TorletraVideoPlayer : MonoBehaviour
{
	public static TorletraVideoPlayer Self;

	public Renderer screen;
	public float videoLength = 10f;

	public Material clip;
	public bool playing;

	private float startTime;
	private string nextSceneName;
	private bool goToMain;
	private LEBlock caller;

	void Awake()
	{
		Self = this;
	}

	public void playVideo(string videoMaterialName, string _nextSceneName = "", bool _goToMain = true, LEBlock _caller = null)
	{
		clip = (Material)Resources.Load(videoMaterialName);
		if (screen != null && clip != null)
			screen.material = clip;
		nextSceneName = _nextSceneName;
		goToMain = _goToMain;
		caller = _caller;
		startTime = Time.time;
		playing = true;
		if (caller != null)
			caller.propagate("OnStart");
	}

	void Update()
	{
		if (!playing)
			return;
		Rewired.Player systemPlayer = Rewired.ReInput.players.SystemPlayer;
		if (Time.time - startTime >= videoLength || systemPlayer.GetButtonUp("Confirm") || systemPlayer.GetButtonUp("Cancel"))
			videoEnded();
	}

	private void videoEnded()
	{
		playing = false;
		if (VideoSubtitles.Self != null)
			VideoSubtitles.Self.setSubtitle(string.Empty, 0f);
		if (caller != null)
			caller.propagate("OnEnd");
		if (goToMain)
			EvilGameManager.Self.gameStates.changeToState("MainMenu");
		else if (!nextSceneName.IsNullOrEmpty())
			UnityEngine.SceneManagement.SceneManager.LoadScene(nextSceneName);
	}
}
