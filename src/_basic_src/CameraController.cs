/*
 * Moves the camera and sets its field of view to frame a list of CameraGhost markers that stand in
 * for tracked objects. Each LateUpdate syncs every ghost, projects it onto a horizontal plane at
 * camera height, and takes the centre and diagonal spread of the projected points. It then smooths
 * the position and field of view toward those values, or snaps to them for half a second after
 * SetImmediatePosToTarget. The add and remove methods spawn ghosts that fly to or from the
 * camera's ground focus before linking or being flagged, and LateUpdate destroys flagged ghosts.
 * Fov and zoom levels persist in player prefs, the bounds check locks player movement near the
 * viewport edges or warps players, and static helpers test visibility and pick spawn points.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;
using System.Linq;


public class CameraController : MonoBehaviour {
	/// <summary>
	/// The zoomLevel setter clamps to 0..7. Solo zoom uses selectedZoomLevel / zoomLevels, so level
	/// 7 gives 0.875 and the solo fraction never reaches 1.
	/// </summary>
	public const int zoomLevels = 8;
	/// <summary>
	/// The fovLevel setter clamps to 0..2.
	/// </summary>
	public const int fovLevels = 3;

	public Fisheye fisheyeEffect;
	public BlurOptimized blurEggect;
	public NoiseAndScratches noiseEffect;
	public Colorful.ChromaticAberration chromaticAberration3dEffect;

	#region Camera
	public bool _____CAMERA_____;


	/// <summary>
	/// Field-of-view bounds in degrees. setupFovLevel overwrites them whenever the level changes.
	/// </summary>
	public float maxFovZoom;
	public float enlargedMaxFov;
	public float minFovZoom;


	/// <summary>
	/// Spread range that LateUpdate maps to a 0..1 zoom fraction. Only level 0 assigns these, along
	/// with defFollowtime and maxFollowSpeed, so the other levels keep whatever values the fields
	/// already hold.
	/// </summary>
	public float tgtSqrDstMinZoom;
	public float tgtSqrDstMaxZoom;

	public float soloZoomSpeed;


	public AnimationCurve borderZoomCurve;
	public float defFollowtime;
	public AnimationCurve followTimeCurve;

	public float maxFollowSpeed;

	/// <summary>
	/// Smoothing time for the Mathf.SmoothDamp on currentZoom.
	/// </summary>
	public float curZoomTime;


	public float camY;
	public bool lockCamera = false;
	public float botPlayableAnchor = 0;
	public float topPlayableAnchor;

	public float rightPlayableAnchor;
	public float leftPlayableAnchor = 0;

	/// <summary>
	/// Left and right lock borders move inward by min + (max - min) * player viewport y, so they
	/// narrow toward the top of the screen.
	/// </summary>
	public float fovLeftRightBorderMinCorrection = 0.0f;
	public float fovLeftRightBorderMaxCorrection = 0.0f;

	public float viewportSafeBorder;
	public float viewportWarpBorder;
	/// <summary>
	/// Set to -(level + 1) * 0.05. At level 2 this is -0.15, so the bottom margin is scaled by 0.85
	/// and the top margin by 1.15.
	/// </summary>
	float viewportBorderFovFactor = 0.0f;

	public float warpWarningTime;

	[HideInInspector]
	public float maxOverlookSize;
	#endregion


	#region Targeting
	public bool _____TARGET_____;

	public float verticalCameraTargetBias = -1.5f;

	public float deathGhostOutTime;
	public float respawnGhostInTime;
	public float warpGhostTime;
	/// <summary>
	/// The first entry in the loop overwrites the min/max sentinels in LateUpdate.
	/// </summary>
	public List<CameraGhost> cameraTargets;

	public Vector2[] playersScreenPositions = new Vector2[4];
	public float[] playersRelativeDistances = new float[4];
	#endregion

	#region Debug
	public bool _____DEBUG_____;
	public Vector3 groundWatchedPoint;
	#endregion

	/// <summary>
	/// Snap mode: while set, LateUpdate places the camera directly on its target. It clears once
	/// immediateElapsed exceeds 0.5 seconds.
	/// </summary>
	bool immediate = false;
	public float immediateElapsed = 0f;

	public Vector3 wantedTarget;
	Vector3 currentPos;

	public float currentZoom;
	public float wantedZoom;
	/// <summary>
	/// After LateUpdate this holds a normalized 0..1 zoom fraction, not a distance. The bias, the
	/// follow curve and the solo zoom all read it.
	/// </summary>
	public float tgtSqrDstCurZoom;
	/// <summary>
	/// Velocity state that SmoothDamp carries between frames. It must persist across frames for the
	/// damping to be continuous.
	/// </summary>
	Vector3 vcam;
	float vzoom;

	#region Shake
	public bool _____SHAKE_____;
	public float shakeAmount = 0.7f;
	public float shakeRotIntensity = 0.7f;
	public float decreaseFactor = 1.0f;
	public float shake = 0;
	Vector3 originalPos;
	Quaternion originalRotation;
	/// <summary>
	/// Guard that lets only one shake run at a time. The shake's completion callback clears it.
	/// </summary>
	public bool shaking = false;
	#endregion

	/// <summary>
	/// Set in Awake. If more than one instance exists, the last to wake wins.
	/// </summary>
	protected static CameraController _self;
	public static CameraController Self {
		get {
			return _self;
		}
	}

	public Camera camera;

	float fovMul = 1;
	/// <summary>
	/// Divides the zoom spread range. toggleGameboyMode sets it to the camera aspect, or back to 1.
	/// </summary>
	float aspectRatioCorrection = 1f;

	/// <summary>
	/// Self is assigned here, before any Start runs, so other scripts' Start methods can use it.
	/// </summary>
	void Awake() {
		_self = this;
		camera = GetComponent<Camera>();
	}

	/// <summary>
	/// The zoom and fov levels come from player prefs. setupFovLevel also requests a snap to the
	/// target.
	/// </summary>
	void Start() {
		camera.transparencySortMode = TransparencySortMode.Orthographic;
		originalRotation = Quaternion.Euler(GameOptions.Self.cameraFixedRotation);
		transform.localRotation = originalRotation;
		selectedZoomLevel = zoomLevel;
		setupFovLevel(fovLevel);
	}

	float originalNearPlane;
	float originalYpos;
	bool switching3dEffect = false;
	bool current3dModeStatus = false;

	/// <summary>
	/// Casts from the world point backward along the view direction to the horizontal plane at the
	/// camera's height. The x/z of the hit point is where the camera would sit to see the point
	/// centred.
	/// </summary>
	Vector3 worldToCameraPlane(Vector3 worldPoint) {
		Plane referencePlane = new Plane(Vector3.up, transform.position);
		Ray ray = new Ray(worldPoint, -transform.forward);

		float distance;
		referencePlane.Raycast(ray, out distance);
		return ray.GetPoint(distance);
	}

	/// <summary>
	/// Toggles the chromatic aberration effect with a 0.6 second OutCubic ease. It returns early
	/// when the requested state is already current.
	/// </summary>
	void set3dMode(bool status) {
		if (status == current3dModeStatus) {
			return;
		}

		// Removes a half-finished ease so two easings don't write the refraction values at once.
		if (switching3dEffect) {
			EasingManager.removeEasingGroup("3dEffectSwitch");
		}

		current3dModeStatus = status;
		switching3dEffect = true;
		if (status) {
			chromaticAberration3dEffect.RedRefraction = 0.9f;
			chromaticAberration3dEffect.BlueRefraction = 1.1f;
			chromaticAberration3dEffect.enabled = true;

			// The offset eases from 0 to 0.08, so red goes 0.9 to 0.98 and blue 1.1 to 1.02. The
			// completion callback fixes them at those end values.
			Easing.easeFloat(0, 0.08f, 0.6f, EasingType.OutCubic, "3dEffectSwitch", RenderTimerType.UnityUpdate)
				.setOnEasingProgressFloat((Easing es, float val) => {
				chromaticAberration3dEffect.RedRefraction = 0.9f + val;
				chromaticAberration3dEffect.BlueRefraction = 1.1f - val;
			})
				.setOnEasingComplete((Easing es2) => {
				chromaticAberration3dEffect.RedRefraction = 0.98f;
				chromaticAberration3dEffect.BlueRefraction = 1.02f;
				switching3dEffect = false;
			});
		} else {
			chromaticAberration3dEffect.RedRefraction = 0.98f;
			chromaticAberration3dEffect.BlueRefraction = 1.02f;
			// Eases red from 0.98 to 1.0 and blue from 1.02 to 1.0. The effect is disabled only
			// when the ease completes.
			Easing.easeFloat(0, 0.02f, 0.6f, EasingType.OutCubic, "3dEffectSwitch", RenderTimerType.UnityUpdate)
				.setOnEasingProgressFloat((Easing es, float val) => {
				chromaticAberration3dEffect.RedRefraction = 0.98f + val;
				chromaticAberration3dEffect.BlueRefraction = 1.02f - val;
			})
				.setOnEasingComplete((Easing es2) => {
				chromaticAberration3dEffect.RedRefraction = 1f;
				chromaticAberration3dEffect.BlueRefraction = 1f;
				switching3dEffect = false;
				chromaticAberration3dEffect.enabled = false;
			});
		}
	}

	float threeDmodeTimer = 0;
	/// <summary>
	/// Repeated calls just reset the countdown, because set3dMode returns early when the mode is
	/// already on. Update turns the mode off once the timer runs out.
	/// </summary>
	public void activate3dMode(float timer) {
		set3dMode(true);
		threeDmodeTimer = timer;
	}

	int selectedZoomLevel;
	int currentFovLevel;
	void setupFovLevel(int fovLevel) {
		// More negative at higher levels, which shrinks the bottom margin and widens the top
		// margin in checkPlayersCameraBounds.
		viewportBorderFovFactor = -(fovLevel + 1) * 0.05f;

		switch (fovLevel) {
			case 0:
				camera.nearClipPlane = 420f;
				camera.farClipPlane = 450f;
				maxFovZoom = 2f;
				minFovZoom = 1.2f;
				enlargedMaxFov = 3f;
				tgtSqrDstMinZoom = 2.5f;
				tgtSqrDstMaxZoom = 25f;
				defFollowtime = 0.2f;
				maxFollowSpeed = 30f;
				camY = 280f;
				// Left/right border narrowing applies only while ArenaGameplay.Self exists.
				if (ArenaGameplay.Self != null) {
					fovLeftRightBorderMaxCorrection = 0.02f;
					fovLeftRightBorderMinCorrection = 0f;
				} else {
					fovLeftRightBorderMaxCorrection = 0f;
					fovLeftRightBorderMinCorrection = 0f;
				}
				botPlayableAnchor = 0f;
				topPlayableAnchor = 1.0f;
				break;
			case 1:
				camera.nearClipPlane = 130f;
				camera.farClipPlane = 160f;
				maxFovZoom = 6f;
				minFovZoom = 4f;
				enlargedMaxFov = 9f;
				camY = 93.5f;
				if (ArenaGameplay.Self != null) {
					fovLeftRightBorderMaxCorrection = 0.07f;
					fovLeftRightBorderMinCorrection = 0f;
				} else {
					fovLeftRightBorderMaxCorrection = 0f;
					fovLeftRightBorderMinCorrection = 0f;
				}
				botPlayableAnchor = 0f;
				topPlayableAnchor = 0.975f;
				break;
			case 2:
				camera.nearClipPlane = 75f;
				camera.farClipPlane = 100f;
				maxFovZoom = 10f;
				minFovZoom = 6.5f;
				enlargedMaxFov = 12f;
				camY = 56.5f;
				if (ArenaGameplay.Self != null) {
					fovLeftRightBorderMaxCorrection = 0.11f;
					fovLeftRightBorderMinCorrection = 0f;
				} else {
					fovLeftRightBorderMaxCorrection = 0f;
					fovLeftRightBorderMinCorrection = 0f;
				}
				botPlayableAnchor = 0f;
				topPlayableAnchor = 0.96f;
				break;
			case 3:
				camera.nearClipPlane = 55f;
				camera.farClipPlane = 80f;
				maxFovZoom = 15f;
				minFovZoom = 10f;
				enlargedMaxFov = 15f;
				camY = 43f;
				if (ArenaGameplay.Self != null) {
					fovLeftRightBorderMaxCorrection = 0.11f;
					fovLeftRightBorderMinCorrection = 0f;
				} else {
					fovLeftRightBorderMaxCorrection = 0f;
					fovLeftRightBorderMinCorrection = 0f;
				}
				botPlayableAnchor = 0f;
				topPlayableAnchor = 0.96f;
				break;
		}

		
		// Half of the max spread plus camY * sin(2·maxFov) / 2. At level 0 this is (25 + 280 *
		// 0.0349) / 2 ≈ 17.4.
		maxOverlookSize = (tgtSqrDstMaxZoom + camY * Mathf.Cos(maxFovZoom * Mathf.Deg2Rad) * Mathf.Sin(maxFovZoom * Mathf.Deg2Rad)) / 2;
		currentFovLevel = fovLevel;

		SetImmediatePosToTarget();
	}

	#region From player prefs
	/// <summary>
	/// The getter reads the prefs on every access and defaults to 2. The setter clamps, saves and
	/// reapplies the camera parameters.
	/// </summary>
	public int fovLevel {
		set {
			int newFovLevel = Mathf.Clamp(value, 0, fovLevels - 1);
			EvilPlayerPrefs.SetInt("SinglePlayerFov", newFovLevel);
			EvilPlayerPrefs.Save();

			setupFovLevel(newFovLevel);
			SetImmediatePosToTarget();
		}
		get {
			return EvilPlayerPrefs.GetInt("SinglePlayerFov", 2);
		}
	}

	/// <summary>
	/// Defaults to 1. The stored level is used only when there is a single target and no dialog
	/// pause is active.
	/// </summary>
	public int zoomLevel {
		set {
			int newZoomLevel = Mathf.Clamp(value, 0, zoomLevels - 1);
			EvilPlayerPrefs.SetInt("SinglePlayerZoom", newZoomLevel);
			EvilPlayerPrefs.Save();

			selectedZoomLevel = newZoomLevel;
			SetImmediatePosToTarget();
		}
		get {
			return EvilPlayerPrefs.GetInt("SinglePlayerZoom", 1);
		}
	}
	#endregion

	/// <summary>
	/// Counts down on timer 0. Once the timer is at or below 0, set3dMode(false) is called every
	/// frame and returns early when the mode is already off.
	/// </summary>
	void Update() {
		if (threeDmodeTimer > 0)
			threeDmodeTimer -= EvilTimer.deltaTime(0);
		else
			set3dMode(false);
	}

	/// <summary>
	/// Runs after the targets have moved this frame. With no targets, the camera keeps its last
	/// pose.
	/// </summary>
	void LateUpdate() {
		if (cameraTargets.Count < 1)
			return;

		if (immediate) {
			// Snap time is counted on timer 1, while follow damping uses timer 0.
			immediateElapsed += EvilTimer.timers[1].deltaTime;
		}

		float minX = 10000;
		float maxX = -10000;
		float minZ = 10000;
		float maxZ = -10000;

		float minXins = 10000;
		float maxXins = -10000;
		float minZins = -10000;
		float maxZins = 10000;

		float minY = -10000;
		float maxY = 10000;

		// Flagged ghosts are collected here and removed after the loop, so the list isn't changed
		// while it is being indexed.
		List<CameraGhost> deadCameraTargets = new List<CameraGhost>();
		for (int i = 0; i < cameraTargets.Count; i++) {
			// Brings the ghost to its linked object's position before that position is read.
			cameraTargets[i].syncLinkedPosition();

			if (cameraTargets[i].isFlaggedForRecycle) {
				deadCameraTargets.Add(cameraTargets[i]);
				continue;
			}

			Vector3 planePos = Vector3.zero;
			Vector3 insPos = Vector3.zero;

			insPos = cameraTargets[i].transform.position;
			planePos = worldToCameraPlane(insPos);

			if (i == 0) {
				minX = planePos.x;
				maxX = planePos.x;

				minZ = planePos.z;
				maxZ = planePos.z;

				minXins = insPos.x;
				maxXins = insPos.x;

				minZins = insPos.z;
				maxZins = insPos.z;

				minY = insPos.y;
				maxY = insPos.y;
			} else {
				minX = Mathf.Min(minX, planePos.x);
				maxX = Mathf.Max(maxX, planePos.x);

				minZ = Mathf.Min(minZ, planePos.z);
				maxZ = Mathf.Max(maxZ, planePos.z);

				minXins = Mathf.Min(minXins, insPos.x);
				maxXins = Mathf.Max(maxXins, insPos.x);

				minZins = Mathf.Min(minZins, insPos.z);
				maxZins = Mathf.Max(maxZins, insPos.z);

				minY = Mathf.Min(minY, insPos.y);
				maxY = Mathf.Max(maxY, insPos.y);
			}
		}

		// Drops each flagged ghost from tracking and returns its prefab to the SceneManager.
		for (int i = 0; i < deadCameraTargets.Count; i++) {
			cameraTargets.Remove(deadCameraTargets[i]);
			SceneManager.Self.RemoveGamePrefab(
				deadCameraTargets[i].GetComponent<GamePrefab>(),
				true);
		}

		// Uses the zoom fraction from the previous frame, since it is recomputed below. At level 2
		// with a bias of -1.5 and a fraction of 0.5: 1 + (-0.75 - 1) = -0.75.
		var bias = currentFovLevel * 0.5f + (verticalCameraTargetBias * tgtSqrDstCurZoom - 1);

		// The centre of the projected extents, at camY height, with z shifted by the bias.
		wantedTarget = new Vector3(
			(maxX + minX) / 2,
			camY,
			(maxZ + minZ) / 2 + bias);

		// With several targets, or during a dialog pause, the zoom follows the spread of the
		// targets.
		if (cameraTargets.Count > 1 || GamePlayManager.dialogPauseActive) {
			var enlargeFov = maxFovZoom;
			if (GamePlayManager.Self.getGameplay() is ArenaGameplay)
				enlargeFov = enlargedMaxFov;

			float sqrdst = Mathf.Abs(maxX - minX);
			float sqrdstZ = Mathf.Abs(maxZ - minZ);

			// The diagonal of the projected bounding box. For example, spreads of 3 and 4 give 5.
			tgtSqrDstCurZoom = Mathf.Sqrt(sqrdst * sqrdst + sqrdstZ * sqrdstZ);

			// InverseLerp clamps the result to 0..1. With 2.5..25, a spread of 5 gives (5 - 2.5) /
			// 22.5 ≈ 0.11. An aspect correction of 1.5 shrinks the range to 1.67..16.7, so the
			// view widens sooner.
			tgtSqrDstCurZoom = Mathf.InverseLerp(tgtSqrDstMinZoom / aspectRatioCorrection, tgtSqrDstMaxZoom / aspectRatioCorrection, tgtSqrDstCurZoom);
			wantedZoom = Mathf.Lerp(minFovZoom, enlargeFov, borderZoomCurve.Evaluate(tgtSqrDstCurZoom));
		} else {
			// Solo: eases exponentially toward selectedZoomLevel / 8. Level 1 gives 0.125, with a
			// step factor of deltaTime * soloZoomSpeed per frame.
			var actualZl = (float)selectedZoomLevel / zoomLevels;
			tgtSqrDstCurZoom = Mathf.Lerp(tgtSqrDstCurZoom, actualZl, EvilTimer.timers[1].deltaTime * soloZoomSpeed);
			wantedZoom = Mathf.Lerp(minFovZoom, maxFovZoom, tgtSqrDstCurZoom);
		}

		// While the camera is locked, its pose and field of view freeze, but groundWatchedPoint
		// and the listener still update below.
		if (!lockCamera) {
			if (!immediate) {
				// The follow time is scaled by the curve at the current zoom fraction.
				float followTime = defFollowtime * followTimeCurve.Evaluate(tgtSqrDstCurZoom);
				// shakeBias is added after damping, so the offset also becomes part of the next
				// frame's starting point.
				currentPos = Vector3.SmoothDamp(
					currentPos,
					wantedTarget,
					ref vcam,
					followTime,
					maxFollowSpeed,
					EvilTimer.timers[0].deltaTime) + shakeBias;

				// Mathf.SmoothDamp without an explicit delta uses Time.deltaTime, not the game
				// timers.
				currentZoom = Mathf.SmoothDamp(currentZoom, wantedZoom, ref vzoom, curZoomTime);
			} else {
				// Snapping to the target also drops any residual damping toward the old target.
				currentPos = wantedTarget + shakeBias;
				if (immediateElapsed > 0.5f)
					immediate = false;

				currentZoom = wantedZoom;
			}

			transform.position = currentPos;
			camera.fieldOfView = currentZoom * fovMul;
		}

		Ray r = new Ray(transform.position, transform.forward);
		// The distance camY / cos(90° - pitch) along the forward ray descends camY vertically. At
		// a pitch of 60° and camY of 56.5 this is about 65.2.
		groundWatchedPoint = r.GetPoint(camY / Mathf.Cos((90 - transform.rotation.eulerAngles.x) * Mathf.Deg2Rad));
		// Removes the same bias that was added to the target, so the point tracks the unbiased
		// focus.
		groundWatchedPoint.z -= bias;
		// The audio listener follows the ground point, not the camera body.
		GameOptions.Self.audioListener.gameObject.transform.position = groundWatchedPoint;
	}

	/// <summary>
	/// Maps each ShakeClass to a frequency and magnitude. Returns null for an unknown class or when
	/// a shake is already running.
	/// </summary>
	public Easing shakeCamera(float time, ShakeClass shakeClass) {

		if (shaking)
			return null;

		switch (shakeClass) {
			case ShakeClass.Normal:
				return shakeCamera(time, 10, 0.6f);
			case ShakeClass.Minor:
				return shakeCamera(time, 10, 0.4f);
			case ShakeClass.Buzz:
				return shakeCamera(time, 20, 0.2f);
			case ShakeClass.Huge:
				return shakeCamera(time, 8, 1.4f);
			default:
				return null;
		}
	}

	Vector3 shakeBias;

	/// <summary>
	/// val runs linearly from 0 to 1, so val * time is elapsed seconds. The x axis shakes at the
	/// full frequency, y at 0.33 of it with half the magnitude, and z at 0.1 of it with 0.2 of the
	/// magnitude.
	/// </summary>
	public Easing shakeCamera(float time, float frequency = 10, float magnitude = 0.6f) {
		if (shaking)
			return null;

		shaking = true;

		var shakeEase = Easing.easeFloat(0, 1, time, EasingType.Linear, RenderTimerType.UnityUpdate)
			.setOnEasingProgressFloat((Easing es, float val) => {
			// The envelope exp(-1 / (1 - val)) is about 0.37 at the start and 0.14 at the
			// midpoint, and tends to 0 at the end.
			shakeBias = new Vector3(
				magnitude * Mathf.Sin(2 * Mathf.PI * frequency * val * time),
				magnitude * 0.5f * Mathf.Sin(2 * Mathf.PI * frequency * 0.33f * val * time),
				magnitude * 0.2f * Mathf.Sin(2 * Mathf.PI * frequency * 0.1f * val * time)) * Mathf.Exp(-1f / (1f - val));
		})
			.setOnEasingComplete((es) => {
			shakeBias = Vector3.zero;
			shaking = false;
		});

		return shakeEase;
	}

	/// <summary>
	/// The next 0.5 seconds of LateUpdate snap instead of smoothing.
	/// </summary>
	public void SetImmediatePosToTarget() {
		immediate = true;
		immediateElapsed = 0;
	}

	/// <summary>
	/// If the character prefab doesn't exist yet, the work is deferred one frame. Either way, the
	/// ghost spawns on the cameraLock and links at once, and a lookup by cameraLock avoids a second
	/// ghost for the same player.
	/// </summary>
	public void AddTrackingTargetPlayer(PlayerController targetPlayer) {
		if (targetPlayer.characterPrefab == null) {
			Easing.easeNextFrame("GameCamera", (es) => {
				var posObj = targetPlayer.characterPrefab.cameraLock;
				var existingGhostTarget = findExistingTarget(posObj);
				if (existingGhostTarget == null) {
					CameraGhost ghost = SceneManager.Self.AddGamePrefab(
						"StaticObjects/Effects/cameraGhostFlame",
						posObj.position,
						Quaternion.identity).GetComponent<CameraGhost>();

					cameraTargets.Add(ghost);
					ghost.setTarget(targetPlayer);
				}
			});
		} else {
			var posObj = targetPlayer.characterPrefab.cameraLock;
			var existingGhostTarget = findExistingTarget(posObj);
			if (existingGhostTarget == null) {
				CameraGhost ghost = SceneManager.Self.AddGamePrefab(
					"StaticObjects/Effects/cameraGhostFlame",
					posObj.position,
					Quaternion.identity).GetComponent<CameraGhost>();

				cameraTargets.Add(ghost);
				ghost.setTarget(targetPlayer);
			}
		}
	}

	/// <summary>
	/// The parameter shadows the immediate field, which only SetImmediatePosToTarget sets. The
	/// ghost starts at the camera's ground focus and either snaps to the target or flies to it over
	/// 1 second before linking.
	/// </summary>
	public void AddTrackingTarget(Transform target, bool immediate) {
		var existingGhostTarget = findExistingTarget(target);
		if (existingGhostTarget == null) {
			CameraGhost newGhost = SceneManager.Self.AddGamePrefab(
				"StaticObjects/Effects/cameraGhostFlame",
				groundWatchedPoint,
				Quaternion.identity).GetComponent<CameraGhost>();

			cameraTargets.Add(newGhost);

			if (immediate) {
				SetImmediatePosToTarget();
				newGhost.transform.position = target.position;
				newGhost.setTarget(target);
			} else {
				newGhost.moveToTransformPosition(
					target,
					1.0f,
					false,
					() => {
						newGhost.setTarget(target);
					});
			}
		}
	}

	/// <summary>
	/// Same as the Transform overload, but it reads the target's characterPrefab.cameraLock for the
	/// spawn, the flight and the duplicate check.
	/// </summary>
	public void AddTrackingTarget(CharacterController target, bool immediate) {
		var existingGhostTarget = findExistingTarget(target);
		if (existingGhostTarget == null) {
			CameraGhost newGhost = SceneManager.Self.AddGamePrefab(
				"StaticObjects/Effects/cameraGhostFlame",
				groundWatchedPoint,
				Quaternion.identity).GetComponent<CameraGhost>();

			cameraTargets.Add(newGhost);

			if (immediate) {
				SetImmediatePosToTarget();
				newGhost.transform.position = target.characterPrefab.cameraLock.position;
				newGhost.setTarget(target);
			} else {
				newGhost.moveToTransformPosition(
					target.characterPrefab.cameraLock,
					1.0f,
					false,
					() => {
						newGhost.setTarget(target);
					});
			}
		}
	}

	public void RemoveTrackingTarget(Transform target, bool immediate) {
		removeTrackingTargetGhost(
			target,
			immediate);
	}

	public void RemoveTrackingTarget(CharacterController targetChar, bool immediate) {
		var target = targetChar.characterPrefab.cameraLock;
		removeTrackingTargetGhost(
			target,
			immediate);
	}

	/// <summary>
	/// The ghost returns to the ground focus, immediately or over 1 second, and is then flagged.
	/// LateUpdate removes it on its next pass.
	/// </summary>
	void removeTrackingTargetGhost(Transform target, bool immediate) {
		var cg = findExistingTarget(target);
		if (cg != null) {
			if (immediate) {
				SetImmediatePosToTarget();
				cg.transform.position = groundWatchedPoint;
				cg.flagForRecycle();
			} else {
				cg.moveToDynamicPosition(
					groundWatchedPoint,
					1.0f,
					false,
					() => {
						cg.flagForRecycle();
					});
			}
		}
	}

	/// <summary>
	/// Linear search by targetTransform that returns the first match, or null.
	/// </summary>
	CameraGhost findExistingTarget(Transform target) {
		foreach (var curCt in cameraTargets) {
			if (curCt.targetTransform == target)
				return curCt;
		}

		return null;
	}

	CameraGhost findExistingTarget(CharacterController targetChar) {
		var target = targetChar.characterPrefab.cameraLock;
		foreach (var curCt in cameraTargets) {
			if (curCt.targetTransform == target) {
				return curCt;
			}
		}

		return null;
	}

	/// <summary>
	/// Clears all four lock flags first, so locks from an earlier call don't linger.
	/// </summary>
	public void checkPlayersCameraBounds(PlayerController pc, TimeBuildupEvent thisPlayerTimer = null) {
		pc.lockXn = false;
		pc.lockXp = false;
		pc.lockZn = false;
		pc.lockZp = false;

		Vector3 playerScreenPos = camera.WorldToViewportPoint(pc.characterPrefab.cameraLock.transform.position);
		// The collider's half extents converted into viewport units at the player's position, so
		// the player's edge, not its centre, touches the border.
		float borderOffsetX = Mathf.Abs(camera.WorldToViewportPoint(
			pc.transform.position + new Vector3(pc.characterPrefab.characterCollider.bounds.extents.x, 0, 0))
			.x - camera.WorldToViewportPoint(pc.transform.position).x);

		float borderOffsetY = Mathf.Abs(camera.WorldToViewportPoint(
			pc.transform.position + new Vector3(0, pc.characterPrefab.characterCollider.bounds.extents.y, 0))
			.y - camera.WorldToViewportPoint(pc.transform.position).y);

		// Example: at level 2 in arena with a left anchor of 0 and y = 0.5, the left border is
		// 0.055 and the right border is rightPlayableAnchor - 0.055.
		float currLeftBorder = (leftPlayableAnchor) + fovLeftRightBorderMinCorrection + (fovLeftRightBorderMaxCorrection - fovLeftRightBorderMinCorrection) * playerScreenPos.y;
		float currRightBorder = (rightPlayableAnchor) - fovLeftRightBorderMinCorrection - (fovLeftRightBorderMaxCorrection - fovLeftRightBorderMinCorrection) * playerScreenPos.y;

		#region Borders

		if (playerScreenPos.x <= currLeftBorder + borderOffsetX + viewportSafeBorder) {
			pc.lockXn = true;
		}

		if (playerScreenPos.x >= currRightBorder - borderOffsetX - viewportSafeBorder) {
			pc.lockXp = true;
		}

		// The bottom and top margins are scaled by the fov factor, which differs in sign between
		// them.
		if (playerScreenPos.y <= (botPlayableAnchor) + borderOffsetY + viewportSafeBorder * (1f + viewportBorderFovFactor)) {
			pc.lockZn = true;
		}

		if (playerScreenPos.y >= (topPlayableAnchor) - borderOffsetY - viewportSafeBorder * (1f - viewportBorderFovFactor)) {
			pc.lockZp = true;
		}
		#endregion Borders

		#region Game Over Warp
		// Warping runs only when a timer is passed and BelsalorGameplay.Self exists.
		if (thisPlayerTimer == null) {
			return;
		}

		if (BelsalorGameplay.Self == null)
			return;

		var otherPc = BelsalorGameplay.Self.getLeaderPlayerPC();

		if (otherPc != null) {
			// The leader is never warped, and its warning is cleared.
			if (pc == otherPc) {
				thisPlayerTimer.CancelEvent();
				pc.disableWrapWarning();
				return;
			}

			Vector3 playerScreenPos2 = camera.WorldToScreenPoint(findExistingTarget(pc).transform.position);
			Vector3 playerScreenPos3 = camera.WorldToScreenPoint(findExistingTarget(otherPc).transform.position);

			// Players within 80% of the screen height of the leader, measured between their ghosts
			// in pixels, get no warning. On a 1080 px screen that is 864 px.
			var screenDist = Vector3.Distance(playerScreenPos2, playerScreenPos3);
			if (screenDist < Screen.height * 0.80f) {
				thisPlayerTimer.CancelEvent();
				pc.disableWrapWarning();
				return;
			}

			bool foundEvent = false;
			#region Warping
			//Out of bounds event
			bool outOfCameraViewport = false;
			// A player already outside the viewport is warped at once, without waiting for the
			// timer.
			if (playerScreenPos.x < 0 || playerScreenPos.x > 1 || playerScreenPos.y < 0 || playerScreenPos.y > 1) {
				outOfCameraViewport = true;
			}

			// This margin is wider than the lock margin and ignores the per-fov left/right
			// correction.
			float warpMargin = viewportSafeBorder + viewportWarpBorder;

			if (playerScreenPos.x <= leftPlayableAnchor + borderOffsetX + warpMargin)
				foundEvent = true;

			if (playerScreenPos.x >= rightPlayableAnchor - borderOffsetX - warpMargin) {
				foundEvent = true;
			}

			if (playerScreenPos.y <= botPlayableAnchor + borderOffsetY + warpMargin * (1f + viewportBorderFovFactor)) {
				foundEvent = true;
			}

			if (playerScreenPos.y >= topPlayableAnchor - borderOffsetY - warpMargin * (1f - viewportBorderFovFactor)) {
				foundEvent = true;
			}

			if (foundEvent) {
				pc.enableWrapWarning();
				// When iterateEvent returns true after warpWarningTime, the warp is forced just as
				// for an off-screen player.
				if (thisPlayerTimer.iterateEvent(
					EvilTimer.timers[0].deltaTime,
					warpWarningTime))
					outOfCameraViewport = true;
			} else {
				thisPlayerTimer.CancelEvent();
				pc.disableWrapWarning();
			}

			// Drops the carried object, spawns a blast, and flies the ghost to the leader's
			// position with up to 0.1 of random x/z offset, relinking it to the player on arrival.
			if (outOfCameraViewport) {
				thisPlayerTimer.CancelEvent();
				pc.disableWrapWarning();
				pc.dropObject();

				SceneManager.Self.AddGamePrefab(
					"StaticObjects/Effects/azureSpawnBlast",
					pc.transform.position,
					Quaternion.identity);

				var rndCircle = UnityEngine.Random.insideUnitCircle * 0.1f;

				Vector3 destination = otherPc.transform.position
					+ new Vector3(rndCircle.x, 0, rndCircle.y);

				CameraGhost playerGhost = findExistingTarget(pc);
				playerGhost.moveToWorldPosition(destination, warpGhostTime, true, () => {
					playerGhost.linkStatus = CameraGhost.CameraGhostLink.LinkedToTarget;
					pc.clearLiquidContactEffect();
				});

				outOfCameraViewport = false;
			}
			#endregion
		}
		#endregion
	}

	/// <summary>
	/// Sends the player's ghost to the ground focus, then links it to the camera, and returns the
	/// ghost.
	/// </summary>
	public CameraGhost playerDeathCameraGhosting(PlayerController pc) {
		var playerGhost = findExistingTarget(pc);
		playerGhost.moveToDynamicPosition(
			groundWatchedPoint,
			deathGhostOutTime,
			false,
			() => {
				playerGhost.linkStatus = CameraGhost.CameraGhostLink.LinkedToCamera;
			}
		);

		return playerGhost;
	}

	/// <summary>
	/// Flies the ghost to the spawn point over respawnGhostInTime, then links it to the camera.
	/// </summary>
	public CameraGhost playerRespawnCameraGhosting(PlayerController pc, Vector3 spawnPoint) {
		var playerGhost = findExistingTarget(pc);
		playerGhost.moveToWorldPosition(
			spawnPoint,
			respawnGhostInTime,
			false,
			() => {
				playerGhost.linkStatus = CameraGhost.CameraGhostLink.LinkedToCamera;
			});

		return playerGhost;
	}

	public void toggleGameboyMode(bool activate) {
		if (activate) {
			// Stores the aspect, which divides the spread range in LateUpdate.
			aspectRatioCorrection = camera.aspect;
		} else
			aspectRatioCorrection = 1f;
	}

	void OnDestroy() {
		// Iterates over a copy so removal doesn't disturb the loop. The null checks skip ghosts
		// and a SceneManager that have already been destroyed.
		var tgts = cameraTargets.ToArray();
		for (int i = 0; i < tgts.Length; i++) {
			cameraTargets.Remove(tgts[i]);
			if (tgts[i] != null && SceneManager.Self != null)
				SceneManager.Self.RemoveGamePrefab(tgts[i].GetComponent<GamePrefab>(), true);
		}

		cameraTargets.Clear();
	}

	#region HelperFunctions

	/// <summary>
	/// Determines if a world-based vector would be off-camera
	/// </summary>
	/// <param name="position">Target world position</param>
	/// <param name="validRoomSphereCastRadius">If greater than 0, a downward sphere cast
	/// must also hit the map at target position no higher than 2.5,
	/// otherwise the point is treated as an invalid spawn point</param>
	/// <returns>
	/// True if the point would be seen
	/// </returns>
	public static bool isTargetOnCamera(Vector3 position, float validRoomSphereCastRadius = -1) {
		// A negative viewport z means the point is behind the camera.
		var vpt = Self.camera.WorldToViewportPoint(position);
		if (vpt.x < 0 || vpt.x > 1 ||
			vpt.y < 0 || vpt.y > 1 ||
			vpt.z < 0)
			return false;

		if (validRoomSphereCastRadius > 0) {
			RaycastHit rh = new RaycastHit();
			// Sphere-casts from 20 units above, 40 units down, against the map layers. Both a miss
			// and a hit above 2.5 reject the point.
			if (Physics.SphereCast(position + Vector3.up * 20, validRoomSphereCastRadius, Vector3.down, out rh, 40, (1 << GameOptions.mapLayer | 1 << GameOptions.mapDecorationLayer), QueryTriggerInteraction.Ignore)) {
				if (rh.point.y > 2.5f)
					return false;
			} else
				return false;
		}

		return true;
	}

	/// <summary>
	/// Tries up to maxAttemptsAtFiring random points, then returns spawnCenter unchecked, because
	/// the break skips the loop condition.
	/// </summary>
	public static Vector3 getValidSpawnPoint(Vector3 spawnCenter, float randomizationRadius, float spherecastOcclusionRadius, int maxAttemptsAtFiring = 20) {
		int currentAttempt = 1;

		Vector3 genPos;
		do {
			if (currentAttempt > maxAttemptsAtFiring) {
				genPos = spawnCenter;
				break;
			}

			var rndCircle = UnityEngine.Random.insideUnitCircle * randomizationRadius;
			// z is stretched by 1 / cos(pitch) to offset the tilt foreshortening. At 60° the
			// factor is 2.
			genPos = spawnCenter + new Vector3(rndCircle.x, 0, rndCircle.y * (1f / Mathf.Cos(GameOptions.Self.cameraFixedRotation.x * Mathf.Deg2Rad)));
			currentAttempt++;
		} while (!isTargetOnCamera(
			genPos, spherecastOcclusionRadius));

		return genPos;
	}

	/// <summary>
	/// Picks a viewport point inside the margins and raycasts it onto the map. On a miss, the
	/// default RaycastHit gives Vector3.zero.
	/// </summary>
	public static Vector3 getRandomVisiblePoint(float boundsX = 0.05f, float boundsY = 0.1f) {
		boundsX = Mathf.Clamp01(Random.Range(boundsX, 1 - boundsX));
		boundsY = Mathf.Clamp01(Random.Range(boundsY, 1 - boundsY));

		Ray cameraRay = CameraController.Self.camera.ViewportPointToRay(
			new Vector3(boundsX, boundsY, 0));

		RaycastHit rayHit;
		rayHit = new RaycastHit();
		Physics.Raycast(
			cameraRay,
			out rayHit,
			10000,
			(1 << GameOptions.mapLayer | 1 << GameOptions.mapDecorationLayer));

		return rayHit.point;
	}

	#endregion
}
