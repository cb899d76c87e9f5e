using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>
    /// Sets the layer of the object and of everything under it.
    /// </summary>
    public static void SetLayer(this GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform)
        {
            child.gameObject.SetLayer(layer);
        }
    }
}
