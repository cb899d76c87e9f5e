using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    /// <summary>
    /// Deck select: DeckSelectController copies the inactive deck entry (with its edit button) once
    /// per deck into the list.
    /// </summary>
    static void BuildDeckSelect()
    {
        var ctrl = new GameObject("DeckSelectController").AddComponent<DeckSelectController>();
        var list = new GameObject("DeckList");
        list.transform.SetParent(ctrl.transform, false);
        var entry = Boot.Child(ctrl.transform, "Deck").AddComponent<DeckSelectDeck>();
        Boot.Child(entry.transform, "EditButton").AddComponent<Button>().gameObject.AddComponent<DeckSelectButton>();
        entry.gameObject.SetActive(false);
        Boot.Set(ctrl, "deckTemplate", entry);
        Boot.Set(ctrl, "deckList", list.transform);
    }
}
