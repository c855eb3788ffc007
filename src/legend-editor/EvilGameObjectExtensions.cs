using UnityEngine;

public static class EvilGameObjectExtensions
{
    /// <summary>
    /// Reliably calculates world bounds for GameObject. Resets temporary rotation.
    /// </summary>
    public static Bounds CalculateBounds(this GameObject go)
    {
        Quaternion q = go.transform.rotation;
        // Bounds are axis-aligned, so measuring with identity rotation keeps the box tight around
        // the object; the rotation is restored below.
        go.transform.rotation = Quaternion.identity;
        // Starting from a zero-size box at the pivot means the pivot is always inside the result.
        Bounds sumBounds = new Bounds(go.transform.position, Vector3.zero);
        Object[] rens = go.GetComponentsInChildren(typeof(Renderer));
        foreach (Renderer ren in rens)
        {
            if (ren.gameObject.GetComponent<SpriteRenderer>() != null)
            {
                // Не добавлять спрайт в bounds потому что зависит от камеры
                continue;
            }
            // Renderers named with a leading underscore, disabled ones and inactive ones are left
            // out of the bounds.
            if (ren.name.ToCharArray()[0] != '_' && ren.enabled && ren.gameObject.activeInHierarchy)
                sumBounds.Encapsulate(ren.bounds);
        }
        go.transform.rotation = q;
        return sumBounds;
    }
}
