/*
 * Exposes the most recently awakened instance through a static property, along with its public
 * list of strings.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditorResourcesIndexer : MonoBehaviour
{
    private static EditorResourcesIndexer _self;
    public List<string> editorPrefabIndex = new List<string>();

    public static EditorResourcesIndexer Self
    {
        get { return _self; }
    }

    void Awake()
    {
        _self = this;
    }
}
