using UnityEngine;

/// <summary>
/// The game's helpers on Transform.
/// </summary>
public static class TransformExtension
{
    /// <summary>
    /// Puts the object and everything under it on the layer.
    /// </summary>
    public static void SetLayer(this Transform transform, int layer)
    {
        transform.gameObject.layer = layer;
        foreach (Transform child in transform)
        {
            child.SetLayer(layer);
        }
    }
}
