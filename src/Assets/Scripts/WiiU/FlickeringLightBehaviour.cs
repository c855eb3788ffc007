/*
 * Makes a Light on the same GameObject flicker by re-randomising its intensity, range and local
 * position at random intervals. Start first applies the preset chosen in the style field, which
 * replaces the public min/max tuning values. It then records the light's starting intensity, range
 * and local position as a baseline. Update adds up frame time, and once that passes the current
 * random interval it draws a new interval and new multipliers and applies them to that baseline,
 * so the changes never compound.
 */
using UnityEngine;

public class FlickeringLightBehaviour : MonoBehaviour {

    public enum FlickerStyle { Flame, SmallFlame }

    public float minTimeChange;
    public float maxTimeChange;
    public float minIntensityChange;
    public float maxIntensityChange;
    public float minRangeChange;
    public float maxRangeChange;
    public Vector3 deltaPosChange;

    Color initialColor;
    float initialIntensity;
    float initialRange;
    Vector3 initialPos;
    float elapsed;

    float currentTimeChange;
    float currentIntensityMul;
    float currentRangeMul;
    Vector3 currentOffset;

    Light myLight;
    
    public FlickerStyle style;

    /// <summary>
    /// Both presets overwrite all seven public tuning fields, so any values set in the Inspector
    /// are lost when Start calls this. The Y offset limit is zero in both presets, so the light
    /// moves only on X and Z.
    /// </summary>
    void setFlickeringStyle(FlickerStyle style)
    {
        switch (style)
        {
            case FlickerStyle.Flame:
                minTimeChange = 0.1f;
                maxTimeChange = 0.2f;
                minIntensityChange = 1f;
                maxIntensityChange = 1.05f;
                minRangeChange = 1f;
                maxRangeChange = 1.01f;
                deltaPosChange = new Vector3(0.2f, 0, 0.2f);
               
                break;

                case FlickerStyle.SmallFlame:
                minTimeChange = 0.1f;
                maxTimeChange = 0.2f;
                minIntensityChange = 1f;
                maxIntensityChange = 1.05f;
                minRangeChange = 0.5f;
                maxRangeChange = 1.01f;
                deltaPosChange = new Vector3(0.1f, 0, 0.1f);
              
                break;
        }

    }

	void Start () {
        myLight = GetComponent<Light>();
        setFlickeringStyle(style);
        initialColor = myLight.color;
        initialIntensity = myLight.intensity;
        initialRange = myLight.range;
        initialPos = transform.localPosition;
        GenerateNewTimeChange();

	}

    void GenerateNewTimeChange()
    {
        currentTimeChange = Random.Range(minTimeChange, maxTimeChange);
    }

    void GenerateNewIntensityMul()
    {
        currentIntensityMul = Random.Range(minIntensityChange, maxIntensityChange);
        currentRangeMul = Random.Range(minRangeChange, maxRangeChange);
        currentOffset = new Vector3(Random.Range(-deltaPosChange.x, deltaPosChange.x),
                             Random.Range(-deltaPosChange.y, deltaPosChange.y),
                            Random.Range(-deltaPosChange.z, deltaPosChange.z));
    }

	
	/// <summary>
	/// Example with the Flame preset and a starting intensity of 2: each change sets intensity
	/// somewhere between 2 and 2.1, because the multiplier is drawn between 1 and 1.05 and is
	/// always applied to the recorded baseline. Resetting elapsed to 0 drops any overshoot past the
	/// interval.
	/// </summary>
	void Update () {

        elapsed += Time.deltaTime;
        if(elapsed > currentTimeChange)
        {
            elapsed = 0;
            GenerateNewTimeChange();
            GenerateNewIntensityMul();
            myLight.intensity = initialIntensity*currentIntensityMul;
            myLight.range = initialRange * currentRangeMul;
            transform.localPosition = initialPos + currentOffset;
         
        }

	}
}
