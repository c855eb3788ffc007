/*
 * Shows a loading screen built from a prefab. create picks a random background, a random overlay
 * and a random loading text, and stores the instance in a static field that Self returns.
 * setProgress fills the bar. close clears that static field and starts a fade-out, destroying the
 * object when the fade completes.
 */
using UnityEngine;
using System;

public class LoadingGui : MonoBehaviour
{
	private static LoadingGui _self;

	public UISprite bar;
	public UITexture overlay;
	public UITexture background;
	public UILabel label;

	public Texture2D[] randomOverlays;
	public Texture2D[] randomBackgrounds;
	public Texture2D ps4Image;
	public GameObject ps4labelsRoot;

	float lastProgress;

	public static LoadingGui Self 
	{
		get
		{
			return _self;
		}
	}

	public static LoadingGui create()
	{
		GameObject go = (GameObject)Instantiate (Resources.Load ("GuiPrefabs/LoadingGui"));
		LoadingGui rg = go.GetComponent<LoadingGui> ();
		_self = rg;
		// Random.Range with int bounds excludes the max, so every array index can be picked; both
		// arrays must be non-empty.
		rg.background.mainTexture = rg.randomBackgrounds [UnityEngine.Random.Range (0, rg.randomBackgrounds.Length)];
		rg.overlay.mainTexture = rg.randomOverlays [UnityEngine.Random.Range (0, rg.randomOverlays.Length)];
		rg.rollLabel ();
		rg.lastProgress = Time.realtimeSinceStartup;
		return rg;
	}

	void rollLabel()
	{
		int i = 1;
		// Counts consecutive catalog keys from 1: with keys 1 to 3 present, i ends at 4 and
		// Range(1, 4) picks 1, 2 or 3.
		while (CatalogManager.containKey ("LOADING_TEXT_" + i.ToString()))
			i++;
		label.text = CatalogManager.Self["LOADING_TEXT_" + UnityEngine.Random.Range(1, i).ToString()];
	}

	public Easing close()
	{
		// Self returns null from here on, while the object itself stays until the fade completes.
		_self = null;
		return EvilCameraManager.Self.FadeOutColor (Color.white, GameOptions.Self.menuAppearTime, EasingType.Linear)
			.setOnEasingComplete (delegate(Easing es) {
				GameObject.Destroy(gameObject);
			});
	}

	public void setProgress(float p)
	{
		bar.fillAmount = p;
	}
}
