/*
 * Per-point trail curve; deltaY is filled in by EvilTrail at Start.
 */
using UnityEngine;

public class EvilTrailPoint : MonoBehaviour
{

    public AnimationCurve convergenceCurve;
    public float deltaY;
}
