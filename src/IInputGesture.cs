using UnityEngine;

/// <summary>
/// Something InputGestureManager sends the pointer's presses to while it is registered.
/// </summary>
public interface IInputGesture
{
    /// <summary>
    /// When several registered objects are under the pointer, the lowest Order gets the press.
    /// </summary>
    int Order { get; }
    bool IsGestureProcess(GestureInfo info);
    void OnGestureDown(GestureInfo info);
    void OnGestureUp(GestureInfo info);
    void OnGestureDrag(GestureInfo info);
    void OnGestureFlick(GestureInfo info);
    GameObject gameObject { get; }
}

/// <summary>
/// Where the pointer is, in screen pixels.
/// </summary>
public class GestureInfo
{
    public Vector3 Position;
}
