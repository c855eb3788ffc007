using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The speech balloon a character pops over its head (taunts, excuses, super moves, logic blocks):
/// pooled like the other balloons, it follows the character's flying-numbers anchor and closes
/// itself when its time is up. A character says one thing at a time.
/// </summary>
public class TalkBalloonBehaviour : ProgressiveDepthGui
{
	private static int currentDepth = 0;
	private static Queue<TalkBalloonBehaviour> freeTalkBalloonGuis = new Queue<TalkBalloonBehaviour>();
	private static List<TalkBalloonBehaviour> allTalkBalloonGuis = new List<TalkBalloonBehaviour>();
	private static int guisToCache = 4;
	private const string prefabPath = "GuiPrefabs/Baloons/TalkBaloon";

	private CharacterController owner;
	private Transform target;
	private UILabel label;
	private float startTime;
	private float duration;
	private bool closing = false;

	protected override bool areAllGuisFree()
	{
		return freeTalkBalloonGuis.Count == allTalkBalloonGuis.Count;
	}

	private static TalkBalloonBehaviour makeTalkBalloonGui()
	{
		TalkBalloonBehaviour tGui = NGUITools.AddChild(GameOptions.Self.InfoBalloonsPanel, ResourceManager.loadGameObject(prefabPath)).GetComponent<TalkBalloonBehaviour>();
		allTalkBalloonGuis.Add(tGui);
		return tGui;
	}

	private static TalkBalloonBehaviour getFreeTalkBalloonGui()
	{
		TalkBalloonBehaviour tGui;
		if (freeTalkBalloonGuis.Count == 0)
		{
			tGui = makeTalkBalloonGui();
		}
		else
		{
			tGui = freeTalkBalloonGuis.Dequeue();
			tGui.gameObject.SetActive(true);
		}
		setProgressiveDepth(tGui, ref currentDepth);
		return tGui;
	}

	public static void cacheTalkBaloonGuis()
	{
		for (int i = 0; i < guisToCache; i++)
			makeTalkBalloonGui().recycle();
	}

	public static void clearAllTalkBalloonGuis()
	{
		freeTalkBalloonGuis.Clear();
		foreach (TalkBalloonBehaviour tGui in allTalkBalloonGuis)
		{
			if (tGui != null)
				DestroyImmediate(tGui.gameObject);
		}
		allTalkBalloonGuis.Clear();
	}

	/// <summary>
	/// Shows text over the anchor of the speaking character for duration seconds.
	/// </summary>
	public static TalkBalloonBehaviour create(string text, Transform anchor, CharacterController speaker, float duration = 2f)
	{
		if (speaker != null && speaker.myTalkBalloon != null)
			speaker.myTalkBalloon.close();

		TalkBalloonBehaviour tGui = getFreeTalkBalloonGui();
		tGui.closing = false;
		tGui.label.text = text;
		tGui.target = anchor;
		tGui.owner = speaker;
		tGui.duration = duration;
		tGui.startTime = EvilTimer.time(0);
		tGui.LateUpdate();

		UIFadeIn fi = tGui.gameObject.AddComponent<UIFadeIn>();
		fi.easingType = EasingType.OutCubic;
		return tGui;
	}

	protected new void Awake()
	{
		base.Awake();
		label = GetComponentInChildren<UILabel>();
	}

	void Update()
	{
		if (!closing && EvilTimer.time(0) - startTime >= duration)
			close();
	}

	void LateUpdate()
	{
		if (target == null)
		{
			if (!closing)
				close();
			return;
		}
		if (Camera.main == null || GamePlayManager.gamePaused)
			return;

		Vector3 newPosition = Camera.main.WorldToViewportPoint(target.position);
		newPosition.z = 0;
		transform.position = GameOptions.Self.GuiRoot.GetComponentInChildren<Camera>().ViewportToWorldPoint(newPosition);
	}

	/// <summary>
	/// Fades the balloon out and gives it back to the pool.
	/// </summary>
	public void close()
	{
		if (closing) return;
		closing = true;

		UIFadeIn fi = GetComponent<UIFadeIn>();
		if (fi != null)
			DestroyImmediate(fi);

		UIFadeOut fo = gameObject.AddComponent<UIFadeOut>();
		fo.easingType = EasingType.OutQuintic;
		fo.onComplete += recycle;
	}

	private void recycle()
	{
		if (owner != null && owner.myTalkBalloon == this)
			owner.myTalkBalloon = null;
		owner = null;
		target = null;

		UIFadeOut fo = GetComponent<UIFadeOut>();
		if (fo != null)
			DestroyImmediate(fo);

		gameObject.SetActive(false);
		freeTalkBalloonGuis.Enqueue(this);
	}
}
