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
        var entry = ScreenPart<DeckSelectDeck>(ctrl.transform, "Deck");
        ScreenPart<Button>(entry.transform, "EditButton").gameObject.AddComponent<DeckSelectButton>();
        entry.gameObject.SetActive(false);
        ScreenField(ctrl, "deckTemplate", entry);
        ScreenField(ctrl, "deckList", list.transform);
    }
}
