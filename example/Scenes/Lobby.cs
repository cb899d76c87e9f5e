using System.Reflection;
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
        ScreenPart<OptionManager>(go.transform, "Option");
        ScreenPart<Button>(go.transform, "DarkroomButton").onClick.AddListener(lobby.OnButtonGoDarkroom);
    }

    /// <summary>A child object carrying a T.</summary>
    static T ScreenPart<T>(Transform parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    /// <summary>Sets a serialized field the way the inspector does, private ones too.</summary>
    static void ScreenField(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
