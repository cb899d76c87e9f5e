using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// View of one card, showing the master-data card SetCard gives it.
/// </summary>
public class Card : MonoBehaviour
{
    public enum CardHolder
    {
        Select,
        DarkRoom,
    }

    public enum CardTouchMode
    {
        Ignore,
    }

    [SerializeField]
    private Text cardName;
    /// <summary>
    /// The parameters laid out for the select panel.
    /// </summary>
    [SerializeField]
    private GameObject selectParams;

    /// <summary>
    /// Mark on a card new to the player, shown by the darkroom.
    /// </summary>
    public Image NewMarkDR;

    public int ID { get; private set; }
    public Unlight.Models.Card CardData { get; private set; }
    public CardHolder Holder { get; set; }
    public CardTouchMode TouchMode { get; set; }

    public void SetCard(int cardId)
    {
        ID = cardId;
        CardData = Unlight.Models.Card.ID(cardId);
        if (cardName) cardName.text = CardData.Name;
    }

    public void SetShowParamSelect()
    {
        if (selectParams) selectParams.SetActive(true);
    }
}
