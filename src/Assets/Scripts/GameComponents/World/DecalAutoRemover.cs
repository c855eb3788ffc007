/*
 * Awake gives each projector its own material and records its starting colour, finds the area
 * traps when none are set, and hooks the pool so that each reuse calls restart, as Awake does.
 * Update then measures the time since restart: past fadeStartTime it disables the traps and scales
 * the alpha down, and at removeTime it hands the object to its EffectRecycler or removes it from
 * the scene. setRadius and setFadeTimes let the spawner size and time it.
 */
using UnityEngine;

// A decal projected on the ground (a splash, a burning zone) that fades out and removes itself: it shows for
// fadeStartTime seconds, fades its projectors out until removeTime, and is then recycled. The area traps that
// make it a harmful zone stop working once it starts fading.
public class DecalAutoRemover : MonoBehaviour
{
    public float fadeStartTime = 10f;
    public float removeTime = 10.5f;
    public AreaTrap[] areaTraps;

    private Projector[] projectors;
    private Color[] baseColors;
    private float startTime;

    void Awake()
    {
        projectors = GetComponentsInChildren<Projector>(true);
        baseColors = new Color[projectors.Length];
        for (int i = 0; i < projectors.Length; i++)
        {
            // A projector with no material keeps a zero base colour and setAlpha skips it too.
            if (projectors[i].material == null)
                continue;
            // A copy per decal, so fading it does not change the material other decals share.
            projectors[i].material = new Material(projectors[i].material);
            baseColors[i] = projectors[i].material.color;
        }

        if (areaTraps == null || areaTraps.Length == 0)
            areaTraps = GetComponentsInChildren<AreaTrap>(true);

        PooledObjectControllerBehaviour pb = GetComponent<PooledObjectControllerBehaviour>();
        // A pooled object wakes only once, so this hook restarts the timer and traps on each
        // reuse.
        if (pb != null)
            pb.onActivation += onObjectActivated;

        restart();
    }

    void onObjectActivated(PooledObjectControllerBehaviour myself)
    {
        restart();
    }

    private void restart()
    {
        startTime = EvilTimer.time(0);
        setAlpha(1f);
        foreach (AreaTrap trap in areaTraps)
            trap.disabled = false;
    }

    public void setRadius(float radius)
    {
        foreach (Projector projector in projectors)
            projector.orthographicSize = radius;

        foreach (AreaTrap trap in areaTraps)
        {
            foreach (Collider coll in trap.GetComponents<Collider>())
            {
                if (coll is SphereCollider)
                    ((SphereCollider)coll).radius = radius;
                else if (coll is CapsuleCollider)
                    ((CapsuleCollider)coll).radius = radius;
            }
        }
    }

    public void setFadeTimes(float _fadeStartTime, float _removeTime)
    {
        fadeStartTime = _fadeStartTime;
        // removeTime never falls below fadeStartTime: (5, 3) gives 5 and 5, so the decal goes at 5
        // seconds with no fade and the division on the fade line is never reached with a zero
        // span.
        removeTime = Mathf.Max(_fadeStartTime, _removeTime);
    }

    private void setAlpha(float alpha)
    {
        for (int i = 0; i < projectors.Length; i++)
        {
            if (projectors[i].material == null)
                continue;
            Color c = baseColors[i];
            // The alpha scales the colour's own alpha, so a half-transparent decal fades from
            // half.
            c.a *= alpha;
            projectors[i].material.color = c;
        }
    }

    void Update()
    {
        float elapsed = EvilTimer.time(0) - startTime;
        if (elapsed < fadeStartTime)
            return;

        foreach (AreaTrap trap in areaTraps)
            trap.disabled = true;

        if (elapsed < removeTime)
        {
            // With 10 and 10.5, an elapsed 10.25 gives 1 - 0.25 / 0.5 = 0.5.
            setAlpha(1f - (elapsed - fadeStartTime) / (removeTime - fadeStartTime));
            return;
        }

        setAlpha(0f);
        // Makes elapsed hugely negative, so later Updates return at once until restart sets a real
        // start.
        startTime = float.MaxValue;
        EffectRecycler recycler = GetComponent<EffectRecycler>();
        if (recycler != null)
            recycler.recycleMe();
        else
            SceneManager.Self.RemoveGamePrefab(GetComponent<GamePrefab>());
    }
}
