/*
 * Moves root between its local origin and height units above it, at speed units per second, then
 * calls back once on arrival.
 */
using UnityEngine;

[LogicEngineClass]
public class Elevator : MonoBehaviour
{
    public Transform root;
    LEBCallMethod.MessageCallback callback;
    float height = 2;
    float speed = 1;
    Vector3 targetPosition = Vector3.zero;

    [LogicEngineMethod(null, new string[] { "onComplete" })]
    public void moveUp(LEBCallMethod.MessageCallback _callback)
    {
        // A new call replaces any pending callback, so the earlier one never fires.
        callback = _callback;
        targetPosition = Vector3.up * height;
    }

    [LogicEngineMethod(null, new string[] { "onComplete" })]
    public void moveDown(LEBCallMethod.MessageCallback _callback)
    {
        callback = _callback;
        targetPosition = Vector3.zero;
    }

    // Update is called once per frame
    void Update()
    {
        root.localPosition = Vector3.MoveTowards(root.localPosition, targetPosition, EvilTimer.timers[0].deltaTime * speed);
        // Vector3 equality is approximate in Unity, so arrival is detected despite the float
        // steps.
        if (callback != null && root.localPosition == targetPosition)
        {
            callback("onComplete", null);
            callback = null;
        }
    }
}
