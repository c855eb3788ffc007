/*
 * Turns raw touch and left-mouse input into a queue of gesture samples (begin, hold, drag, drag
 * end, tap, double tap, flick) and tracks the distance between two fingers during a pinch. Each
 * frame, Update runs updateGestures to count fingers and decide whether tap logic applies, then
 * checkPinch, then checkTapsGesture, which reads those results and does nothing while a pinch is
 * active. Samples go into a static list shared by every instance. Callers poll that list through
 * the static methods, and LateUpdate can empty it so samples last only one frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One queued gesture event: positions are screen coordinates and deltas are pixel movement since
/// the previous frame, flipped and scaled for drags.
/// </summary>
public struct GestureSample
{
    public Vector2 Delta;
    public Vector2 Delta2;
    public GestureType GestureType;
    public Vector2 Position;
    public Vector3 Position3D;
    public Vector2 Position2;

    public GestureSample(GestureType gestureType, TimeSpan timestamp, Vector2 position, Vector2 position2, Vector2 delta, Vector2 delta2)
    {
        Delta = delta;
        Delta2 = delta2;
        this.GestureType = gestureType;
        Position = position;
        Position2 = position2;
        // Position3D copies Position2 with z set to zero.
        Position3D = new Vector3(Position2.x, Position2.y, 0);
    }

    public TimeSpan Timestamp()
    {
        return TimeSpan.MaxValue;
    }
}

public class GesturesTracker : MonoBehaviour
{
    /// <summary>
    /// Caches the instance found by Self; nothing here assigns it otherwise.
    /// </summary>
    protected static GesturesTracker _self;
    /// <summary>
    /// Finger distance on the first frame of the current pinch; pinchDelta is measured against it.
    /// </summary>
    private float firstDistance;
    private bool pinching;
    private float distWeight;
    private float zoomDistance;
    private float pinchDelta;
    /// <summary>
    /// When true, LateUpdate empties the queue, so consumers must read samples during Update of the
    /// same frame.
    /// </summary>
    public bool clearOnLateUpdate;
    public float zoomScreenToWorldRatio = .5f;
    public float orbitScreenToWorldRatio = .5f;
    public float twistScreenToWorldRatio = .5f;
    /// <summary>
    /// Shared by all instances and created lazily by init; getGestures and removeGestureSample do
    /// not call init, so the list must already exist when they run.
    /// </summary>
    public static List<GestureSample> tQueue;

    /// <summary>
    /// oldPosition is the pointer position from the last frame the tap logic ran; tapStartPosition
    /// is where the current press began and is used for the 100-pixel tap distance check.
    /// </summary>
    Vector2 oldPosition;
    Vector2 tapStartPosition;
    /// <summary>
    /// Finger distance on the last frame it changed; starts at zero.
    /// </summary>
    public float oldDist;

    /// <summary>
    /// Countdown timers in seconds. Each is reloaded from its matching TimeGap field on a press or
    /// tap and reduced by Time.deltaTime.
    /// </summary>
    protected float tapCounter;
    protected float doubleTapCounter;
    protected float holdCounter;

    protected bool tapRecording;
    protected bool doubleTapRecording;
    protected bool dragRecording;
    protected bool holdRecording;

    public float deltaMUL = 1f;
    /// <summary>
    /// Default windows: a tap must be released within 0.3 s of its press, a second tap within 1 s
    /// counts as a double tap, and a press held 1 s without dragging emits Hold.
    /// </summary>
    public float tapTimeGap = .3f;
    public float doubleTapTimeGap = 1f;
    public float holdTimeGap = 1f;
    /// <summary>
    /// Per-frame results written by updateGestures and read by checkPinch and checkTapsGesture.
    /// </summary>
    int fingersOnScreen;
    int fingersReleased;
    bool checkTaps;
    bool mouseDown, mouseMoved;
    Vector3 oldMousePosition = Vector3.zero;

    public static GesturesTracker Self
    {
        get
        {
            // Searches the scene only while no instance is cached, and returns null if none
            // exists.
            if (_self == null)
            {
                _self = FindObjectOfType(typeof(GesturesTracker)) as GesturesTracker;
            }
            return _self;
        }
    }

    public static void init()
    {
        if (tQueue == null)
        {
            tQueue = new List<GestureSample>();
        }
    }

    public float getDistWeight()
    {
        return distWeight;
    }

    public float getZoomDistance()
    {
        return zoomDistance;
    }

    public float getPinchDelta()
    {
        return pinchDelta;
    }

    public static bool gestureAvailable()
    {
        init();
        return tQueue.Count > 0;
    }
    public static GestureSample[] getGestures()
    {
        return tQueue.ToArray();
    }
    /// <summary>
    /// Removes the first queued sample whose fields all equal those of smp, using the struct's
    /// value equality.
    /// </summary>
    public static void removeGestureSample(GestureSample smp)
    {
        tQueue.Remove(smp);
    }

    /// <summary>
    /// Removes and returns the oldest sample. Indexing an empty list throws
    /// ArgumentOutOfRangeException, so check gestureAvailable first.
    /// </summary>
    public static GestureSample getGesture()
    {
        init();
        GestureSample smp = tQueue[0];
        tQueue.RemoveAt(0);
        return smp;
    }

    public static void flushGestures()
    {
        init();
        tQueue.Clear();
    }

    /// <summary>
    /// updates the gestures's queue with the latest gestures
    /// </summary>
    public void updateGestures()
    {
        init();
        mouseDown = Input.GetMouseButtonDown(0);
        // Comparing with last frame's position detects mouse movement whether or not a button is
        // held.
        mouseMoved = Input.mousePosition != oldMousePosition;
        oldMousePosition = Input.mousePosition;

        fingersOnScreen = 0;
        fingersReleased = 0;
        checkTaps = false;
        // Ended and Canceled touches count as released; every other phase counts as on screen.
        foreach (Touch touch in Input.touches)
        {
            if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
            {
                fingersOnScreen++;
            }
            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                fingersReleased++;
            }
        }
        // Tap logic runs when exactly one finger is down, when the only finger has just lifted,
        // when the mouse is held with no touches, or on the frame the mouse button goes down or
        // up. Frames with two fingers down leave it false.
        checkTaps = (fingersOnScreen == 1 || (fingersOnScreen == 0 && fingersReleased == 1))
            || (fingersOnScreen == 0 && Input.GetMouseButton(0))
            || mouseDown
            || Input.GetMouseButtonUp(0);

    }



    /// <summary>
    /// writes gestures about tapping to the queue
    /// </summary>
    public void checkTapsGesture()
    {
        // While a pinch is active, no tap, drag, hold or flick samples are produced.
        if (pinching)
            return;
        Vector2 curPosition;
        Vector3 _delta;
        Vector2 delta;
        bool mobile = false;

        //keep track of the counters count 
        if (doubleTapRecording)
            doubleTapCounter = doubleTapCounter - Time.deltaTime;

        if (checkTaps)
        {

            // The tap and hold countdowns advance only on frames where tap logic runs, while the
            // double-tap countdown above advances on every non-pinch frame.
            if (tapRecording)
                tapCounter = tapCounter - Time.deltaTime;
            if (holdRecording)
                holdCounter = holdCounter - Time.deltaTime;
            if (tapCounter <= 0)
                tapRecording = false;
            if (doubleTapCounter <= 0)
                doubleTapRecording = false;
            if (holdCounter <= 0)
                holdRecording = false;

            Touch curTouch = new Touch();
            // When any touch exists, the first touch is used instead of the mouse.
            if (Input.touches.Length > 0)
            {
                mobile = true;
                curTouch = Input.touches[0];
                curPosition = curTouch.position;
                _delta = curPosition - oldPosition;
                delta = new Vector2(_delta.x, _delta.y);
            }
            else
            {
                curPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                _delta = curPosition - oldPosition;
                delta = new Vector2(_delta.x, _delta.y);
            }

            // Stored before the press check so the next frame measures its delta from here.
            oldPosition = curPosition;


            // The mobile test matters because the default Touch used for mouse input reports phase
            // Began.
            if (mouseDown || (mobile && curTouch.phase == TouchPhase.Began))
            {
                // A press during a running tap window keeps the earlier start position.
                if (!tapRecording)
                {
                    tapStartPosition = curPosition;
                }
                tapRecording = true;
                tapCounter = tapTimeGap;
                oldPosition = curPosition;
                // Deltas are zeroed so the press frame reports no movement and cannot reach the
                // flick check with a jump.
                _delta = Vector2.zero;
                delta = Vector2.zero;

                holdRecording = true;
                holdCounter = holdTimeGap;
                tQueue.Add(new GestureSample(GestureType.Begin, TimeSpan.FromMilliseconds(Time.time * 1000), new Vector2(curPosition.x, curPosition.y), new Vector2(curPosition.x, curPosition.y), delta, new Vector2(delta.x, _delta.y)));
            }

            // Fires once when the hold countdown runs out; any drag clears holdRecording before
            // this can happen.
            if (holdRecording && holdCounter <= 0)
            {
                tQueue.Add(new GestureSample(GestureType.Hold, TimeSpan.FromMilliseconds(Time.time * 1000), new Vector2(curPosition.x, curPosition.y), new Vector2(curPosition.x, curPosition.y), delta, new Vector2(delta.x, _delta.y)));
                holdRecording = false;
            }

            // Any nonzero movement emits FreeDrag with y flipped and both deltas scaled by
            // deltaMUL. Example: delta (10, 5) with deltaMUL 1 gives (10, -5).
            if (curTouch.phase == TouchPhase.Moved || mouseMoved)
            {
                if (_delta.magnitude > 0)
                {
                    if (!dragRecording)
                    {
                        dragRecording = true;
                    }
                    holdRecording = false;

                    tQueue.Add(new GestureSample(GestureType.FreeDrag, TimeSpan.FromMilliseconds(Time.time * 1000), new Vector2(curPosition.x, curPosition.y), new Vector2(curPosition.x, curPosition.y), new Vector2(delta.x, -delta.y) * deltaMUL, new Vector2(delta.x, -_delta.y) * deltaMUL));
                }
            }

            // On release, a finished drag emits DragComplete first; then a pending double tap
            // takes precedence over a single tap.
            if (Input.GetMouseButtonUp(0) || curTouch.phase == TouchPhase.Ended || curTouch.phase == TouchPhase.Canceled)
            {
                if (dragRecording)
                {
                    tQueue.Add(new GestureSample(GestureType.DragComplete, TimeSpan.FromMilliseconds(Time.time * 1000), new Vector2(curPosition.x, curPosition.y), curPosition, delta, new Vector2(delta.x, _delta.y)));
                    dragRecording = false;
                }
                // Returns early, so a release that completes a double tap cannot also produce a
                // flick.
                if (doubleTapRecording && doubleTapCounter >= 0)
                {
                    tQueue.Add(new GestureSample(GestureType.DoubleTap, TimeSpan.FromMilliseconds(Time.time * 1000), new Vector2(curPosition.x, curPosition.y), curPosition, delta, new Vector2(delta.x, _delta.y)));

                    tapRecording = false;
                    doubleTapRecording = false;
                    holdRecording = false;
                    return;
                }
                else if (tapCounter >= 0 && tapRecording)
                {
                    // Releases farther than 100 pixels from the press point are not taps and may
                    // fall through to the flick check.
                    if ((tapStartPosition - curPosition).magnitude < 100)
                    {
                        tQueue.Add(new GestureSample(GestureType.Tap, TimeSpan.FromMilliseconds(Time.time * 1000), new Vector2(curPosition.x, curPosition.y), curPosition, delta, new Vector2(delta.x, _delta.y)));
                        // The first tap arms the double-tap window for doubleTapTimeGap seconds; a
                        // release inside that window emits DoubleTap instead of Tap.
                        doubleTapRecording = !doubleTapRecording;
                        doubleTapCounter = doubleTapTimeGap;

                        tapRecording = false;
                        holdRecording = false;
                        return;
                    }
                }
            }

            // A release that moved at least 4 pixels since the previous frame emits Flick, unless
            // a tap or double tap already returned.
            if (_delta.magnitude >= 4)
            {
                if (curTouch.phase == TouchPhase.Ended || curTouch.phase == TouchPhase.Canceled || Input.GetMouseButtonUp(0))
                {
                    tQueue.Add(new GestureSample(GestureType.Flick, TimeSpan.FromMilliseconds(Time.time * 1000), new Vector2(curPosition.x, curPosition.y), new Vector2(curPosition.x, curPosition.y), new Vector2(delta.x, _delta.y), new Vector2(delta.x, _delta.y)));
                    holdRecording = false;
                    tapRecording = false;
                    doubleTapRecording = false;
                }
            }
        }
    }

    /// <summary>
    /// writes gestures about pinching to the queue
    /// </summary>
    public void checkPinch()
    {
        // Only exactly two active fingers are measured; pinching stays set until Update sees no
        // fingers at all.
        if (fingersOnScreen != 2)
        {
            return;
        }


        Touch touch1 = Input.touches[0];
        Touch touch2 = Input.touches[1];

        Vector3 firstPoint = new Vector3(touch1.position.x, touch1.position.y, 0);
        Vector3 secondPoint = new Vector3(touch2.position.x, touch2.position.y, 0);

        float distance = Vector3.Distance(firstPoint, secondPoint);
        // The distance on the pinch's first frame becomes the reference.
        if (!pinching)
        {
            firstDistance = distance;
            pinching = true;
        }


        if (distance != oldDist)
        {

            // pinchDelta is the total distance change since the pinch began, signed by the
            // direction of the latest change. Example: start 200, previous 250, now 260 gives +60;
            // a next frame at 240 gives -40.
            int sign = distance - oldDist < 0 ? -1 : 1;
            pinchDelta = Mathf.Abs(firstDistance - distance) * sign;
            oldDist = distance;
        }
        else
        {
            // A frame with an unchanged distance reports zero.
            pinchDelta = 0;
        }


    }

    void Update()
    {
        // Order matters: updateGestures sets the finger counts both checks read, and checkPinch
        // runs before checkTapsGesture so a pinch starting this frame already suppresses tap
        // logic.
        updateGestures();
        checkPinch();
        checkTapsGesture();
        // The pinch ends only once every finger is lifted, so lifting one of two fingers does not
        // resume tap gestures.
        if (pinching && fingersOnScreen == 0)
        {
            pinching = false;
        }


    }

    void LateUpdate()
    {
        if (clearOnLateUpdate)
        {
            flushGestures();
        }
    }

}
