using System;
using System.Collections.Generic;

namespace Unlight.Models
{
	/// <summary>
	/// One entrant of a battle as the server's events leave it: points, hand, the cards it owns
	/// (its deck), the cards that come back on its next draw, and, for this client's entrant, the
	/// supply and what it may play or take. What has no state here (selections, hits, defeats,
	/// powers) is raised for the view.
	/// </summary>
	public class GameEntrant
	{
		List<int> hand = new List<int>();
		List<int> deck;
		List<int> nextBack = new List<int>();
		int[] supplyCards = new int[0];
		int[] supplyPrices = new int[0];
		bool dead;

		public event EventHandler<CardSetEventArgs> HandChanged;
		public event EventHandler<ClearHandArgs> HandCleared;
		public event EventHandler<CardEventArgs> DropCardSucceeded;
		public event EventHandler<CardEventArgs> DropCardFailed;
		/// <summary>
		/// Cards to pick from the hand or the deck.
		/// </summary>
		public event EventHandler<SelectCardEventArgs> TmpCardSelectStarted;
		/// <summary>
		/// Dice colours to choose (IDSet holds the colours).
		/// </summary>
		public event EventHandler<SelectCardEventArgs> ChosenDiceSelectStarted;
		/// <summary>
		/// Dice on the table to pick.
		/// </summary>
		public event EventHandler<SelectCardEventArgs> DiceSelectStarted;
		/// <summary>
		/// The server's answers to a pick or a clear of a card, choice or dice: ID is the card or
		/// dice id (0 for a choice), Index the picked index.
		/// </summary>
		public event EventHandler<CardEventArgs> TmpSelected;
		public event EventHandler<CardEventArgs> TmpSelectFailed;
		public event EventHandler<CardEventArgs> TmpCleared;
		public event EventHandler<CardEventArgs> TmpClearFailed;
		public event EventHandler TmpSelectFinalized;
		public event EventHandler TmpActionFinished;
		public event EventHandler TurnEnded;
		public event Action<int> Damaged;
		public event EventHandler<OtherCardEventArgs> CardGot;
		public event EventHandler<OtherCardEventArgs> MonsterDefeated;
		public event EventHandler<OtherCardEventArgs> DefeatMonsterFailed;
		public event EventHandler<OtherCardEventArgs> ArtifactGot;
		public event EventHandler<OtherCardEventArgs> GotArtifactFailed;
		public event EventHandler<OtherCardEventArgs> ActionGot;
		public event EventHandler<OtherCardEventArgs> GotActionFailed;
		public event EventHandler<CardEventArgs> CardPowerOn;
		public event EventHandler CardViewUpdated;

		public GameEntrant(int index, int avatarId, string name, int hp, int maxHp, int[] deck)
		{
			Index = index;
			AvatarId = avatarId;
			Name = name;
			HP = hp;
			MaxHP = maxHp;
			this.deck = new List<int>(deck);
		}

		public int Index { get; private set; }
		public int AvatarId { get; private set; }
		public string Name { get; private set; }
		public int MaxHP { get; private set; }
		public int HP { get; set; }
		public int ActionPoint { get; set; }
		public int BattlePoint { get; set; }
		public int SherdPoint { get; set; }

		/// <summary>
		/// The cards of the hand that may be played, and those that may be taken from the table and
		/// the supply.
		/// </summary>
		public int[] HandEnablement { get; private set; }
		public int[] CanGetTable { get; private set; }
		public int[] CanGetSupply { get; private set; }

		public bool IsAlive
		{
			get { return !dead && HP > 0; }
		}

		public int[] Hand
		{
			get { return hand.ToArray(); }
		}

		public int[] Deck
		{
			get { return deck.ToArray(); }
		}

		/// <summary>
		/// The price of each supply slot, in the supply's order.
		/// </summary>
		public int[] SupplyPrices
		{
			get { return (int[])supplyPrices.Clone(); }
		}

		/// <summary>
		/// This client's entrant gets its first hand and the supply, priced from the card data.
		/// </summary>
		public void Deal(int[] handCards, int[] supply)
		{
			hand.AddRange(handCards);
			supplyCards = (int[])supply.Clone();
			supplyPrices = Array.ConvertAll(supplyCards, id => Card.ID(id).Price);
		}

		/// <summary>
		/// Goes through BattleServerSwitcher, so in the tutorial it reaches TutorialServer.
		/// </summary>
		public void CsSetReady()
		{
			BattleServerSwitcher.Instance.CsSetReady();
		}

		#region hand and deck
		public void DrawCardSet(int[] cardIds)
		{
			AddDirectHandCard(cardIds);
		}

		public void AddDirectHandCard(int[] cardIds)
		{
			hand.AddRange(cardIds);
			OnHandChanged();
		}

		public void DrawNextBackCard(int[] cardIds)
		{
			foreach (int id in cardIds)
			{
				nextBack.Remove(id);
			}
			AddDirectHandCard(cardIds);
		}

		public void AddNextBackCard(int cardId)
		{
			nextBack.Add(cardId);
		}

		public void AddNextBackCardFromHand(int cardId, int index)
		{
			RemoveFromHand(new int[] { cardId }, new int[] { index });
			nextBack.Add(cardId);
		}

		public void ClearHand(int[] handIds, int[] droppedIds, int[] gotIds)
		{
			hand = new List<int>(handIds);
			Raise(HandCleared, new ClearHandArgs(handIds, droppedIds, gotIds));
			OnHandChanged();
		}

		public void ThrowCardsFromHand(int[] cardIds, int[] indexSet)
		{
			RemoveFromHand(cardIds, indexSet);
		}

		public void BuryFromHandCards(int[] cardIds, int[] indexSet)
		{
			RemoveFromHand(cardIds, indexSet);
		}

		public void ThrowCardsFromDeck(int[] cardIds)
		{
			foreach (int id in cardIds)
			{
				deck.Remove(id);
			}
		}

		public void BuryFromDeck(int[] cardIds, int[] cardIndex)
		{
			ThrowCardsFromDeck(cardIds);
		}

		public void IncCard(int cardId)
		{
			deck.Add(cardId);
		}

		public void DecCard(int cardId)
		{
			deck.Remove(cardId);
		}

		public void GotCardToDeck(int cardId, int index)
		{
			deck.Add(cardId);
		}

		/// <summary>
		/// dist 1 takes the card out of the hand, the others out of the deck.
		/// </summary>
		public void VanishCard(int dist, int distIndex, int cardId, int cardIndex)
		{
			if (dist == 1)
			{
				RemoveFromHand(new int[] { cardId }, new int[] { cardIndex });
			}
			else
			{
				deck.Remove(cardId);
			}
		}

		/// <summary>
		/// The dropped card leaves the hand; a refused drop leaves the hand as it was and the view
		/// sends the card back.
		/// </summary>
		public void DropCardSucsess(int cardId, int index, int distType, int distIndex, int tmpPoint)
		{
			RemoveFromHand(new int[] { cardId }, new int[] { index });
			Raise(DropCardSucceeded, new CardEventArgs(cardId, index));
		}

		public void DropCardFailure(int cardId, int index)
		{
			Raise(DropCardFailed, new CardEventArgs(cardId, index));
		}

		public void UpdateHandEnablement(int[] cardIds)
		{
			HandEnablement = cardIds;
		}

		public void UpdateCanGetTable(int[] cardIds)
		{
			CanGetTable = cardIds;
		}

		public void UpdateCanGetSupply(int[] cardIds)
		{
			CanGetSupply = cardIds;
		}

		public void DrawSupplyCardSet(int[] cardIds, int[] indexSet, int[] priceSet)
		{
			for (int i = 0; i < indexSet.Length; i++)
			{
				supplyCards[indexSet[i]] = cardIds[i];
				supplyPrices[indexSet[i]] = priceSet[i];
			}
		}

		public void UpdateSupplyCardPrice(int pileIndex, int changedPrice)
		{
			supplyPrices[pileIndex] = changedPrice;
		}

		/// <summary>
		/// index is the card's place in the hand; when it no longer holds that card the first copy
		/// goes. Places count from before the removal.
		/// </summary>
		void RemoveFromHand(int[] cardIds, int[] indexSet)
		{
			var places = new List<int>();
			for (int i = 0; i < cardIds.Length; i++)
			{
				int index = i < indexSet.Length ? indexSet[i] : -1;
				int place = 0 <= index && index < hand.Count && hand[index] == cardIds[i] && !places.Contains(index) ? index : hand.FindIndex(id => id == cardIds[i]);
				if (place >= 0 && !places.Contains(place))
				{
					places.Add(place);
				}
			}
			places.Sort();
			for (int i = places.Count - 1; i >= 0; i--)
			{
				hand.RemoveAt(places[i]);
			}
			OnHandChanged();
		}

		void OnHandChanged()
		{
			Raise(HandChanged, new CardSetEventArgs(hand.ToArray()));
		}
		#endregion

		#region tmp selection
		public void StartBuryFromHand(int[] cardIds, int mayNum, int mustNum, int powerId)
		{
			StartSelect(TmpCardSelectStarted, cardIds, mayNum, mustNum, powerId);
		}

		public void StartThrowFromDeck(int[] cardIds, int mayNum, int mustNum, int powerId)
		{
			StartSelect(TmpCardSelectStarted, cardIds, mayNum, mustNum, powerId);
		}

		public void StartTmpSelectFromHand(int[] cardIds, int mayNum, int mustNum, int powerId)
		{
			StartSelect(TmpCardSelectStarted, cardIds, mayNum, mustNum, powerId);
		}

		public void StartAddChosenDice(int[] diceColors, int mayNum, int mustNum, int powerId)
		{
			StartSelect(ChosenDiceSelectStarted, diceColors, mayNum, mustNum, powerId);
		}

		public void StartSelectDice(int[] diceIds, int mayNum, int mustNum)
		{
			StartSelect(DiceSelectStarted, diceIds, mayNum, mustNum, 0);
		}

		public void SelectTmpCardSuccess(int cardId, int index)
		{
			Selected(cardId, index);
		}

		public void SelectTmpChoiceSuccess(int index)
		{
			Selected(0, index);
		}

		public void SelectTmpDiceSuccess(int diceId, int index)
		{
			Selected(diceId, index);
		}

		public void SelectTmpCardFailure(int cardId, int index)
		{
			Raise(TmpSelectFailed, new CardEventArgs(cardId, index));
		}

		public void SelectTmpChoiceFailure(int index)
		{
			Raise(TmpSelectFailed, new CardEventArgs(0, index));
		}

		public void SelectTmpDiceFailure(int diceId, int index)
		{
			Raise(TmpSelectFailed, new CardEventArgs(diceId, index));
		}

		public void ClearTmpCardSuccess(int cardId, int index)
		{
			Cleared(cardId, index);
		}

		public void ClearTmpChoiceSuccess(int index)
		{
			Cleared(0, index);
		}

		public void ClearTmpDiceSuccess(int diceId, int index)
		{
			Cleared(diceId, index);
		}

		public void ClearTmpCardFailure(int cardId, int index)
		{
			Raise(TmpClearFailed, new CardEventArgs(cardId, index));
		}

		public void ClearTmpChoiceFailure(int index)
		{
			Raise(TmpClearFailed, new CardEventArgs(0, index));
		}

		public void ClearTmpDiceFailure(int diceId, int index)
		{
			Raise(TmpClearFailed, new CardEventArgs(diceId, index));
		}

		public void FinalizeTmpSelect()
		{
			Raise(TmpSelectFinalized, EventArgs.Empty);
		}

		public void FinishTmpAction()
		{
			Raise(TmpActionFinished, EventArgs.Empty);
		}

		void StartSelect(EventHandler<SelectCardEventArgs> started, int[] ids, int mayNum, int mustNum, int powerId)
		{
			Raise(started, new SelectCardEventArgs(ids, mayNum, mustNum, powerId));
		}

		void Selected(int id, int index)
		{
			Raise(TmpSelected, new CardEventArgs(id, index));
		}

		void Cleared(int id, int index)
		{
			Raise(TmpCleared, new CardEventArgs(id, index));
		}
		#endregion

		#region shown only
		public void TurnEnd()
		{
			Raise(TurnEnded, EventArgs.Empty);
		}

		public void Dead()
		{
			dead = true;
		}

		public void Damage(int damageNum, int damageType, int damageFrom, int fromIndex)
		{
			if (Damaged != null)
			{
				Damaged(damageNum);
			}
		}

		public void GotCard(int cardId, int pileType, int pileIndex, int to)
		{
			Raise(CardGot, new OtherCardEventArgs(Index, cardId, pileIndex));
		}

		/// <summary>
		/// Every entrant hears of the defeat; only the defeater's view gets it.
		/// </summary>
		public void DefeatMonster(int cardId, int index, bool isDefeater)
		{
			if (isDefeater)
			{
				Raise(MonsterDefeated, new OtherCardEventArgs(Index, cardId, index));
			}
		}

		public void FailedDefeatMonster(int cardId, int index)
		{
			Raise(DefeatMonsterFailed, new OtherCardEventArgs(Index, cardId, index));
		}

		/// <summary>
		/// Every entrant hears who got the artifact.
		/// </summary>
		public void GotArtifact(int cardId, int index, int getterEntrantIndex, bool isGetter)
		{
			Raise(ArtifactGot, new OtherCardEventArgs(getterEntrantIndex, cardId, index));
		}

		public void FailedGotArtifact(int cardId, int index)
		{
			Raise(GotArtifactFailed, new OtherCardEventArgs(Index, cardId, index));
		}

		public void GotAction(int cardId, int index)
		{
			Raise(ActionGot, new OtherCardEventArgs(Index, cardId, index));
		}

		public void FailedGotAction(int cardId, int index)
		{
			Raise(GotActionFailed, new OtherCardEventArgs(Index, cardId, index));
		}

		public void PowerOn(int cardId, int args, int uid)
		{
			Raise(CardPowerOn, new CardEventArgs(cardId, args));
		}

		public void UpdateCardView()
		{
			Raise(CardViewUpdated, EventArgs.Empty);
		}
		#endregion

		void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
		{
			if (handler != null)
			{
				handler(this, args);
			}
		}

		void Raise(EventHandler handler, EventArgs args)
		{
			if (handler != null)
			{
				handler(this, args);
			}
		}
	}
}
