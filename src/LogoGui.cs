/*
 * Hides all logo pieces in Start and then reveals them one at a time, delay seconds apart. After
 * delay times (piece count plus 8) seconds it calls the callback once and destroys itself a second
 * later; without a callback it just disables itself.
 */
using UnityEngine;

public class LogoGui : MonoBehaviour
{
	public delegate void OnComplete ();

	public UITexture[] pieces;
	public float delay;

	int i=0;
	float startTime;
	/// <summary>
	/// Starting far in the past lets the first piece appear on the first Update.
	/// </summary>
	float lastTime = -100;
	OnComplete onComplete;

	public static LogoGui create(OnComplete onComplete = null)
	{
		GameObject go = NGUITools.AddChild (GameOptions.Self.GuiRoot, (GameObject)Resources.Load ("Gui/LogoGui"));
		LogoGui rg = go.GetComponent<LogoGui> ();
		rg.onComplete = onComplete;
		return rg;
	}

	void Start()
	{
		startTime = Time.time;
		foreach (UITexture t in pieces)
			t.color = Color.clear;
	}

	void Update()
	{
		if (Time.time - lastTime > delay && i < pieces.Length)
		{
			lastTime = Time.time;
			pieces[i].color = Color.white;
			i++;
		}
		if (i == 5)
		{
			pieces[i].color = Color.Lerp(new Color(1,1,1,0), Color.white, (Time.time-lastTime) / 0.5f);
		}

		if (Time.time - startTime > delay * (pieces.Length+8))
		{
			if (onComplete != null)
			{
				onComplete();
				onComplete = null;
				Destroy(gameObject, 1);
			}
			else
			{
				this.enabled = false;
			}
		}
	}
}
