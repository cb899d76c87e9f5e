using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    /// <summary>
    /// The lobby: LobbyController with the link reader beside it (LobbyController finds it), the
    /// options (transition codes) and the button to the shop.
    /// </summary>
    static void BuildLobby()
    {
        var go = new GameObject("LobbyController");
        var lobby = go.AddComponent<LobbyController>();
        go.AddComponent<UrlReceiver>();
        Boot.Child(go.transform, "Option").AddComponent<OptionManager>();
        Boot.Child(go.transform, "DarkroomButton").AddComponent<Button>().onClick.AddListener(lobby.OnButtonGoDarkroom);
    }
}
