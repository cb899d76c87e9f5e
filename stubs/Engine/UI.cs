// Part of the engine stand-in: UnityEngine.Events, UnityEngine.UI, TMPro and I2.Loc (localization plug-in).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase { }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        /// <summary>Calls every listener; an exception in one is logged and reported like the engine does.</summary>
        public void Invoke()
        {
            foreach (var c in calls.ToArray())
                try { c(); } catch (Exception e) { Rt.Report(e); }
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components; adding one gives the object a RectTransform.</summary>
    public abstract class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public abstract class Graphic : EventSystems.UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        /// <summary>Sizes the RectTransform to the sprite (100x100 for the stand-in's blank sprites).</summary>
        public void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height); }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : EventSystems.UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class LayoutElement : EventSystems.UIBehaviour
    {
        public float preferredWidth { get; set; } = -1f;
    }
}

namespace TMPro
{
    public abstract class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text { }
}

namespace I2.Loc
{
    public static class ScriptLocalization
    {
        /// <summary>The stand-in has no translation tables: returns the term itself.</summary>
        public static string Get(string Term) { return Term; }
    }

    public static class LocalizationManager
    {
        public static string CurrentLanguage { get; set; } = "English";
    }
}
