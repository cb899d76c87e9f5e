using UnityEngine;

public static partial class SceneTable
{
    /// <summary>Matching: MatchController, which MatchServer and MainController find by Instance.</summary>
    static void BuildMatch()
    {
        new GameObject("MatchController").AddComponent<MatchController>();
    }
}
