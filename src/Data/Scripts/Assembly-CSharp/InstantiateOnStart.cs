/*
 * On Awake, instantiates each prefab in the prefabs list and then each asset loaded by name
 * through Resources.Load, skipping empty names; either list may be null.
 */
using System.Collections.Generic;
using UnityEngine;

public class InstantiateOnStart : MonoBehaviour
{
    public List<GameObject> prefabs;
    public List<string> resourceNames;

    void Awake()
    {
        if (prefabs != null)
        {
            foreach (GameObject pref in prefabs)
            {
                GameObject.Instantiate(pref);
            }
        }
        if (resourceNames != null)
        {
            foreach (string name in resourceNames)
            {
                if (name != string.Empty)
                {
                    GameObject.Instantiate(Resources.Load(name));
                }
            }
        }
    }
}
