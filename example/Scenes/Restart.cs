using UnityEngine;

public static partial class SceneTable
{
    /// <summary>Shown while StartMain.RestartMain logs in again; no code finds anything in it.</summary>
    static void BuildRestart()
    {
        new GameObject("Restart");
    }
}
