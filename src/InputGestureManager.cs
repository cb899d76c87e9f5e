using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends the pointer's press, drag and release to the registered gesture whose object is under it.
/// AllOff stops this until AllOn.
/// </summary>
public class InputGestureManager : MonoBehaviour
{
    private static InputGestureManager instance;
    public static InputGestureManager Instance { get { return instance; } }

    /// <summary>
    /// A press hits an object whose position is within this many pixels on screen.
    /// </summary>
    [SerializeField]
    private float hitRadius = 48;

    private readonly List<IInputGesture> gestures = new List<IInputGesture>();
    private IInputGesture pressed;
    private Vector3 lastPos;
    private bool on = true;

    /// <summary>
    /// The camera the registered objects are seen through; nothing is hit while it is unset.
    /// </summary>
    public Camera CurrentCamera { get; set; }

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (!on || !CurrentCamera) return;

        var info = new GestureInfo { Position = Input.mousePosition };
        if (Input.GetMouseButtonDown(0))
        {
            pressed = Hit(info);
            if (pressed != null) pressed.OnGestureDown(info);
        }
        else if (pressed != null && Input.GetMouseButton(0) && info.Position != lastPos)
        {
            pressed.OnGestureDrag(info);
        }
        if (pressed != null && Input.GetMouseButtonUp(0))
        {
            pressed.OnGestureUp(info);
            pressed = null;
        }
        lastPos = info.Position;
    }

    private IInputGesture Hit(GestureInfo info)
    {
        IInputGesture hit = null;
        foreach (var g in gestures)
        {
            if (!g.gameObject.activeInHierarchy || !g.IsGestureProcess(info)) continue;
            var p = CurrentCamera.WorldToScreenPoint(g.gameObject.transform.position);
            p.z = 0;
            if (Vector3.Distance(p, info.Position) <= hitRadius && (hit == null || g.Order < hit.Order)) hit = g;
        }
        return hit;
    }

    public void RegisterGesture(IInputGesture g)
    {
        if (!gestures.Contains(g)) gestures.Add(g);
    }

    public void UnregisterGesture(IInputGesture g)
    {
        gestures.Remove(g);
        if (pressed == g) pressed = null;
    }

    public void AllOn()
    {
        on = true;
    }

    /// <summary>
    /// caller names who switched input off, for the log.
    /// </summary>
    public void AllOff(string caller = null)
    {
        on = false;
        pressed = null;
        if (caller != null) Debugger.Log("InputGestureManager.AllOff", caller);
    }
}
