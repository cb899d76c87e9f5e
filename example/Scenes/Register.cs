using UnityEngine;

public static partial class SceneTable
{
    /// <summary>Avatar registration: RegisterController, which LobbyServer finds by Instance.</summary>
    static void BuildRegister()
    {
        new GameObject("RegisterController").AddComponent<RegisterController>();
    }
}
