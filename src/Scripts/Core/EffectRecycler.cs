/*
 * Recycles its pooled object after a countdown. lifeTimer ticks down in Update, and once it is
 * spent, recycleMe hands the GamePrefab to SceneManager, but only when autoRecycleAfterTime is
 * positive. Pool activation restarts the countdown.
 */
using UnityEngine;

public class EffectRecycler : MonoBehaviour
{

    float lifeTimer;

    public GameObject objectToRecycle;

    public float autoRecycleAfterTime = -1;
    // Use this for initialization
    void Start()
    {
        // A time set through setRecycleTime before Start is kept.
        if (lifeTimer <= 0 && autoRecycleAfterTime > 0)
        {
            lifeTimer = autoRecycleAfterTime;
        }
        PooledObjectControllerBehaviour pb = GetComponent<PooledObjectControllerBehaviour>();
        if (pb != null)
        {
            pb.onActivation += onObjectActivated;
        }
    }

    public void destroyMe()
    {
        Debug.LogError("Spostare recycle su fine animazione effetto per item " + name + " !!!");
    }

    /// <summary>
    /// Falls back to its own GameObject when no target is assigned.
    /// </summary>
    public void recycleMe()
    {
        if (objectToRecycle == null)
        {
            objectToRecycle = gameObject;
        }

        if (objectToRecycle != null && SceneManager.Self != null)
        {
            SceneManager.Self.RemoveGamePrefab(objectToRecycle.GetComponent<GamePrefab>());
        }
    }

    /// <summary>
    /// Sets only the current countdown unless asked to also make it the auto-recycle time, which
    /// expiry needs in order to act.
    /// </summary>
    public void setRecycleTime(float time, bool setAutoRecyclerTime = false)
    {
        lifeTimer = time;
        if (setAutoRecyclerTime)
        {
            autoRecycleAfterTime = time;
        }
    }

    void onObjectActivated(PooledObjectControllerBehaviour myself)
    {
        if (autoRecycleAfterTime > 0)
        {
            lifeTimer = autoRecycleAfterTime;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (lifeTimer > 0)
        {
            lifeTimer -= EvilTimer.deltaTime();
        }
        else if (autoRecycleAfterTime > 0)
        {
            recycleMe();
        }
    }
}
