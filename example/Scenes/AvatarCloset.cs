using UnityEngine;

public static partial class SceneTable
{
    /// <summary>Avatar closet: AvatarClosetController, which LobbyServer finds by Instance.</summary>
    static void BuildAvatarCloset()
    {
        new GameObject("AvatarClosetController").AddComponent<AvatarClosetController>();
    }
}
