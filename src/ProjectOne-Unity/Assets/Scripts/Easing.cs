using UnityEngine;

// One tween: it moves a value (a float, a Vector3, a transform's position or rotation, or a transform along a
// path) from its start to its end over easeTime seconds of its timer, shaped by an EasingType curve.
// EasingManager steps every live easing once a frame; the setters chain, so an easing is built in one expression.
public class Easing
{
	public delegate void onEasingCompleteDelegate(Easing es);
	public delegate void onEasingStartDelegate(Easing es);
	public delegate void onEasingProgressFloatDelegate(Easing es, float val);
	public delegate void onEasingProgressVector3Delegate(Easing es, Vector3 val);

	enum Target { Value, Position, Rotation, Path, NextFrame }

	public string group = string.Empty;
	public RenderTimerType timerType = RenderTimerType.UnityUpdate;
	public EasingType type = EasingType.Linear;
	EasingLoopType loopType = EasingLoopType.None;
	// length of one run in seconds; setting it to 0 ends the easing at its next step
	public float easeTime;
	// seconds run since the easing started (after its delay)
	public float elapsed;
	float delay;
	public object param;
	bool paused;

	Target target = Target.Value;
	Vector3 from, to;
	Quaternion fromRotation, toRotation;
	Transform transform;
	Space space = Space.World;
	PathScript path;
	float startNode = -1, endNode = -1;
	bool alignWithSpeed;
	string curveName = string.Empty;

	bool started;
	bool backwards;
	bool waiting;
	int createdFrame;
	internal bool removed;
	System.Collections.Generic.List<Easing> queued = new System.Collections.Generic.List<Easing>();

	onEasingCompleteDelegate onComplete;
	onEasingStartDelegate onStart;
	onEasingProgressFloatDelegate onProgressFloat;
	onEasingProgressVector3Delegate onProgressVector3;

	public Easing()
	{
		createdFrame = Time.frameCount;
	}

	static Easing create(Vector3 from, Vector3 to, float time, EasingType type, string group, RenderTimerType timerType)
	{
		Easing es = new Easing();
		es.from = from;
		es.to = to;
		es.easeTime = time;
		es.type = type;
		es.group = group ?? string.Empty;
		es.timerType = timerType;
		EasingManager.addEasing(es);
		return es;
	}

	public static Easing easeFloat(float from, float to, float time, EasingType type, RenderTimerType timerType = RenderTimerType.UnityUpdate)
	{
		return easeFloat(from, to, time, type, string.Empty, timerType);
	}

	public static Easing easeFloat(float from, float to, float time, EasingType type, string group, RenderTimerType timerType = RenderTimerType.UnityUpdate)
	{
		return create(new Vector3(from, 0, 0), new Vector3(to, 0, 0), time, type, group, timerType);
	}

	public static Easing easeVector3(Vector3 from, Vector3 to, float time, EasingType type, RenderTimerType timerType = RenderTimerType.UnityUpdate)
	{
		return easeVector3(from, to, time, type, string.Empty, timerType);
	}

	public static Easing easeVector3(Vector3 from, Vector3 to, float time, EasingType type, string group, RenderTimerType timerType = RenderTimerType.UnityUpdate)
	{
		return create(from, to, time, type, group, timerType);
	}

	// Moves the transform's position (Space.World) or localPosition (Space.Self).
	public static Easing easeToPosition(Transform transform, Vector3 from, Vector3 to, float time, EasingType type, Space space, RenderTimerType timerType = RenderTimerType.UnityUpdate)
	{
		Easing es = create(from, to, time, type, string.Empty, timerType);
		es.target = Target.Position;
		es.transform = transform;
		es.space = space;
		return es;
	}

	// Turns the transform's rotation (Space.World) or localRotation (Space.Self).
	public static Easing easeToRotation(Transform transform, Quaternion from, Quaternion to, float time, EasingType type, Space space, RenderTimerType timerType = RenderTimerType.UnityUpdate)
	{
		Easing es = create(Vector3.zero, Vector3.one, time, type, string.Empty, timerType);
		es.target = Target.Rotation;
		es.transform = transform;
		es.space = space;
		es.fromRotation = from;
		es.toRotation = to;
		return es;
	}

	// Carries the transform along the Catmull-Rom spline of the path, from its first to its last node
	// (the first and last points of a path only shape the spline), or between pathStartEndNodes.
	public static Easing easePath(Transform transform, PathScript path, float time, string group, RenderTimerType timerType = RenderTimerType.UnityUpdate)
	{
		Easing es = create(Vector3.zero, Vector3.one, time, EasingType.SplinePath, group, timerType);
		es.target = Target.Path;
		es.transform = transform;
		es.path = path;
		return es;
	}

	// Calls the delegate on the next frame, as the easing's completion.
	public static Easing easeNextFrame(string group, onEasingCompleteDelegate onComplete, RenderTimerType timerType = RenderTimerType.UnityUpdate)
	{
		Easing es = create(Vector3.zero, Vector3.zero, 0, EasingType.Linear, group, timerType);
		es.target = Target.NextFrame;
		es.onComplete = onComplete;
		return es;
	}

	public Easing setOnEasingComplete(onEasingCompleteDelegate callback)
	{
		onComplete += callback;
		return this;
	}

	public Easing setOnEasingStart(onEasingStartDelegate callback)
	{
		onStart += callback;
		return this;
	}

	public Easing setOnEasingProgressFloat(onEasingProgressFloatDelegate callback)
	{
		onProgressFloat += callback;
		return this;
	}

	public Easing setOnEasingProgressVector3(onEasingProgressVector3Delegate callback)
	{
		onProgressVector3 += callback;
		return this;
	}

	public Easing setDelay(float delay)
	{
		this.delay = delay;
		return this;
	}

	// The curve of EasingManager.customCurvesDict that an EasingType.CustomAnimationCurve easing follows.
	public Easing setAnimationCurveName(string name)
	{
		curveName = name;
		return this;
	}

	public Easing loopMe(EasingLoopType loopType)
	{
		this.loopType = loopType;
		return this;
	}

	public Easing alignPathWithSpeed(bool align)
	{
		alignWithSpeed = align;
		return this;
	}

	public Easing pathStartEndNodes(float start, float end)
	{
		startNode = start;
		endNode = end;
		return this;
	}

	// The next easing waits until this one completes, then starts (its own delay runs from then).
	public Easing queueEasing(Easing next)
	{
		next.waiting = true;
		queued.Add(next);
		return this;
	}

	public void pause()
	{
		paused = true;
	}

	public void play()
	{
		paused = false;
	}

	// Stops the easing where it is, without completing it.
	public void clear()
	{
		EasingManager.removeEasing(this);
	}

	// Advances the easing by dt seconds; false once it is over.
	internal bool step(float dt)
	{
		if (paused || waiting || removed || Time.frameCount == createdFrame)
			return true;
		if (delay > 0)
		{
			delay -= dt;
			if (delay > 0)
				return true;
			dt = -delay;
			delay = 0;
		}
		if (!started)
		{
			started = true;
			if (onStart != null)
				onStart(this);
		}
		if (target == Target.NextFrame)
			return finish();
		if ((target == Target.Position || target == Target.Rotation || target == Target.Path) && transform == null)
			return false;

		elapsed += dt;
		float t = easeTime > 0 ? Mathf.Clamp01(elapsed / easeTime) : 1f;
		apply(evaluate(backwards ? 1 - t : t));
		if (elapsed < easeTime)
			return true;
		if (loopType == EasingLoopType.None)
			return finish();

		elapsed = easeTime > 0 ? elapsed % easeTime : 0;
		if (loopType == EasingLoopType.PingPong)
			backwards = !backwards;
		if (onComplete != null)
			onComplete(this);
		return true;
	}

	bool finish()
	{
		removed = true;
		foreach (Easing next in queued)
			next.waiting = false;
		if (onComplete != null)
			onComplete(this);
		return false;
	}

	void apply(float k)
	{
		switch (target)
		{
			case Target.Value:
				Vector3 val = from + (to - from) * k;
				if (onProgressFloat != null)
					onProgressFloat(this, val.x);
				if (onProgressVector3 != null)
					onProgressVector3(this, val);
				break;
			case Target.Position:
				Vector3 pos = from + (to - from) * k;
				if (space == Space.Self)
					transform.localPosition = pos;
				else
					transform.position = pos;
				if (onProgressVector3 != null)
					onProgressVector3(this, pos);
				break;
			case Target.Rotation:
				Quaternion rot = Quaternion.SlerpUnclamped(fromRotation, toRotation, k);
				if (space == Space.Self)
					transform.localRotation = rot;
				else
					transform.rotation = rot;
				break;
			case Target.Path:
				movePath(k);
				break;
		}
	}

	void movePath(float k)
	{
		Vector3[] points = path.getPositions();
		int sections = points.Length - 3;
		if (sections < 1)
			return;
		float first = startNode < 1 ? 1 : startNode;
		float last = endNode < 1 ? points.Length - 2 : endNode;
		float node = Mathf.LerpUnclamped(first, last, k);
		Vector3 pos = new CRSpline(points).Interp((node - 1) / sections);
		Vector3 move = pos - transform.position;
		transform.position = pos;
		if (alignWithSpeed && move.sqrMagnitude > 0)
			transform.rotation = Quaternion.LookRotation(move);
		if (onProgressVector3 != null)
			onProgressVector3(this, pos);
	}

	// The curve's value at t (0..1): 0 at the start, 1 at the end; back and elastic kinds overshoot between.
	float evaluate(float t)
	{
		switch (type)
		{
			case EasingType.CustomAnimationCurve:
				AnimationCurve curve;
				if (EasingManager.Self.customCurvesDict.TryGetValue(curveName, out curve))
					return curve.Evaluate(t);
				return t;
			case EasingType.InOutCubic: return inOut(t, 3);
			case EasingType.InOutQuintic: return inOut(t, 5);
			case EasingType.InQuintic: return Mathf.Pow(t, 5);
			case EasingType.InQuartic: return Mathf.Pow(t, 4);
			case EasingType.InCubic: return Mathf.Pow(t, 3);
			case EasingType.InQuadratic: return t * t;
			case EasingType.OutQuintic: return 1 - Mathf.Pow(1 - t, 5);
			case EasingType.OutQuartic: return 1 - Mathf.Pow(1 - t, 4);
			case EasingType.OutCubic: return 1 - Mathf.Pow(1 - t, 3);
			case EasingType.OutInCubic: return outIn(t, 3);
			case EasingType.OutInQuartic: return outIn(t, 4);
			case EasingType.BackInCubic: return backIn(t, 3);
			case EasingType.BackInQuartic: return backIn(t, 4);
			case EasingType.OutBackCubic: return 1 - backIn(1 - t, 3);
			case EasingType.OutBackQuartic: return 1 - backIn(1 - t, 4);
			case EasingType.OutElasticSmall: return outElastic(t, 12);
			case EasingType.OutElasticBig: return outElastic(t, 6);
			case EasingType.InElasticSmall: return 1 - outElastic(1 - t, 12);
			case EasingType.InElasticBig: return 1 - outElastic(1 - t, 6);
			default: return t;
		}
	}

	static float inOut(float t, int power)
	{
		return t < 0.5f ? 0.5f * Mathf.Pow(2 * t, power) : 1 - 0.5f * Mathf.Pow(2 - 2 * t, power);
	}

	static float outIn(float t, int power)
	{
		return t < 0.5f ? 0.5f - 0.5f * Mathf.Pow(1 - 2 * t, power) : 0.5f + 0.5f * Mathf.Pow(2 * t - 1, power);
	}

	// Pulls back below 0 before it runs to 1.
	static float backIn(float t, int power)
	{
		const float pull = 1.70158f;
		return Mathf.Pow(t, power - 1) * ((pull + 1) * t - pull);
	}

	// Overshoots 1 and swings around it, the wider the slower its swing dies (decay).
	static float outElastic(float t, float decay)
	{
		if (t <= 0 || t >= 1)
			return t <= 0 ? 0 : 1;
		return 1 + Mathf.Pow(2, -decay * t) * Mathf.Sin((t - 0.075f) * 2 * Mathf.PI / 0.3f);
	}
}
