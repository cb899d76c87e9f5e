using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Acts as the engine loading the boot scene: creates its objects, sets their inspector fields
/// and registers the scene builders of SceneTable.
/// </summary>
public static class Boot
{
    /// <summary>
    /// serverInfoUrl: the folder the server-info XML is under, e.g. "http://127.0.0.1:12000/";
    /// serverInfoXml: its file name (null keeps the inspector's default).
    /// </summary>
    public static MainController Create(string serverInfoUrl, string serverInfoXml = null)
    {
        SceneTable.RegisterAll();

        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();

        new GameObject("SteadMonoBehaviour").AddComponent<SteadMonoBehaviour>();
        new GameObject("StartMain").AddComponent<StartMain>();
        new GameObject("SpriteManager").AddComponent<SpriteManager>();
        new GameObject("AvatarPartsManager").AddComponent<AvatarPartsManager>();
        new GameObject("InputGestureManager").AddComponent<InputGestureManager>();
        var constant = new GameObject("ULConstant").AddComponent<ULConstant>();
        constant.ColorSet = new List<Color> { Color.white, Color.red, Color.green, Color.blue, Color.yellow, Color.black };

        var sound = new GameObject("Sound").AddComponent<Sound>();
        Set(sound, "seSource", sound.gameObject.AddComponent<AudioSource>());
        Set(sound, "bgmSource", sound.gameObject.AddComponent<AudioSource>());

        var alerter = new GameObject("Alerter").AddComponent<Alerter>();
        alerter.Panel = Child(alerter, "Panel");
        alerter.Title = Child(alerter.Panel.transform, "Title").AddComponent<Text>();
        alerter.Message = Child(alerter.Panel.transform, "Message").AddComponent<Text>();
        alerter.OkButton = Child(alerter.Panel.transform, "OkButton").AddComponent<Button>();
        alerter.YesButton = Child(alerter.Panel.transform, "YesButton").AddComponent<Button>();
        alerter.NoButton = Child(alerter.Panel.transform, "NoButton").AddComponent<Button>();
        alerter.OkButton.onClick.AddListener(alerter.OnYes);
        alerter.YesButton.onClick.AddListener(alerter.OnYes);
        alerter.NoButton.onClick.AddListener(alerter.OnNo);
        alerter.Panel.SetActive(false);

        var fade = new GameObject("Fade").AddComponent<Fade>();
        Set(fade, "canvasGroup", fade.gameObject.AddComponent<CanvasGroup>());
        var loading = new GameObject("Loading").AddComponent<Loading>();
        Set(loading, "canvasGroup", loading.gameObject.AddComponent<CanvasGroup>());
        Set(loading, "infoText", Child(loading.transform, "Info").AddComponent<Text>());

        var go = new GameObject("MainController");
        var main = go.AddComponent<MainController>();
        go.AddComponent<ConstLoader>();
        Set(main, "fade", fade);
        Set(main, "loading", loading);
        Set(main, "serverInfoURL", serverInfoUrl);
        if (serverInfoXml != null)
        {
            Set(main, "serverInfoXML", serverInfoXml);
        }
        return main;
    }

    static GameObject Child(Component parent, string name)
    {
        return Child(parent.transform, name);
    }

    /// <summary>A new object under parent; the scene builders use it too.</summary>
    internal static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>Sets a serialized field the way the inspector does, private ones too.</summary>
    internal static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}

/// <summary>
/// The scene table: each example/Scenes/&lt;Name&gt;.cs adds a static method Build&lt;Name&gt;()
/// that creates the objects the code finds in scene &lt;Name&gt;.
/// </summary>
public static partial class SceneTable
{
    public static void RegisterAll()
    {
        foreach (MethodInfo m in typeof(SceneTable).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (m.Name.StartsWith("Build") && m.GetParameters().Length == 0)
            {
                EngineHost.RegisterScene(m.Name.Substring("Build".Length), (Action)Delegate.CreateDelegate(typeof(Action), m));
            }
        }
    }
}
