using UnityEngine;
using System.Collections.Generic;
using Unlight.Models;

/// <summary>
/// デッキ選択画面。
/// Lists the avatar's decks and a new-deck entry; choosing one opens it in deck edit.
/// </summary>
public class DeckSelectController : BaseController
{
    /// <summary>
    /// The chosen deck: an index into the avatar's decks, or -1 for a new deck. Deck edit and
    /// matching read it.
    /// </summary>
    public static int SelectedDeckIndex = 0;

    /// <summary>
    /// An inactive entry, copied once per deck.
    /// </summary>
    [SerializeField]
    private DeckSelectDeck deckTemplate;

    [SerializeField]
    private Transform deckList;

    new void Start()
    {
        base.Start();
        List<SupplyCardDeck> decks = Player.Instance.Avatar.SupplyCardDecks;
        for (int i = 0; i < decks.Count; i++)
        {
            DeckSelectDeck entry = Instantiate(deckTemplate, deckList);
            entry.SetDeck(i, decks[i].ID, decks[i].Name, new string[0], OnSelectDeck);
            DeckSelectButton edit = entry.GetComponentInChildren<DeckSelectButton>(true);
            if (edit != null)
            {
                edit.Index = i;
            }
        }
        Instantiate(deckTemplate, deckList).SetNewDeck(OnSelectDeck);
    }

    private void OnSelectDeck(int idx)
    {
        SelectedDeckIndex = idx;
        MainController.Instance.SwitchState(MainController.SceneState.DeckEdit, true);
    }
}
