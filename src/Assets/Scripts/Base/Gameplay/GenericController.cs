using UnityEngine;

/*
 * Acts as a base class for any entity destined to be controlled by script: Bodies, Objects, Components, etc
 * 
 * When using this class, the GameUnitConnector component will automatically be assigned to the "connector" variable.
 * 
 * Update() and FixedUpdate() are used internally, make sure no to copy and paste those method names for your derived class. Use _Update and _FixedUpdate instead.
 */
public class GenericController : MonoBehaviour
{

    #region Variables

    [HideInInspector]
    protected GameUnitConnector _connector;

    #region Getters

    /**
     * Returns the connector attached to the GameObject. If it hasnt been set automatically, does it now.
     */
    public GameUnitConnector connector
    {
        get
        {
            if (_connector == null)
            {
                _connector = GetComponent<GameUnitConnector>();
            }
            return _connector;
        }
    }
    #endregion

    #endregion
    #region Methods

    public void OnMarker()
    {
        DestroyImmediate(this);
    }

    /// <summary>
    /// Returns this controller liquid depth. The return value is the liquid depth and the parameter is the position of the liquid surface.
    /// </summary>
    public float getLiquidDepth(out Vector3 liquidSurfacePoint)
    {
        RaycastHit hit, liquidHit;
        // Both rays start 10 units above the controller and reach 20, so they only find surfaces
        // within 10 units above or below it.
        bool mapHit = Physics.Raycast(new Vector3(transform.position.x, transform.position.y + 10, transform.position.z), Vector3.down, out hit, 20, 1 << GameOptions.mapLayer);
        bool liquidHitline = Physics.Raycast(new Vector3(transform.position.x, transform.position.y + 10, transform.position.z), Vector3.down, out liquidHit, 20, 1 << GameOptions.liquidLayer);

        // The depth is the liquid surface height minus the ground height. A surface at y 5 over
        // ground at y 2 gives 3. Liquid with no ground below gives depth 0 but still reports the
        // surface point.
        if (liquidHitline && mapHit)
        {
            liquidSurfacePoint = liquidHit.point;
            return liquidHit.point.y - hit.point.y;
        }
        else if (liquidHitline)
        {
            liquidSurfacePoint = liquidHit.point;
            return 0;
        }
        liquidSurfacePoint = transform.position;
        return 0;
    }

    /// <summary>
    /// Returns how far off of the ground the controller is relative to the provided contact point
    /// </summary>
    public virtual float getControllerHeight(Vector3 contactPoint)
    {
        RaycastHit hit;
        // This ray tests both the map and the decoration layers. If it hits nothing, hit keeps its
        // default point, so the result equals contactPoint.y.
        Physics.Raycast(new Vector3(transform.position.x, transform.position.y + 10, transform.position.z), Vector3.down, out hit, 20, 1 << GameOptions.mapLayer | 1 << GameOptions.mapDecorationLayer);

        return contactPoint.y - hit.point.y;
    }

    #endregion
    #region Default Methods

    /**
     * Do NOT override this. 
     */
    protected void Update()
    {
        // Pausing skips only _Update; _alwaysUpdate still runs every frame, for example for pause
        // menus.
        if (!GamePlayManager.gamePaused)
        {
            _Update();
        }
        // Unity's overloaded == is true once this component is destroyed, for example by
        // OnMarker's DestroyImmediate inside _Update. Then _alwaysUpdate is skipped.
        if (this == null)
        {
            return;
        }
        _alwaysUpdate();
    }

    /**
     * Do NOT override this. 
     */
    protected void FixedUpdate()
    {
        if (!GamePlayManager.gamePaused)
        {
            _FixedUpdate();
        }
    }

    /**
    * Do NOT override this. 
    */
    protected void OnDestroy()
    {
        _OnDestroy();
    }

    /// <summary>
    /// This update ignores pause state of the game
    /// </summary>
    protected virtual void _alwaysUpdate()
    {

    }

    protected virtual void _Update()
    {

    }

    protected virtual void _FixedUpdate()
    {

    }

    public virtual void _OnDestroy()
    {

    }

    #endregion
}
