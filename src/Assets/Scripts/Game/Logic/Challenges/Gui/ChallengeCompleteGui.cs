/*
 * Shows the result screen at the end of a challenge level. A static factory instantiates the
 * prefab, stores the three callbacks and the outcome, and routes each button through one of the
 * three handlers. On Start, the screen picks one of three layouts (level won with more to go,
 * final level won, or lost), fills the coin labels and reports the result to analytics. Each
 * handler ignores clicks for a short delay and after any handler has already fired, then fades the
 * camera to white and runs its callback only when the fade ends. Removing the screen is left to
 * destroy().
 */
using UnityEngine;

public class ChallengeCompleteGui : MonoBehaviour {

  public delegate void OnComplete();

	public GameObject levelWinIcon;
	public GameObject challengeCompleteIcon;
	public GameObject loseIcon;

	public GameObject levelLabel;
	
	public UILabel title;
	public UILabel levelNumberLabel;

	public UILabel earnedCoinsLabel;
	public UILabel totalCoinsLabel;

  public GameObject levelWinButtons;
  public GameObject challengeCompleteButtons;
  public GameObject loseButtons;

  public SimpleGameMenuButtonBehaviour levelWinButton;
  public SimpleGameMenuButtonBehaviour challengeCompleteButton;
  public SimpleGameMenuButtonBehaviour lostRetryButton;
  public SimpleGameMenuButtonBehaviour lostExitButton;

	private OnComplete onForfait;
	private OnComplete onRetry;
	private OnComplete onContinue;

  private int levelI;
  private int levelCount;
	private bool status;

	private float startTime;
	/// <summary>
	/// Seconds after Start during which every handler ignores clicks, measured against startTime.
	/// </summary>
	private float buttonsDisabledTime = 0.8f;

	/// <summary>
	/// Shared by all three handlers, so the first accepted click blocks the other buttons as well
	/// as repeats of itself.
	/// </summary>
	private bool closing = false;
	
	/// <summary>
	/// The prefab must carry this component and have every public field assigned, since Start and
	/// the button wiring use them without null checks.
	/// </summary>
	public static ChallengeCompleteGui create(OnComplete onForfait, OnComplete onContinue, OnComplete onRetry, int levelI, int levelCount, bool status)
	{
		GameObject resultsGui = (GameObject) Instantiate(Resources.Load("GuiPrefabs/ChallengeCompleteGui"));
		ChallengeCompleteGui ccg = resultsGui.GetComponent<ChallengeCompleteGui>();
		
		ccg.onForfait = onForfait;
		ccg.onRetry = onRetry;
		ccg.onContinue = onContinue;
		ccg.status = status;
    ccg.levelI = levelI;
    ccg.levelCount = levelCount;

    // Buttons call the instance handlers rather than the raw callbacks, so the delay and closing
    // guards apply to every click.
    ccg.levelWinButton.setOnClick(delegate { ccg.OnContinue(); });
    ccg.challengeCompleteButton.setOnClick(delegate { ccg.OnContinue(); });
    ccg.lostRetryButton.setOnClick(delegate { ccg.OnRetry(); });
    ccg.lostExitButton.setOnClick(delegate { ccg.OnForfait(); });

		return ccg;
	}

	private void Start() {
		startTime = Time.time;
		EvilAudioManager.Self.PlayMusic("winningtheme", false);

		string result = "lose";
		if (status)
		{
			result = "complete";

      // A win with levelI below levelCount means more levels remain, for example 2 and 5 showing
      // "2 / 5"; when they are equal the whole challenge is complete.
      if (levelI != levelCount)
      {
        title.text = CatalogManager.Self["CHALLENGE_LEVEL_COMPLETE"];

        levelWinIcon.SetActive(true);
        levelWinButtons.SetActive(true);
        levelLabel.SetActive(true);
        levelNumberLabel.gameObject.SetActive(true);

        levelNumberLabel.text = levelI.ToString() + " / " + levelCount.ToString();
      }
			else
			{
				title.text = CatalogManager.Self["CHALLENGE_COMPLETE"];
				
				challengeCompleteIcon.SetActive(true);
        challengeCompleteButtons.SetActive(true);
			}
		}
		else
		{
			title.text = CatalogManager.Self["CHALLENGE_GAMEOVER"];
			
			loseIcon.SetActive(true);
      loseButtons.SetActive(true);
		}

		AnalyticsHelper.ChallengeComplete(result);

		earnedCoinsLabel.text = "+" + GamePlayManager.Self.levelEarnedBiscuits.ToString() + " [coin]";
		// The total adds this level's biscuits to the challenge's running biscuits, for example 30
		// and 120 giving "+150 [coin]".
		totalCoinsLabel.text = "+" + (GamePlayManager.Self.levelEarnedBiscuits + ChallengeGameplay.Self.challengeEarnedBiscuits) + " [coin]";
	}

	public void OnForfait()
	{
		if (Time.time - startTime < buttonsDisabledTime) return;

		if (closing) return;

		// Set before the fade starts, so clicks during the one-second fade are dropped and each
		// callback runs at most once per instance.
		closing = true;

		EvilCameraManager.Self.FadeOutColor(Color.white, 1f, EasingType.Linear).setOnEasingComplete( delegate (Easing es) {
			if(onForfait != null) onForfait();
		});
	}
	
	public void OnContinue()
	{
		if (Time.time - startTime < buttonsDisabledTime) return;

		if (closing) return;

		closing = true;
		
		EvilCameraManager.Self.FadeOutColor(Color.white, 1f, EasingType.Linear).setOnEasingComplete( delegate (Easing es) {
			if(onContinue != null) onContinue();
		});
	}
	
	public void OnRetry()
	{
    if (Time.time - startTime < buttonsDisabledTime) return;

		if (closing) return;

		closing = true;
		
		EvilCameraManager.Self.FadeOutColor(Color.white, 1f, EasingType.Linear).setOnEasingComplete( delegate (Easing es) {
			if(onRetry != null) onRetry();
		});
	}
	public void destroy()
	{
		Destroy(gameObject);
	}
}
