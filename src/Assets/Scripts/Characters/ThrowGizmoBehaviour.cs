/*
 * Draws an aiming gizmo made of a row of projected dots that leads out to a spinning ring of
 * crosshair parts. setSize places the dots and the crosshair along local z, and stretches that
 * length when the anisotropic aim option is on. Each unpaused frame, Update casts a ray down under
 * the crosshair and compares the ground height with playerHeight. It then widens the ring if
 * setNotPrecise was called that frame and otherwise shrinks it, clamps it, and picks a texture
 * state. Both flags are cleared at the end of Update, so callers must set them again every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ThrowGizmoBehaviour : GenericGizmo
{
    enum CrosshairState
    {
        Generic, Focused, Loose
    }

    private float maxCrossSize
    {
        get
        {
            // Mathf.Lerp clamps t to 0..1, so a multiplier of 0 gives baseMaxCrossSize and a
            // multiplier of 1 makes the maximum equal to the minimum.
            return Mathf.Lerp(baseMaxCrossSize, baseMinCrossSize, ownedByPlayer.crosshairPrecisionMultiplier);
        }
    }

    private float minCrossSize
    {
        get
        {
            return baseMinCrossSize;
        }
    }

    private CrosshairState crosshairState;

    public float heightBias;
    public GameObject crosshair;
    public List<GameObject> dots;
    public List<GameObject> crosshairParts;

    public Texture genericCrosshair, looseCrosshair, preciseCrosshair;

    public LayerMask mapLayerMask;

    private Material newDotMaterial, newCrossMaterial;

    private List<Projector> dotsProjs = new List<Projector>();
    private List<Projector> crosshairProjs = new List<Projector>();

    public float goodHeightThreshold;

    // Has to be assigned through script!
    [HideInInspector]
    public float playerHeight;

    public float baseMaxCrossSize; // how enlarged the crosshair gets
    public float baseMinCrossSize; // smallest it can get
    public float zoomOutSpeed;
    public float zoomInSpeed;
    private Color myBaseColor;

    private bool isNotPrecise;
    private bool isNotOnFlat; // whether the crosshair has elevated ground under it

    public float rotationSpeed; // crosshair rotation speed
    private float radius;

    public float flashTime;

    public static float getAnisotropicLength(float baseLength, Vector3 aimDirection)
    {

        if (GameOptions.Self.anisotropicAim)
        {
            Quaternion camRot = Quaternion.LookRotation(aimDirection);

            // The factor is 1 + |cos(yaw)| * (1/cos(pitch) - 1). At a camera pitch of 60° the term
            // 1/cos is 2, so aiming along world z (yaw 0) doubles the length, while a yaw of 90°
            // leaves it unchanged.
            baseLength *= 1 + Mathf.Abs(Mathf.Cos(camRot.eulerAngles.y * Mathf.Deg2Rad))
            * (1 / Mathf.Cos(GameOptions.Self.cameraFixedRotation.x * Mathf.Deg2Rad) - 1);
        }


        return baseLength;
    }

    public float getAnisotropicLength(float baseLength)
    {
        // extend to greater length depending on game camera gamma (height on which the camera is)
       
        if (GameOptions.Self.anisotropicAim)
        {
            // This uses the same formula as the static version, but takes the yaw from this
            // object's own rotation instead of from an aim direction.
            baseLength *= 1 + Mathf.Abs(Mathf.Cos(transform.rotation.eulerAngles.y * Mathf.Deg2Rad))
            * (1 / Mathf.Cos(GameOptions.Self.cameraFixedRotation.x * Mathf.Deg2Rad) - 1);
        }

        return baseLength;
    }

    public void setSize(Vector3 ownerScale, float length)
    {
        length = getAnisotropicLength(length);
        // The dots are spread over 20% to 90% of the stretched length. For example, a length of 10
        // with 7 dots gives an interval of 1 and dots at 2 to 8, with the crosshair at 10.
        float totInterval = length * 0.7f / dots.Count;
        float pos = length * 0.2f;

        foreach (GameObject dot in dots)
        {
            dot.transform.localPosition = new Vector3(0, 0, pos);
            pos += totInterval;
        }
        crosshair.transform.localPosition = new Vector3(0, 0, length);    
    }

    void Start()
    {

        foreach (GameObject dot in dots)
        {
            Projector proj = dot.GetComponent<Projector>();
            // A single copy of the first projector's material is shared by all dots, so setting
            // newDotMaterial.color recolours every dot at once without editing the source asset.
            if (newDotMaterial == null)
            {
                newDotMaterial = new Material(proj.material);
            }
            proj.material = newDotMaterial;
            dotsProjs.Add(proj);
        }

        foreach (GameObject part in crosshairParts)
        {
            Projector proj = part.GetComponent<Projector>();
            if (newCrossMaterial == null)
            {
                newCrossMaterial = new Material(proj.material);
            }
            proj.material = newCrossMaterial;
            crosshairProjs.Add(proj);
        }


        // myBaseColor is kept as the starting colour for the focus flash.
        Color myColor = GameOptions.Self.playerColors[ownedByPlayer.playerNumber];
        myBaseColor = myColor;
        newDotMaterial.color = myColor;
        newCrossMaterial.color = myColor;

    }

    public void setNotPrecise()
    {
        // This is a per-frame flag that Update clears, so it must be called each frame to keep the
        // ring widening.
        isNotPrecise = true;
    }

    public float getCurrentHitRadius()
    {
        // For example, a radius of 1.5 with a minimum of 0.5 gives 1, and a fully focused ring
        // gives 0.
        return radius - minCrossSize;
    }

    void Update()
    {
        // skip updating the crosshair if game is paused.
        if (GamePlayManager.gamePaused)
        {
            return;
        }

        RaycastHit hit = new RaycastHit();

        Physics.Raycast(crosshair.transform.position, -Vector3.up, out hit, 30f, mapLayerMask);

        float heightDelta = Mathf.Abs(hit.point.y - playerHeight);

        if (heightDelta > goodHeightThreshold)
        {
            // This flag is only ever set here and is cleared at the end of Update, so it reflects
            // the current frame only.
            isNotOnFlat = true;
        }

        if (isNotPrecise)
        {
            radius += EvilTimer.timers[0].deltaTime * zoomOutSpeed;
        }
        else
        {
            radius -= EvilTimer.timers[0].deltaTime * zoomInSpeed;
        }

        // Focused requires radius to equal minCrossSize exactly, and this clamp produces that
        // value once shrinking overshoots the minimum.
        radius = Mathf.Clamp(radius, minCrossSize, maxCrossSize);

        // These will remain mutually exclusive, as focused cannot be the case on elevated ground
        if (isNotOnFlat)
        {
            // The texture is swapped only when the state changes, so the flash in
            // changeCrosshairGizmo fires once each time the ring becomes Focused.
            if (crosshairState != CrosshairState.Loose)
            {
                crosshairState = CrosshairState.Loose;
                changeCrosshairGizmo(looseCrosshair);
            }
        }
        else {
            if (radius == minCrossSize)
            {
                if (crosshairState != CrosshairState.Focused)
                {

                    crosshairState = CrosshairState.Focused;
                    changeCrosshairGizmo(preciseCrosshair);
                }
            }
            else
            {
                if (crosshairState != CrosshairState.Generic)
                {
                    crosshairState = CrosshairState.Generic;
                    changeCrosshairGizmo(genericCrosshair);
                }
            }
        }

        isNotPrecise = false;
        isNotOnFlat = false;
        

        crosshair.transform.Rotate(0, EvilTimer.timers[0].deltaTime * rotationSpeed, 0);

        GameObject[] localParts = crosshairParts.ToArray();
        int i = 0;

        // The parts are placed evenly on a circle of the current radius in the local xz plane.
        // LookAt aims each part at the crosshair centre, and the fixed Euler(90,180,0) turn is
        // then applied in the part's own frame.
        foreach (Vector2 pos in UtilityMethods.getPointsOnCirle(crosshairParts.Count, radius, 0))
        {
            localParts[i].transform.localPosition = new Vector3(pos.x, 0, pos.y);
            localParts[i].transform.LookAt(crosshair.transform.position);
            localParts[i].transform.rotation *= Quaternion.Euler(90, 180, 0);
            i++;
        }

    }

    private void changeCrosshairGizmo(Texture newTex)
    {
        // All crosshair parts share newCrossMaterial, so this single call changes the texture on
        // every part.
        newCrossMaterial.SetTexture("_ShadowTex", newTex);

        if (crosshairState == CrosshairState.Focused)
        {
            foreach (GameObject part in crosshairParts)
            {
                part.flashToColor(myBaseColor, Color.white, flashTime, "CrosshairFlash");
            }
        }
    }

}
