/*
 * Show first empties the list. Then, for each model card, it takes a free card from
 * CardPoolManager, parents it under the list, sets its id and marks it as held by the darkroom.
 * Finally it fades the panel in from zero alpha through DarkroomController.JoinTween.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

/// <summary>
/// 暗室でスキップしたときに引いたカードを一覧で見せる。
/// Closing it hands its fade-out to DarkroomController.CloseLotSkip, which calls ResetUI once the
/// shop is back.
/// </summary>
public class LotCardViewer : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup canvasGroup;
    [SerializeField]
    private Transform cardList;
    [SerializeField]
    private Button closeButton;

    private List<Card> cards = new List<Card>();

    void Awake()
    {
        closeButton.onClick.AddListener(OnClose);
    }

    public void Show(Unlight.Models.Card[] cardSet)
    {
        ResetUI();
        foreach (Unlight.Models.Card c in cardSet)
        {
            Card card = CardPoolManager.Instance.GetFreeCard();
            // Passing false keeps the card's local layout instead of its world position.
            card.transform.SetParent(cardList, false);
            card.SetCard(c.Id);
            card.Holder = Card.CardHolder.DarkRoom;
            cards.Add(card);
        }
        gameObject.SetActive(true);
        canvasGroup.alpha = 0f;
        DarkroomController.Instance.JoinTween(canvasGroup.DOFade(1f, 0.3f));
    }

    public void OnClose()
    {
        Sound.PlaySe(Sound.SE.Button1);
        DarkroomController.Instance.CloseLotSkip(canvasGroup.DOFade(0f, 0.3f));
    }

    public void ResetUI()
    {
        foreach (Card c in cards)
        {
            // Destroying the shown cards and clearing the list means a second Show never keeps
            // cards from the first.
            Destroy(c.gameObject);
        }
        cards.Clear();
        gameObject.SetActive(false);
    }
}
