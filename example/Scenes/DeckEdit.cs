using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    /// <summary>Deck edit: DeckEditController with its deck name and the five chaosium counts.</summary>
    static void BuildDeckEdit()
    {
        var ctrl = new GameObject("DeckEditController").AddComponent<DeckEditController>();
        var texts = new Text[5];
        string[] colors = { "White", "Green", "Blue", "Red", "Yellow" };
        for (int i = 0; i < texts.Length; i++)
        {
            texts[i] = Boot.Child(ctrl.transform, "Chaosium" + colors[i]).AddComponent<Text>();
        }
        Boot.Set(ctrl, "chaosiumTexts", texts);
    }
}
