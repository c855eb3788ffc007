/*
 * Stacks camera shakes. Each shake() call adds an independent shaker, and every frame each shaker
 * adds a random position offset and Z rotation scaled by the shake curve at its elapsed fraction
 * of shakeDuration. The sum is applied around the starting local position.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraShaker : MonoBehaviour {

    public float shakeDuration = 4f;
    public float shakeAmount = 0.7f;
    public float shakeRotIntensity = 0.7f;
    private Transform camTransform;

    public AnimationCurve shakeCurve;

    private Vector3 originalPos;
    private float originalZ;

    public class shaker {
        public bool shaking;
        public float shakeElapsed;
    }

    public List<shaker> shakers;
    List<shaker> toRemove;

    void Start()
    {
        camTransform = transform;
        originalPos = camTransform.localPosition;
        shakers = new List<shaker>();
        toRemove = new List<shaker>();
    }
    public void shake() {
        shaker s = new shaker();
        s.shaking = true;
        s.shakeElapsed = 0f;
        shakers.Add(s);
    }

    void Update()
    {

        Vector3 posModifier = Vector3.zero;
        float rotZModifier = 0;
        foreach(shaker s in this.shakers) {
            s.shakeElapsed += Time.deltaTime;
            float v = shakeCurve.Evaluate(s.shakeElapsed / shakeDuration);
            posModifier += Random.insideUnitSphere * shakeAmount * v;
            rotZModifier += Random.Range(-shakeRotIntensity, shakeRotIntensity) * v;
            // Checked after the shaker has contributed, so its last frame evaluates the curve past
            // 1.
            if (s.shakeElapsed > shakeDuration)
            {
                s.shaking = false;
                this.toRemove.Add(s);
            }
        }

        if (this.shakers.Count > 0) {
            camTransform.localPosition = originalPos + posModifier;
            camTransform.localRotation = Quaternion.Euler(0, 0, rotZModifier);
        }
        // Remove the finished shakers
        foreach(shaker s in this.toRemove) {
            // Removal is deferred because a List can't be changed while foreach iterates over it.
            this.shakers.Remove(s);
        }
        this.toRemove.Clear();

    }


}
