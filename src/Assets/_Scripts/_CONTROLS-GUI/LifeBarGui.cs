/*
 * Shows a pooled health bar over a character: a red bar jumps straight to the current health,
 * while a yellow bar lags behind and then chases it down. create takes a bar from the pool, seeds
 * both fills from the character's health and subscribes to its damage and healing blinks.
 * LateUpdate animates the chase, fades the bar in or out, counts down an optional lifetime and
 * pins the bar to the character's screen position. closeGui unsubscribes and starts the fade-out,
 * after which the bar deactivates itself and returns to the shared static queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LifeBarGui : ProgressiveDepthGui
{
	public UISprite redBar;
	public UISprite yellowBar;
	public Transform linkedTransform;
	CharacterController controller;
	[HideInInspector]
	public Transform position;
	float? lifeTime = null;
	AutofitUIWidget autofitUtility;

	public float barChaseSpeed = 0.15f;
	public float barShockTimeAfterHit = 0.25f;
	bool barsAreAligned = true;

	public Vector2 normalBarUiSize;
	public Vector2 smallBarUiSize;

	public float maxSpeedUp = 3.0f;
	public float fullAccelerationTime = 2.0f;


	public float fadeSpeed = 10;
	float start;
	bool fadingOut = false;

	float barCurrentShockTime;
	float currentSpeedUp = 0.0f;

	static int currentDepth = 0;
	/// <summary>
	/// Free bars wait in the queue, while the list holds every bar made, pooled or live, so
	/// clearAllLifeBarGuis can destroy them all.
	/// </summary>
	static Queue<LifeBarGui> freeLifeBarGuis = new Queue<LifeBarGui> ();
	static List<LifeBarGui> allLifeBarGuis = new List<LifeBarGui> ();
	static int guisToCache = 16;
	
	protected override bool areAllGuisFree ()
	{
		return freeLifeBarGuis.Count == allLifeBarGuis.Count;
	}
	
	/// <summary>
	/// Reuses a queued bar when one exists. Otherwise it instantiates the LifeBar prefab under the
	/// shared panel and registers it. Either way the bar is then passed to setProgressiveDepth with
	/// the shared depth counter.
	/// </summary>
	static LifeBarGui getFreeLifeBarGui ()
	{
		LifeBarGui guiClone;
		if (freeLifeBarGuis.Count == 0) {
			guiClone = NGUITools.AddChild (GameOptions.Self.LifeBarsPanel, (GameObject)Resources.Load ("Gui/LifeBar")).GetComponent<LifeBarGui> ();
			allLifeBarGuis.Add (guiClone);
		} else {
			guiClone = freeLifeBarGuis.Dequeue ();
			guiClone.gameObject.SetActive (true);
		}
		setProgressiveDepth (guiClone, ref currentDepth);
		return guiClone;
	}

	public static void cacheLifeBarGuis ()
	{
		for (int i = 0; i < guisToCache; ++i) {
			LifeBarGui guiClone = NGUITools.AddChild (GameOptions.Self.LifeBarsPanel, (GameObject)Resources.Load ("Gui/LifeBar")).GetComponent<LifeBarGui> ();
			allLifeBarGuis.Add (guiClone);
			guiClone.recycle ();
		}
	}

	void recycle ()
	{
		gameObject.SetActive (false);
		fadingOut = false;
		freeLifeBarGuis.Enqueue (this);
	}



	public static void clearAllLifeBarGuis ()
	{
		freeLifeBarGuis.Clear ();
		foreach (LifeBarGui lbg in allLifeBarGuis) {
			if (lbg != null) {
				DestroyImmediate (lbg.gameObject);
			}
		}
		allLifeBarGuis.Clear ();
	}

	void Awake ()
	{
		base.Awake ();
		autofitUtility = GetComponent<AutofitUIWidget> ();
	}

	public static LifeBarGui create (CharacterController controller, Transform position, float? lifeTime, int initialDamage, bool smallBar)
	{
		LifeBarGui script = getFreeLifeBarGui ();
		script.linkedTransform = controller.characterPrefab.flyingNumbers;
		script.mainWidget.alpha = 0.0f;
		script.controller = controller;
		script.transform.position = position.position;
		script.position = position;
		script.lifeTime = lifeTime;
		if (smallBar) {
			script.autofitUtility.size = new Vector2 (script.smallBarUiSize.x, script.smallBarUiSize.y);
		} else {
			script.autofitUtility.size = new Vector2 (script.normalBarUiSize.x, script.normalBarUiSize.y);
		}
		script.autofitUtility.updateSize ();
		script.start = EvilTimer.time ();
		script.redBar.fillAmount = controller.healthPercentage;
		script.yellowBar.fillAmount = controller.healthPercentage;
		controller.damageReceiver.onDamageBlink += script.onDamage;
		controller.damageReceiver.onHealingBlink += script.onHeal;
		// Subtracts the initial damage from the fill just seeded from current health, so a bar
		// created on a hit already shows the drop and starts the shock delay.
		script.onDamage (initialDamage, null);
		return script;
	}

	public void setBarEmpty ()
	{
		redBar.fillAmount = 0.0f;
		if (barsAreAligned)
			barCurrentShockTime = barShockTimeAfterHit;
	}

	private void onHeal (int heal, CharacterController trueDealer)
	{
		redBar.fillAmount += Mathf.Abs((float)heal) / controller.maxHealthPoints;
		yellowBar.fillAmount += Mathf.Abs((float)heal) / controller.maxHealthPoints;
	}

	private void onDamage (int damage, CharacterController trueDealer)
	{
		redBar.fillAmount -= ((float)damage) / controller.maxHealthPoints;
		if (barsAreAligned)
			barCurrentShockTime = barShockTimeAfterHit;
	}
	
	public void closeGui ()
	{
		if (fadingOut) {
			return;
		}
		fadingOut = true;
		start = EvilTimer.time ();
		if (controller != null) {
			controller.damageReceiver.onDamageBlink -= onDamage;
			controller.damageReceiver.onHealingBlink -= onHeal;
		}
	}

	public void refresh (float time = 20.0f)
	{
		if (lifeTime != null) {
			lifeTime += time;
		}
	}
	
	void LateUpdate ()
	{
		// While yellow is above red, it first waits out the shock time after a hit. It then drops
		// with a speed-up factor that grows linearly to maxSpeedUp over fullAccelerationTime. With
		// the defaults, after 1 second of chasing the factor is 1.5, so yellow falls 0.15 * 1.5 =
		// 0.225 of the bar per second.
		if (yellowBar.fillAmount <= redBar.fillAmount) {
			yellowBar.fillAmount = redBar.fillAmount;
			barsAreAligned = true;
			currentSpeedUp = 0.0f;
		} else {
			barsAreAligned = false;
			if (barCurrentShockTime > 0.0f)
				barCurrentShockTime -= EvilTimer.deltaTime ();
			else {
				currentSpeedUp = Mathf.Min (currentSpeedUp + maxSpeedUp * EvilTimer.deltaTime () / fullAccelerationTime, maxSpeedUp);
				yellowBar.fillAmount -= EvilTimer.deltaTime () * barChaseSpeed * currentSpeedUp;
			}
		}

		// k rises from 0 to 1 over 1/fadeSpeed seconds after start, which is 0.1 s at the default
		// of 10. The bar fades in after create, and once closeGui resets start it fades out and
		// recycles itself when k reaches 1.
		float k = Mathf.Clamp01 ((EvilTimer.time () - start) * fadeSpeed);
		if (fadingOut) {
			mainWidget.alpha = 1.0f - k;
			if (k >= 1.0f) {
				recycle ();
				return;
			}
		} else {
			mainWidget.alpha = k;
		}

		if (lifeTime != null) {
			lifeTime -= EvilTimer.deltaTime ();
			if (lifeTime.Value <= 0.0f)
				closeGui ();
		}
		if (redBar.fillAmount <= 0.0f || !controller.visible || linkedTransform == null) {
			closeGui ();
		}
		if (linkedTransform == null)
			return;
		Vector3 pos = Camera.main.WorldToViewportPoint (linkedTransform.position);
		Camera rootCam =  GameOptions.Self.GuiRootCamera;

		// Converts the viewport position, 0 to 1 on each axis, into pixels relative to the centre
		// of the GUI root camera.
		transform.localPosition = new Vector3 (rootCam.pixelWidth * (pos.x - 0.5f), rootCam.pixelHeight * (pos.y - 0.5f), 0);
	}
}
