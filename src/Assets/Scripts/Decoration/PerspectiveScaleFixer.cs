/*
 * Rescales a sprite object every frame to cancel the stretch a tilted fixed camera puts on flat
 * sprites, and can turn the object toward its aim or travel direction. The sprite is a child named
 * "Sprite" if one exists, otherwise the object itself. Awake computes the camera factors, Update
 * applies correctScale, and LateUpdate restores the parent's scale, starts beat-synced bounces and
 * sets the heading. Bounce easings write bouncingVector, which the next correctScale folds into
 * the scale.
 */
using UnityEngine;

public class PerspectiveScaleFixer : MonoBehaviour {
	public GameObject mySprite;
	private Vector3 originalScale;
	private Quaternion originalRotation;
	public bool destroyAfterSetup;
	public bool horizontalRotator;
	public bool neverRotates;
	public bool scaleOnZAxis;
	public RotationType rotationType;

	/// <summary>
	/// Incremented in Awake so each instance gets its own myId, which names its bounce easing group
	/// "Bounce_"+myId so OnDestroy can remove it.
	/// </summary>
	private static int globalId = 0;
	private int myId;

	public bool doesBounce;
	private float cameraDerivedRescalingX;
	private float cameraDerivedRescalingY;
	private float cameraDerivedRescalingZ;

	private ObjectController objectController;
	private Rigidbody myRigidbody;
	private Vector3 parentOriginalScale;
	/// <summary>
	/// Cached corrected scale for neverRotates objects; null means correctScale rebuilds it from
	/// originalScale on its next call.
	/// </summary>
	private Vector3? newFixedScale;
	private Quaternion horizontalRotatorStillRotation;
	private bool bounceOnOne;
	private bool bounceOnTwo;
	private bool bounceOnThree;
	private bool bounceOnFour;
	private Vector3 bouncingVector = Vector3.one;

	/// <summary>
	/// Writes the new scale to the sprite first, then clears the cache so setupScale reads it as
	/// originalScale and rebuilds the corrected scale from it.
	/// </summary>
	public void changeOriginalScale(Vector3 newScale) {
		mySprite.transform.localScale = newScale;
		newFixedScale = null;
		setupScale();
	}

	void Awake() {
		if(mySprite == null) {
			Transform transf = transform.FindChild("Sprite");
			if(transf != null) {
				mySprite = transf.gameObject;
			} else {
				mySprite = gameObject;
			}
		}

		// Only a separate sprite child causes the parent's scale to be recorded; LateUpdate writes
		// it back every frame.
		if(mySprite != gameObject) {
			parentOriginalScale = gameObject.transform.localScale;
		}
		objectController = GetComponent<ObjectController>();
		myRigidbody = GetComponent<Rigidbody>();
		myId = globalId++;
		setupScale();
	}

	private void setupScale() {
		originalScale = mySprite.transform.localScale;
		cameraDerivedRescalingX = 1f;
		// Stretch factors from the camera tilt in degrees: at 60°, Y = 1/cos 60° = 2 and Z = 1/sin
		// 60° ≈ 1.155, while X stays 1.
		cameraDerivedRescalingY = 1f / (Mathf.Cos(GameOptions.Self.cameraFixedRotation.x / 180f * Mathf.PI));
		cameraDerivedRescalingZ = 1f / (Mathf.Sin(GameOptions.Self.cameraFixedRotation.x / 180f * Mathf.PI));
		correctScale();
	}

	void Start () {
		PooledObjectControllerBehaviour controller = GetComponent<PooledObjectControllerBehaviour>();
		onObjectActivated(controller);
		// Setup runs once immediately. Components that are not kept keep the scale set in Awake;
		// the others re-run init whenever the pool reactivates the object.
		if(destroyAfterSetup || GetComponent<TiledGenericDecoration>() != null) {
			DestroyImmediate(this);
		} else if(controller != null) {
			controller.onActivation += onObjectActivated;
		}
	}
	
	private void onObjectActivated(PooledObjectControllerBehaviour myself) {
		init();

	}

	private void init() {
		if(GetComponent<TiledGenericDecoration>() == null) {
			switch (rotationType) {
				case RotationType.original:
					originalRotation = transform.rotation;
					break;
				case RotationType.identity:
					originalRotation = Quaternion.identity;
					break;
				case RotationType.zReverse:
					originalRotation = Quaternion.Euler(0f, 180f, 0f);
					break;
			}
			horizontalRotatorStillRotation = originalRotation;
		}
	}

	void Update () {
		if(objectController != null && !objectController.visible) return;
		if(CameraController.Self == null || mySprite == null) return;
		correctScale();
		if(neverRotates) {
			transform.rotation = originalRotation;
		}
	}

	/// <summary>
	/// Horizontal rotators get their heading from LateUpdate, so physics spin is zeroed each step;
	/// myRigidbody must exist here.
	/// </summary>
	void FixedUpdate () {
		if(horizontalRotator) {
			myRigidbody.angularVelocity = Vector3.zero;
		}
	}

	void LateUpdate () {
		if(mySprite != gameObject) {
			gameObject.transform.localScale = parentOriginalScale;
		}

		if(objectController != null && !objectController.visible) return;
		if(CameraController.Self == null || mySprite == null) return;

		
		// These are independent ifs, so several beats firing in the same frame each call bounce.
		if(bounceOnOne && EvilAudioManager.Self.beatOneFrame) {
			bounce();
		} if(bounceOnTwo && EvilAudioManager.Self.beatTwoFrame) {
			bounce();
		} if(bounceOnThree && EvilAudioManager.Self.beatThreeFrame) {
			bounce();
		} if(bounceOnFour && EvilAudioManager.Self.beatFourFrame) {
			bounce();
		}

		
		if(horizontalRotator) {
			if(objectController.myPicker != null) {
				if(objectController.myPicker.GetType() == typeof(PlayerController)) {
					PlayerController pc = objectController.myPicker as PlayerController;
					if(pc.lastAimedDir != Vector3.zero) {
						// Yaw from the aim direction: aim (1,0,0) gives Atan2(0,1) = 0 plus 90 =
						// 90°, and aim (0,0,1) gives -90 + 90 = 0°, so the object faces +x and +z
						// respectively.
						transform.rotation = Quaternion.Euler(0f, Mathf.Atan2(-pc.lastAimedDir.z, pc.lastAimedDir.x) * 180f / Mathf.PI + 90f, 0f);
					} else {
						transform.rotation = pc.characterPrefab.pickedPoint.transform.rotation;
					}
					
				} else {
					transform.rotation = objectController.myPicker.characterPrefab.pickedPoint.transform.rotation;
				}
				
				horizontalRotatorStillRotation = transform.rotation;
			} else if(myRigidbody.velocity.sqrMagnitude > 0.1f) {
				transform.rotation = Quaternion.Euler(0f, Mathf.Atan2(-myRigidbody.velocity.z, myRigidbody.velocity.x) * 180f / Mathf.PI + 90f, 0f);
				horizontalRotatorStillRotation = transform.rotation;
			} else {
				transform.rotation = horizontalRotatorStillRotation;
			}
		}
	}
	private void correctScale() {
		// The first call builds newFixedScale with Y stretched, and Z too when scaleOnZAxis is
		// set, keeping the current X. Later calls reapply it with the bounce, where X takes its
		// magnitude times bounce X and the sign of this transform's X scale.
		if(neverRotates) {
			if(newFixedScale != null) {
				Vector3 temp = newFixedScale.Value;
				temp.x *= bouncingVector.x * Mathf.Sign(newFixedScale.Value.x) * Mathf.Sign(transform.localScale.x);
				temp.y *= bouncingVector.y;
				temp.z = mySprite.transform.localScale.z;
				mySprite.transform.localScale = temp;
			} else {
				Vector3 temp = originalScale;
				temp.y *= cameraDerivedRescalingY;
				if(scaleOnZAxis) {
					temp.z *= cameraDerivedRescalingZ;
				} else {
					temp.z = mySprite.transform.localScale.z;
				}
				temp.x = mySprite.transform.localScale.x;
				newFixedScale = temp;
				mySprite.transform.localScale = newFixedScale.Value;
			}
		} else {
			Vector2 deform = getPlanarDeformation();
			
			// Shares the camera stretch and bounce between axes by Z rotation: with Y factor 2 and
			// no bounce, z = 0 gives height 2 and width 1, and z = 90° gives height 1 and width 2.
			float height = 1f + ((cameraDerivedRescalingY - 1f + bouncingVector.y - 1f) * deform.y + (cameraDerivedRescalingX - 1f + bouncingVector.x - 1f) * deform.x);
			float width = 1f + ((cameraDerivedRescalingY - 1f + bouncingVector.y - 1f) * deform.x + (cameraDerivedRescalingX - 1f + bouncingVector.x - 1f) * deform.y);
			
			// X keeps the sign of the sprite's current X scale, so a horizontal flip survives the
			// rescale.
			Vector3 finalScale = new Vector3(Mathf.Sign(mySprite.transform.localScale.x) * width * Mathf.Abs(originalScale.x), height * originalScale.y, originalScale.z);
			mySprite.transform.localScale = finalScale;
		}
	}

	private Vector2 getPlanarDeformation() {
		//just some trigonometry (draw the little triangle of who's up and who's underneath)
		return new Vector2(Mathf.Abs(Mathf.Sin(transform.rotation.eulerAngles.z / 180f * Mathf.PI)), Mathf.Abs(Mathf.Cos(transform.rotation.eulerAngles.z / 180f * Mathf.PI)));
	}

	void bounce() {
		// Eases from one toward (objectsBouncingScale.x, .y, 0) along the "BouncingSize" curve;
		// correctScale reads only X and Y of bouncingVector.
		Easing.easeVector3(Vector3.one, new Vector3(GameOptions.Self.objectsBouncingScale.x, GameOptions.Self.objectsBouncingScale.y, 0f), GameOptions.Self.objectsBouncingTime, EasingType.CustomAnimationCurve, "Bounce_" + myId, RenderTimerType.UnityUpdate)
		.setAnimationCurveName("BouncingSize")
		.setOnEasingProgressVector3(delegate(Easing es, Vector3 val) {
			bouncingVector = val;
		});
	}

	public delegate void EndBounceDel();

	public void bounceOnce(EndBounceDel deleg) {
		Easing.easeVector3(Vector3.one, new Vector3(GameOptions.Self.objectsBouncingScale.x, GameOptions.Self.objectsBouncingScale.y, 0f), GameOptions.Self.objectsBouncingTime, EasingType.CustomAnimationCurve, "Bounce_" + myId, RenderTimerType.UnityUpdate)
			.setAnimationCurveName("BouncingSize")
			.setOnEasingProgressVector3(delegate(Easing es, Vector3 val) {
				bouncingVector = val;
			})
			.setOnEasingComplete(delegate(Easing a) {
				if(deleg != null) {
					deleg();
				}
			});
	}

	public void startBouncing() {
		if(doesBounce) {
			startBouncing(true, true, true, true);
		}
	}

	public void startBouncing(bool one, bool two, bool three, bool four) {
		bounceOnOne = one;
		bounceOnTwo = two;
		bounceOnThree = three;
		bounceOnFour = four;
	}

	public void startBouncing(bool phase) {
		// Passing true bounces on beats one and three; passing false bounces on beats two and
		// four.
		startBouncing(phase, !phase, phase, !phase);
	}

	public void stopBouncing() {
		bounceOnOne = false;
		bounceOnTwo = false;
		bounceOnThree = false;
		bounceOnFour = false;
	}

	void OnDestroy() {
		stopBouncing();
		EasingManager.removeEasingGroup("Bounce_" + myId);
	}
}
