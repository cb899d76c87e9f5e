using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Unlight.Models;

/// <summary>
/// The board as this client sees it: its hand, the table's figures and the supply as rows of
/// card objects, the entrants' panels and the end-turn button. It follows the player's entrant
/// model once bound.
/// </summary>
public class Entrant
{
    /// <summary>
    /// A row of card places under one parent, created as they are asked for.
    /// </summary>
    public class Row
    {
        readonly Transform root;
        readonly List<GameObject> places = new List<GameObject>();

        public Row(Transform parent, string name, Vector3 position)
        {
            root = new GameObject(name).transform;
            root.SetParent(parent, false);
            root.localPosition = position;
        }

        public GameObject GetCard(int index)
        {
            while (places.Count <= index)
            {
                var place = new GameObject(root.name + places.Count);
                place.transform.SetParent(root, false);
                places.Add(place);
                Home(places.Count - 1);
            }
            return places[index];
        }

        public GameObject GetFigure(int index)
        {
            return GetCard(index);
        }

        /// <summary>
        /// Shows the first count places, each on its place, and hides the rest.
        /// </summary>
        public void Show(int count)
        {
            GetCard(count);
            for (int i = 0; i < places.Count; i++)
            {
                places[i].SetActive(i < count);
                Home(i);
            }
        }

        /// <summary>
        /// Puts the card back on its place in the row.
        /// </summary>
        public void Home(int index)
        {
            GetCard(index).transform.localPosition = new Vector3(index * 1.2f, 0, 0);
        }
    }

    readonly Row hand;
    readonly Row table;
    readonly Row supply;
    readonly CanvasGroup[] entrantUIs;
    readonly Transform turnEndButton;

    public Entrant(Transform root, CanvasGroup[] entrantUIs, Transform turnEndButton)
    {
        hand = new Row(root, "Hand", new Vector3(0, -4, 0));
        table = new Row(root, "Table", new Vector3(0, 0, 0));
        supply = new Row(root, "Supply", new Vector3(0, 3, 0));
        this.entrantUIs = entrantUIs;
        this.turnEndButton = turnEndButton;
    }

    public Row GetHand()
    {
        return hand;
    }

    public Row GetTable()
    {
        return table;
    }

    public Row GetSupply()
    {
        return supply;
    }

    public Vector3 GetTurnEndButtonPos()
    {
        return turnEndButton.position;
    }

    public void ShowEntrantUI(int entrantIndex, float duration)
    {
        entrantUIs[entrantIndex].DOFade(1, duration);
    }

    public void HideEntrantUI(int entrantIndex, float duration)
    {
        entrantUIs[entrantIndex].DOFade(0, duration);
    }

    /// <summary>
    /// The "AI" mark on the entrant's panel shows while the server plays it.
    /// </summary>
    public void SetAI(int entrantIndex, bool ai)
    {
        entrantUIs[entrantIndex].transform.Find("AI").gameObject.SetActive(ai);
    }

    /// <summary>
    /// The hand shows as many cards as the entrant holds; a refused drop goes back to its place.
    /// </summary>
    public void Bind(GameEntrant player)
    {
        hand.Show(player.Hand.Length);
        player.HandChanged += (sender, e) => hand.Show(e.IDSet.Length);
        player.DropCardFailed += (sender, e) => hand.Home(e.Index);
    }
}
