using System;
using UnityEngine;
using Unlight.Network;

/// <summary>
/// Persistent object that lives across scenes: it hosts coroutines for plain classes, delivers
/// the sockets' received packets once a frame, and runs OnApplicationQuitFuncs on quit.
/// </summary>
public class SteadMonoBehaviour : MonoBehaviour
{
    static SteadMonoBehaviour instance;

    public Action OnApplicationQuitFuncs;

    public static SteadMonoBehaviour Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SteadMonoBehaviour>();
                if (instance == null)
                {
                    instance = new GameObject("SteadMonoBehaviour").AddComponent<SteadMonoBehaviour>();
                }
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    void Update()
    {
        GSSocket.Dispatch();
    }

    void OnApplicationQuit()
    {
        if (OnApplicationQuitFuncs != null)
        {
            OnApplicationQuitFuncs();
        }
    }
}
