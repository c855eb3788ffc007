/*
 * Builds a grid of stripped copies of the object in original, as children of this object, whenever
 * rotation or size is set to a new value. refresh destroys the previous copies and lays out a new
 * grid: the count on each axis comes from the absolute size, the direction from its sign, and the
 * spacing from offset. Each copy keeps only its Transform, Renderer subclasses and MeshFilters.
 * create makes a bare GameObject with this component. original must be assigned before size
 * changes, because instantiateNew clones it.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileableObjectGizmo : MonoBehaviour
{
    public GameObject original;
    public float offset;

    private Quaternion _rotation;


    private List<GameObject> childs = new List<GameObject>();
    private Vector3 _size = Vector3.zero;

    public Quaternion rotation
    {
        get
        {
            return _rotation;
        }
        set
        {
            if (_rotation == value)
                return;

            _rotation = value;
            refresh();
        }
    }
    public Vector3 size
    {
        get
        {
            return _size;
        }
        set
        {
            if (_size == value)
                return;
            
            _size = value;
            refresh();
        }
    }
    void refresh()
    {
        foreach (GameObject g in childs)
            Destroy(g);
        childs.Clear();

        // The int counters are compared against a float, so a fractional size rounds up. A size.x
        // of 2.5 gives x = 0, 1, 2, which is three copies. With size (-2, 1, 1) and offset 1.5,
        // the copies sit at local x 0 and -1.5.
        for(int x = 0; x < Mathf.Abs(size.x); ++x)
        {
            for (int y = 0; y < Mathf.Abs(size.y); ++y)
            {
                for (int z = 0; z < Mathf.Abs(size.z); ++z)
                {
                    GameObject inst = instantiateNew();
                    childs.Add(inst);
                    inst.transform.parent = transform;
                    // Every copy gets the inverse of the rotation value as its local rotation, not
                    // the rotation itself.
                    inst.transform.localRotation = Quaternion.Inverse(rotation);
                    inst.transform.localPosition = new Vector3(x * offset * Mathf.Sign(size.x), y * offset * Mathf.Sign(size.y), z * offset * Mathf.Sign(size.z));
                }
            }
        }
    }
    public static TileableObjectGizmo create()
    {
        GameObject obj = new GameObject();
        return obj.AddComponent<TileableObjectGizmo>();
    }

    GameObject instantiateNew()
    {
        GameObject obj = UnityEngine.Object.Instantiate<GameObject>(original);

        // The array includes components on the clone's root and on all its descendants.
        Component[] comps = obj.GetComponentsInChildren<Component>();
        foreach(Component comp in comps)
        {
            if(comp.GetType() != typeof(Transform) && !comp.GetType().IsSubclassOf(typeof( Renderer)) && !(comp is MeshFilter))
            {
                // Any exception from Destroy is swallowed, so the remaining components are still
                // processed.
                try
                {
                    Destroy(comp);
                }
                catch
                {

                }
            }
           
            
        }
        return obj;
    }
}
