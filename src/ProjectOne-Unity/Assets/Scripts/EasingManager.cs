using UnityEngine;
using System.Collections.Generic;

// Runs every live Easing once a frame, each on the clock of its RenderTimerType (Unity's frame time, or the
// gameplay or interface EvilTimer), and pauses, resumes and removes them by group.
public class EasingManager : MonoBehaviour {

	protected static EasingManager _self;
	public static EasingManager Self
	{
		get { return UtilityMethods.findOrCreate(ref _self); }
	}

	// The named curves of EasingType.CustomAnimationCurve easings and of the game's flashes and jumps.
	public Dictionary<string, AnimationCurve> customCurvesDict = new Dictionary<string, AnimationCurve>()
	{
		{ "NPCJump", new AnimationCurve(new Keyframe(0f, 0f, 4f, 4f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f, -4f, -4f)) },
		{ "BouncingSize", pulse() },
		{ "GraceFlashing", pulse() },
		{ "HitFeedback", pulse() },
		{ "AlertFlash", pulse() },
		{ "CrosshairFlash", pulse() },
		{ "flyingNumber", pulse() },
		{ "moneyFlash", pulse() },
	};

	static List<Easing> easings = new List<Easing>();

	// Up from 0 to 1 at half time and back down to 0.
	static AnimationCurve pulse()
	{
		return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
	}

	void Awake()
	{
		if(_self == null)
			_self = this;
	}

	internal static void addEasing(Easing es)
	{
		easings.Add(es);
		// a manager must be there to run it
		if(_self == null)
			_self = Self;
	}

	void Update()
	{
		if(_self != this)
			return;
		foreach(Easing es in easings.ToArray())
		{
			float dt = es.timerType == RenderTimerType.UnityUpdate ? Time.deltaTime : EvilTimer.deltaTime((int)es.timerType - 1);
			// an easing whose callback fails is dropped, so that it stops neither itself nor the others again
			try
			{
				if(!es.step(dt))
					removeEasing(es);
			}
			catch(System.Exception e)
			{
				removeEasing(es);
				Debug.LogException(e);
			}
		}
	}

	public static void removeEasing(Easing es)
	{
		if(es == null)
			return;
		es.removed = true;
		easings.Remove(es);
	}

	public static void removeEasingGroup(string group)
	{
		foreach(Easing es in easings.FindAll(e => e.group == group))
			removeEasing(es);
	}

	public static void removeAllEasings()
	{
		foreach(Easing es in easings.ToArray())
			removeEasing(es);
	}

	public static void pauseGroup(string group)
	{
		foreach(Easing es in easings.FindAll(e => e.group == group))
			es.pause();
	}

	public static void playGroup(string group)
	{
		foreach(Easing es in easings.FindAll(e => e.group == group))
			es.play();
	}
}
