/*
 * Registers its tag string with GUILayerHelper.Self on Start and deregisters it on destroy,
 * skipping both when no helper exists.
 */
using UnityEngine;

public class GameObjectTag : MonoBehaviour
{
    public string tag;

    public GameObjectTag() { }

    public void Start()
    {
        if (GUILayerHelper.Self != null)
            GUILayerHelper.Self.registerTag(this.tag);
    }

    public void OnDestroy()
    {
        if (GUILayerHelper.Self != null)
            GUILayerHelper.Self.deregisterTag(this.tag);
    }
}
