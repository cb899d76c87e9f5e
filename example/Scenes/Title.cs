using UnityEngine;

public static partial class SceneTable
{
    /// <summary>No code finds anything in the title scene: its root only.</summary>
    static void BuildTitle()
    {
        new GameObject("Title");
    }
}
