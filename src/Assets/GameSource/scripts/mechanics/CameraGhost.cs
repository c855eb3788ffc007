/*
 * A movable point for the camera to hold onto. It either mirrors a target transform, mirrors the
 * camera's watched ground point, or travels on its own toward a world point or a transform.
 * setTarget links it to a target; the move methods unlink it and record the start position, start
 * time and duration. syncLinkedPosition has to be called repeatedly to advance it, and when a
 * travel completes it clears the travel state and fires the queued callbacks once. The warp effect
 * sets an Animator flag and toggles warp mode on the target character, which is cast to
 * PlayerController.
 */
using UnityEngine;

public class CameraGhost : MonoBehaviour {
    public Transform targetTransform;
    public CharacterController targetCharacter;

    public enum CameraGhostLink {
        LinkedToTarget,
        LinkedToCamera,
        Unlinked
    }

    /// <summary>
    /// Offset from the character's root to its camera-lock point; hideWarpEffect subtracts it to
    /// turn the ghost position back into a character position.
    /// </summary>
    Vector3 localCharacterHandle;
    private Animator warpAnim;


    public delegate void OnMoveEnd();

    public OnMoveEnd onMoveEnd;
    public CameraGhostLink linkStatus = CameraGhostLink.LinkedToTarget;

    bool isTargetDynamic;
    /// <summary>
    /// Null means no travel is in progress, so syncLinkedPosition skips interpolation.
    /// </summary>
    Vector3? currentWorldTarget = null;
	Transform currentTransformTarget = null;
    Vector3 travelStartPosition = Vector3.zero;
    Vector3 cameraGroundStartPosition = Vector3.zero;

    bool showingWarpEffect = false;

    float currentTravelTime = 0.0f;
    float travelTimeStart = 0.0f;
    
    public bool isFlaggedForRecycle = false;

    void Awake() {
        this.warpAnim = this.GetComponent<Animator>();
    }

	public void setTarget(CharacterController targetChar) {
        this.targetCharacter = targetChar;
		this.targetTransform = targetChar.characterPrefab.cameraLock;
        this.localCharacterHandle = this.targetTransform.position - targetChar.transform.position;
        this.transform.position = this.targetTransform.position;
        this.linkStatus = CameraGhostLink.LinkedToTarget;
	}
	
	public void setTarget(Transform _targetTransform) {
		this.targetCharacter = null;
		this.localCharacterHandle = Vector3.zero;
		this.targetTransform = _targetTransform;
		this.transform.position = this.targetTransform.position;
		this.linkStatus = CameraGhostLink.LinkedToTarget;
	}
	
	public void syncLinkedPosition() {
        switch(this.linkStatus)
        {
            case CameraGhostLink.LinkedToTarget:
                if (this.targetTransform != null) {
                    this.transform.position = this.targetTransform.position;    
                }
                break;
            case CameraGhostLink.LinkedToCamera:
                this.transform.position = CameraController.Self.groundWatchedPoint;
                break;
            case CameraGhostLink.Unlinked:
				
				// Re-read on every call, so the ghost chases a moving transform.
				if (this.currentTransformTarget != null) {
					this.currentWorldTarget = this.currentTransformTarget.position;
				}
				
                if (this.currentWorldTarget != null) {
                	Vector3 cameraFollowOffset = Vector3.zero;

                    if (this.isTargetDynamic) {
                        // For dynamic moves, the destination shifts by how far the camera's
                        // watched point has moved since the move began.
                        cameraFollowOffset = CameraController.Self.groundWatchedPoint - this.cameraGroundStartPosition;
                    } 

                    // Linear progress from timer time: start 10, duration 2 and now 11 give 0.5,
                    // halfway. Vector3.Lerp clamps t above 1, so the ghost settles exactly on the
                    // destination.
                    float progress = (EvilTimer.time(0) - this.travelTimeStart) / this.currentTravelTime;
                    this.transform.position = Vector3.Lerp(this.travelStartPosition, this.currentWorldTarget.Value + cameraFollowOffset, progress);
                    if (progress >= 1.0f) {
                        this.resetTravelStats();
                        if (this.onMoveEnd != null) {
                            // The field is cleared before the call, so a callback that starts a
                            // new move keeps the handlers it registers.
                            OnMoveEnd finishedMoveEnd = this.onMoveEnd;
                            this.onMoveEnd = null;
                            finishedMoveEnd();
                        }
                    } 
                }
                break;
        }
	}

    public void showWarpEffect() {
        this.showingWarpEffect = true;
        this.warpAnim.SetBool("enabled", true);
        (this.targetCharacter as PlayerController).enableWarpMode();
    }

    public void hideWarpEffect() {
        // Every move queues this hide, even without warp, so it returns early unless a warp was
        // actually shown.
        if (!this.showingWarpEffect) {
            return;
        }
        this.showingWarpEffect = false;
        this.warpAnim.SetBool("enabled", false);
        (this.targetCharacter as PlayerController).disableWarpMode(this.transform.position - this.localCharacterHandle);
    }

    void resetTravelStats() {
        this.isTargetDynamic = false;
        this.currentWorldTarget = null;
		this.currentTransformTarget = null;
        this.travelStartPosition = Vector3.zero;
        this.cameraGroundStartPosition = Vector3.zero;
        this.currentTravelTime = 0.0f;
        this.travelTimeStart = 0.0f;
    }

    public void moveToDynamicPosition(Vector3 target, float timeOfFlight, bool warpEffect = false, OnMoveEnd _onMoveEnd = null) {
        this.isTargetDynamic = true;
        this.cameraGroundStartPosition = CameraController.Self.groundWatchedPoint;
        this.moveToWorldPosition(target, timeOfFlight, warpEffect, _onMoveEnd);
    }

	public void moveToTransformPosition(Transform target, float timeOfFlight, bool warpEffect = false, OnMoveEnd _onMoveEnd = null) {
		this.currentTransformTarget = target;
		this.linkStatus = CameraGhostLink.Unlinked;
		
		this.travelStartPosition = this.transform.position;
		this.travelTimeStart = EvilTimer.time(0);
		this.currentTravelTime = timeOfFlight;
		
		if (warpEffect) {
			this.showWarpEffect();
		}
		// Handlers are appended, so any left from an earlier unfinished move also run when this
		// move ends.
		this.onMoveEnd += delegate() {
			this.hideWarpEffect();
		};
		
		this.onMoveEnd += _onMoveEnd;
		
	}

    public void moveToWorldPosition(Vector3 target, float timeOfFlight, bool warpEffect = false, OnMoveEnd _onMoveEnd = null) {
        this.currentWorldTarget = target;
        this.linkStatus = CameraGhostLink.Unlinked;

        this.travelStartPosition = this.transform.position;
        this.travelTimeStart = EvilTimer.time(0);
        this.currentTravelTime = timeOfFlight;

        if (warpEffect) {
            this.showWarpEffect();
        }
        this.onMoveEnd += delegate() {
            this.hideWarpEffect();
        };

        this.onMoveEnd += _onMoveEnd;
        
    }

    public void flagForRecycle() {
        this.isFlaggedForRecycle = true;
    }
}
