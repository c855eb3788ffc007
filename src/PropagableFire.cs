/*
 * Spreads fire by contact: each instance parents a ground flame aura at the bottom of its object's
 * bounds. On a collision or trigger it adds a copy of itself to any touched unit marked flammable,
 * and that copy's Start creates the new flame, so fire spreads from one unit to the next.
 */
using UnityEngine;

public class PropagableFire : MonoBehaviour 
{
    // Use this for initialization
    void Start () 
    {
        var newGroundFlame = (GameObject)Instantiate(Resources.Load("Effects/ground_flame_aura"));
        newGroundFlame.name = "_" + newGroundFlame.name;
        newGroundFlame.transform.parent = transform;
        // The y is the lowest point of the object's bounds converted into local space, so the aura
        // sits at the base rather than at the pivot.
        newGroundFlame.transform.localPosition = new Vector3(0, transform.InverseTransformPoint(gameObject.CalculateBounds().min).y, 0);
        newGroundFlame.transform.localRotation = Quaternion.identity;
    }
    
    // Update is called once per frame
    void Update () 
    {
    }

    void OnCollisionEnter(Collision collision)
    {
        propagate(collision.gameObject);
    }

    void OnTriggerEnter(Collider other)
    {
        propagate(other.gameObject);
    }


    /// <summary>
    /// The three guards stop the spread on objects without a GameUnitConnector, on objects whose
    /// Flammable value is not exactly 1, and on objects that are already burning.
    /// </summary>
    private void propagate(GameObject obj)
    {
        GameUnitConnector connector = obj.GetComponent<GameUnitConnector>();
        if (connector == null)
        {
            return;
        }

        if (connector["Generics"]["Flammable"].asFloat != 1)
        {
            return;
        }

        // Without this check, repeated contacts would stack components, each spawning its own
        // flame.
        if (obj.GetComponent<PropagableFire>() != null)
        {
            return;
        }
        obj.AddComponent<PropagableFire>();
    }
}
