using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Unlight.Models;

/// <summary>
/// デッキ編集画面。
/// Edits the deck chosen in deck select (DeckSelectController.SelectedDeckIndex; -1 or an index
/// past the decks is a new deck), and turns cards into chaosium and back.
/// </summary>
public class DeckEditController : BaseController
{
    private static DeckEditController instance;

    [SerializeField]
    private Text deckName;

    /// <summary>
    /// White, green, blue, red, yellow.
    /// </summary>
    [SerializeField]
    private Text[] chaosiumTexts;

    /// <summary>
    /// null while editing a new deck.
    /// </summary>
    private SupplyCardDeck deck;

    public static DeckEditController Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
    }

    new void Start()
    {
        base.Start();
        List<SupplyCardDeck> decks = Player.Instance.Avatar.SupplyCardDecks;
        int idx = DeckSelectController.SelectedDeckIndex;
        deck = idx >= 0 && idx < decks.Count ? decks[idx] : null;
        deckName.text = deck != null ? deck.Name : string.Empty;
        Unlight.Models.Avatar a = Player.Instance.Avatar;
        ShowChaosium(a.ChaosiumWhite, a.ChaosiumGreen, a.ChaosiumBlue, a.ChaosiumRed, a.ChaosiumYellow);
    }

    /// <summary>
    /// The server refused the deck name (error 4): the name shown goes back to the saved one.
    /// </summary>
    public void DeckNameErrorCallback()
    {
        deckName.text = deck != null ? deck.Name : string.Empty;
    }

    /// <summary>
    /// A card was broken down into chaosium: that copy leaves the avatar's cards.
    /// </summary>
    public void DecompositionResult(int cardId, int cardInvId, int white, int green, int blue, int red, int yellow)
    {
        Dictionary<int, List<CardInventory>> cards = Player.Instance.Avatar.Cards;
        List<CardInventory> copies;
        if (cards.TryGetValue(cardId, out copies))
        {
            copies.RemoveAll(c => c.InventoryID == cardInvId);
            if (copies.Count == 0)
            {
                cards.Remove(cardId);
            }
        }
        ShowChaosium(white, green, blue, red, yellow);
    }

    /// <summary>
    /// A card was made from chaosium: the new copy joins the avatar's cards.
    /// </summary>
    public void CompositionResult(int cardId, int cardInvId, int white, int green, int blue, int red, int yellow)
    {
        Player.Instance.Avatar.AddCard(cardInvId, cardId);
        ShowChaosium(white, green, blue, red, yellow);
    }

    private void ShowChaosium(params int[] values)
    {
        for (int i = 0; i < chaosiumTexts.Length && i < values.Length; i++)
        {
            chaosiumTexts[i].text = values[i].ToString();
        }
    }
}
