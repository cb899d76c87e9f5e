using System;
using System.Collections.Generic;

namespace Unlight.Models
{
	/// <summary>
	/// The table of a battle: the cards on its slots (monsters and items) with their hp, the pile of
	/// face-down cards the entrants put on each slot, the common dice and the waste.
	/// </summary>
	public class GameTable
	{
		int[] cards;
		int[] cardHps;
		List<int>[] piles;
		List<int> waste = new List<int>();
		int[] dice = new int[0];
		int[] additionalDice = new int[0];

		public event EventHandler<CardSetEventArgs> CardsDrawn;
		public event EventHandler<DiceEventArgs> DiceOpened;
		public event EventHandler<ChangeDiceEventArgs> DiceChanged;
		public event EventHandler<AddPileCardArgs> PileCardAdded;
		public event EventHandler<PileIndexArgs> PileStarted;
		public event EventHandler<OpenPileCardArgs> PileCardOpened;
		public event EventHandler<PileIndexArgs> PileEnded;
		public event EventHandler<PileIndexArgs> CardDamaged;
		public event EventHandler<CardEventArgs> CardPowerOn;
		public event EventHandler CardViewUpdated;

		public GameTable(int tableCardMax, int[] tableCards)
		{
			cards = new int[tableCardMax];
			cardHps = new int[tableCardMax];
			piles = new List<int>[tableCardMax];
			for (int i = 0; i < tableCardMax; i++)
			{
				piles[i] = new List<int>();
			}
			Array.Copy(tableCards, cards, Math.Min(tableCards.Length, tableCardMax));
		}

		/// <summary>
		/// The card on each slot, 0 for none.
		/// </summary>
		public int[] Cards
		{
			get { return (int[])cards.Clone(); }
		}

		/// <summary>
		/// The entrant index of each face-down card on the slot's pile, in the order put.
		/// </summary>
		public int[] Pile(int pileIndex)
		{
			return piles[pileIndex].ToArray();
		}

		/// <summary>
		/// How many dice, common and additional, show the colour.
		/// </summary>
		public int CountColor(int color)
		{
			int count = 0;
			foreach (int d in dice)
			{
				if (d == color) count++;
			}
			foreach (int d in additionalDice)
			{
				if (d == color) count++;
			}
			return count;
		}

		/// <summary>
		/// bossFlag may be null.
		/// </summary>
		public void DrawCardSet(int[] cardIds, int[] indexSet, int[] bossFlag)
		{
			UpdateCardsIndex(indexSet, cardIds);
			Raise(CardsDrawn, new CardSetEventArgs(cardIds, indexSet));
		}

		public void UpdateCardsIndex(int[] indexSet, int[] cardIds)
		{
			for (int i = 0; i < indexSet.Length; i++)
			{
				cards[indexSet[i]] = cardIds[i];
			}
		}

		public void UpdateCardHp(int pileIndex, int changedHp)
		{
			cardHps[pileIndex] = changedHp;
		}

		public void OpenCommonDice(int[] diceSet)
		{
			UpdateDice(diceSet, new int[0]);
		}

		public void UpdateDice(int[] baseDices, int[] additionalDices)
		{
			dice = baseDices;
			additionalDice = additionalDices;
			Raise(DiceOpened, new DiceEventArgs(dice, additionalDice));
		}

		public void ChangeDice(int diceIndex, int diceNum)
		{
			dice[diceIndex] = diceNum;
			Raise(DiceChanged, new ChangeDiceEventArgs(diceIndex, diceNum));
		}

		public void AddPileCard(int pileIndex, int entrantIndex)
		{
			piles[pileIndex].Add(entrantIndex);
			Raise(PileCardAdded, new AddPileCardArgs(pileIndex, entrantIndex));
		}

		public void StartPileCard(int pileIndex)
		{
			Raise(PileStarted, new PileIndexArgs(pileIndex));
		}

		public void OpenPileCard(int pileIndex, int cardId, int entrantIndex, int point)
		{
			Raise(PileCardOpened, new OpenPileCardArgs(pileIndex, cardId, entrantIndex, point));
		}

		/// <summary>
		/// The opened pile is done with: its cards leave the slot.
		/// </summary>
		public void EndPileCard(int pileIndex)
		{
			piles[pileIndex].Clear();
			Raise(PileEnded, new PileIndexArgs(pileIndex));
		}

		/// <summary>
		/// Only shows the hit; the card's new hp follows in UpdateCardHp.
		/// </summary>
		public void DamageCard(int targetPileIndex, int damage, int damageType, int fromType, int attackPileIndex)
		{
			Raise(CardDamaged, new PileIndexArgs(targetPileIndex));
		}

		public void PowerOn(int cardId, int args, int uid)
		{
			Raise(CardPowerOn, new CardEventArgs(cardId, args));
		}

		public void BuriedCard(int entrantIndex, int cardId)
		{
			waste.Add(cardId);
		}

		public void WasteDecCard(int cardId)
		{
			waste.Remove(cardId);
		}

		/// <summary>
		/// dist 8 takes the card off a table slot, 11 out of the waste.
		/// </summary>
		public void VanishCard(int dist, int distIndex, int cardId, int cardIndex)
		{
			if (dist == 8)
			{
				cards[distIndex] = 0;
			}
			else
			{
				waste.Remove(cardId);
			}
		}

		public void UpdateCardView()
		{
			if (CardViewUpdated != null)
			{
				CardViewUpdated(this, EventArgs.Empty);
			}
		}

		void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
		{
			if (handler != null)
			{
				handler(this, args);
			}
		}
	}
}
