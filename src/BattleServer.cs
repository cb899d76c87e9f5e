/*
 * Runs the client side of a battle connection. A single lazily created instance turns local player
 * actions into payloads built by a BattleCommand and sends them through host. It also receives
 * server messages through the Sc methods. Nearly every Sc handler does no game work on receipt: it
 * appends a closure to BattleController.Instance.Commands, or to PauseCommands for
 * temporary-selection replies, so Game and Table change only when the controller invokes those
 * delegates in the order they were added. Login runs Negotiation, then ScNegoCert sends the login,
 * then ScLoginCert sets IsLogin. An inactivity counter, shared by doActive, ScGameOpenCommonDice
 * and activeCheck, logs the player out after repeated rounds with no action.
 */
using System;
using TextColor.Extensions;
using UnityEngine;
using Unlight.Models;
using Unlight.Network;

public class BattleServer : Server, IBattleServer
{
	/// <summary>
	/// Backing field for Instance; it stays null until the first read of Instance constructs the
	/// object.
	/// </summary>
	private static BattleServer mInstance;

	/// <summary>
	/// Builds every outgoing payload, and Connect passes it to host.Init, so sending and the
	/// connection use the same builder object.
	/// </summary>
	protected BattleCommand command;

	/// <summary>
	/// Counts common-dice openings since the player last cancelled or dropped a card. doActive
	/// zeroes it, the queued ScGameOpenCommonDice command adds one, and activeCheck reads it.
	/// </summary>
	private int nonActiveCount;

	/// <summary>
	/// Set only by ScLoginCert and cleared only by CsLogOut.
	/// </summary>
	private bool isLogin;

	public bool IsLogin
	{
		get
		{
			return isLogin;
		}
	}

	/// <summary>
	/// Creates the object through the protected constructor on first access and returns that same
	/// object on every later access.
	/// </summary>
	public static BattleServer Instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = new BattleServer();
			}
			return mInstance;
		}
	}

	/// <summary>
	/// Protected so that outside code obtains the object through Instance; fills the inherited
	/// serverName and the command builder before any Connect call uses them.
	/// </summary>
	protected BattleServer()
	{
		serverName = "Battle";
		command = new BattleCommand();
		Debug.Log("Create BattleServer GameObject instance.");
	}

	/// <summary>
	/// First step of login: the session key is set on host before the negotiation payload, which
	/// goes through SendCommandWithoutCrypt rather than SendCommand; ScNegoCert continues the
	/// handshake.
	/// </summary>
	public void Negotiation()
	{
		host.SetSession(Player.Instance.SessionKey);
		host.SendCommandWithoutCrypt(command.CsNegotiation(Player.Instance.UID));
	}

	public void CsBattleStart(int roomId)
	{
		host.SendCommand(command.CsBattleStart(roomId));
	}

	public void CsBattleOk()
	{
		Debug.Log("CsBattleOk".Bold().Green());
		host.SendCommand(command.CsBattleOk());
	}

	/// <summary>
	/// Cancelling counts as player activity, so the inactivity counter is zeroed before the command
	/// goes out.
	/// </summary>
	public void CsEntrantOnCancelAction()
	{
		doActive();
		host.SendCommand(command.CsEntrantOnCancelAction());
	}

	/// <summary>
	/// Dropping a card is the other action that resets the counter; no other Cs method here touches
	/// it, so only cancel and drop keep activeCheck from logging the player out.
	/// </summary>
	public void CsEntrantDropCardAction(int card_id, int card_index, int dist_type, int dist_index)
	{
		doActive();
		host.SendCommand(command.CsEntrantDropCardAction(card_id, card_index, dist_type, dist_index));
	}

	/// <summary>
	/// Sends just the id and index; like the table, supply and selection calls below, it leaves the
	/// inactivity counter unchanged.
	/// </summary>
	public void CsEntrantGetTableAction(int id, int index)
	{
		host.SendCommand(command.CsEntrantGetTableAction(id, index));
	}

	public void CsEntrantBattleTableAction(int id, int index)
	{
		host.SendCommand(command.CsEntrantBattleTableAction(id, index));
	}

	public void CsEntrantGetSupplyAction(int id, int index)
	{
		host.SendCommand(command.CsEntrantGetSupplyAction(id, index));
	}

	/// <summary>
	/// Temporary selection: Select and Clear send a single card, dice or choice by id and index,
	/// and the Finish calls close the selection. The success and failure handlers further down
	/// receive the same id and index.
	/// </summary>
	public void CsEntrantSelectTmpCard(int id, int index)
	{
		host.SendCommand(command.CsEntrantSelectTmpCard(id, index));
	}
	public void CsEntrantClearTmpCard(int id, int index)
	{
		host.SendCommand(command.CsEntrantClearTmpCard(id, index));
	}
	public void CsEntrantFinishTmpSelectCard()
	{
		host.SendCommand(command.CsEntrantFinishTmpSelectCard());
	}
	public void CsEntrantSelectTmpDice(int id, int index)
	{
		host.SendCommand(command.CsEntrantSelectTmpDice(id, index));
	}
	public void CsEntrantClearTmpDice(int id, int index)
	{
		host.SendCommand(command.CsEntrantClearTmpDice(id, index));
	}
	public void CsEntrantFinishTmpSelectDice()
	{
        host.SendCommand(command.CsEntrantFinishTmpSelectDice());
	}

	public void CsEntrantSelectTmpChoice(int index)
	{
		host.SendCommand(command.CsEntrantSelectTmpChoice(index));
	}

	public void CsEntrantClearTmpChoice(int index)
	{
		host.SendCommand(command.CsEntrantClearTmpChoice(index));
	}
	public void CsEntrantFinishTmpSelectChoice()
	{
		host.SendCommand(command.CsEntrantFinishTmpSelectChoice());
	}

	public void CsSetReady()
	{
		host.SendCommand(command.CsSetReady());
	}

	// ログアウトする
	public void CsLogOut()
	{
		// The flag is cleared before the logout payload is sent, so IsLogin already reads false
		// while the send is in progress.
		isLogin = false;
		host.SendCommand(command.CsLogout());
	}

	public void CsKeepAlive()
	{
		host.SendCommand(command.CsKeepAlive());
	}

	/// <summary>
	/// Called only from CsEntrantOnCancelAction and CsEntrantDropCardAction.
	/// </summary>
	private void doActive()
	{
		nonActiveCount = 0;
	}

	/// <summary>
	/// Tutorials skip the check entirely. Otherwise, once the counter exceeds one while the local
	/// entrant is alive, logout is sent at once, and an abort plus a localized alert are queued;
	/// the alert's callback returns to the title.
	/// </summary>
	private void activeCheck()
	{
		if (Player.Instance.IsTutorial)
		{
			return;
		}
		// Trace: the dice open twice with no cancel or drop in between, so the counter goes 0, 1,
		// 2. At the next local ClearHand, 2 > 1 holds and logout follows. A single idle round
		// (count 1) is tolerated. The counter rises only when queued dice commands have run, but
		// this check runs on receipt, so it sees the count from the commands executed so far.
		if (nonActiveCount > 1 && Game.Instance.PlayerEntrant().IsAlive)
		{
			// Logout leaves immediately, while the abort and alert wait in the queue behind
			// everything already added to it.
			CsLogOut();
			BattleController.Instance.Commands += delegate
			{
				BattleController.Instance.Abort();
				Alerter.Instance.Show(I2.Loc.ScriptLocalization.Get("操作がなかったため切断しました"), MainController.Instance.GotoTitleFromError);
			};
		}
	}
	/// <summary>
	/// Reply to Negotiation; the handshake continues by sending CsLogin with the signature exactly
	/// as received.
	/// </summary>
	public void ScNegoCert(string cryptedSign, string ok)
	{
		Debug.Log("negotiated ");
		host.SendCommand(command.CsLogin("yes, ok.", cryptedSign));
	}

	/// <summary>
	/// Completes login; msg and key are only passed to the debug log before the flag is set.
	/// </summary>
	public void ScLoginCert(string msg, string key)
	{
		Debugger.Log(msg, key);
		isLogin = true;
	}

	public void ScLoginFail()
	{
		Debug.Log("BattleServer:ScLoginFail");
	}

	/// <summary>
	/// Outside the tutorial the player state changes on receipt. Game.initialize, by contrast,
	/// waits in the queue, so events queued after this one run against the initialized game.
	/// </summary>
	public void ScMatchOk(int entrantSize, int[] avatarIds, string avatarNames, int[] avatarHps, int[] avatarMaxHps, int[] avatarAiIndex, int stageId, int maxTurn, int turn, int tableCardMax, int[] tableCards, int tableCardNum, int[] tableHp, int[] allCard0, int[] allCard1, int[] allCard2, int[] allCard3, int graveNum, int yourNo, int[] supplyCards, int[] handCards, int handDecksNum, int usedNum)
	{
		if (!Player.Instance.IsTutorial)
		{
			Player.Instance.SetState(PlayerState.OtherAvatarChecking);
		}
		BattleController.Instance.Commands += (delegate
		{
			Game.Instance.initialize(entrantSize, avatarIds, avatarNames, avatarHps, avatarMaxHps, yourNo, stageId, maxTurn, tableCardMax, tableCards, tableCardNum, supplyCards, handCards, handDecksNum, allCard0, allCard1, allCard2, allCard3);
		});
	}

	/// <summary>
	/// Accepts the message and changes nothing; the other empty handlers below behave the same way.
	/// </summary>
	public void ScGameStart()
	{
	}

	/// <summary>
	/// Joins the results for display, adding the separator before every element except index 0. For
	/// example, {2, 0, 1} becomes "2, 0, 1", and an empty array gives "" and "resultLength:0". Both
	/// strings go to MainController at once, while BeginResult is queued.
	/// </summary>
	public void ScGameFinish(int[] result)
	{
		string str = string.Empty;
		for (int i = 0; i < result.Length; i++)
		{
			str = str + ((i != 0) ? ", " : string.Empty) + result[i];
		}
		MainController.Instance.SetCommand(str);
		MainController.Instance.SetCommand("resultLength:" + result.Length);
		BattleController.Instance.Commands += (delegate
		{
			BattleController.Instance.BeginResult(result);
		});
	}

	public void ScGameDrawPhase(int[] kind_set, int[] id_set)
	{
	}

	public void ScGameTurnStart(int turn)
	{
	}

	/// <summary>
	/// When run, this opens the common dice, refreshes the table and hand views, has the local
	/// entrant send ready, and counts one more idle round. The increment happens here, inside the
	/// queued command, not on receipt.
	/// </summary>
	public void ScGameOpenCommonDice(int[] dice_set)
	{
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Table.OpenCommonDice(dice_set);
			Game.Instance.Table.UpdateCardView();
			Game.Instance.PlayerEntrant().UpdateCardView();
			Game.Instance.PlayerEntrant().CsSetReady();
			nonActiveCount++;
		};
	}

	public void ScGameStartPlay(int waitSec)
	{
		Debugger.Log(waitSec);
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.StartPlayPhase(waitSec);
		};
	}

	public void ScGameEndPlay()
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.EndPlayPhase();
		};
	}

	public void ScGamePurchaseResult()
	{
		Debugger.LogRed();
	}

	public void ScGameBattleResult()
	{
		Debugger.LogRed();
	}

	public void ScGameClearEntrantsCards()
	{
		Debugger.LogRed();
	}

	public void ScGameDrawEntrantsCards()
	{
		Debugger.LogRed();
	}

	public void ScGameFinishTurn()
	{
		Debugger.LogRed();
	}

	public void ScGameDetermineEntrantStep(string can_select_done)
	{
	}

	/// <summary>
	/// boss_flag defaults to null when the caller omits it and is handed to DrawCardSet unchanged.
	/// </summary>
	public void ScTableDrawCardsEvent(int[] card_ids, int[] index_set, int[] boss_flag = null)
	{
		Debugger.LogBlue(card_ids, index_set, boss_flag);
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Table.DrawCardSet(card_ids, index_set, boss_flag);
			Game.Instance.Table.UpdateCardView();
			Game.Instance.PlayerEntrant().UpdateCardView();
		};
	}

	public void ScTableUpdateCardsIndexEvent(int[] indexSet, int[] cardIds)
	{
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Table.UpdateCardsIndex(indexSet, cardIds);
		};
	}

	public void ScTableUpdateDiceEvent(int[] base_dices, int[] additional_dices, int[] additinalDicesType)
	{
		// Only the base and additional dice reach Table.UpdateDice; after the update, both the
		// table view and the local hand view are redrawn.
		Debugger.LogBlue(base_dices, additional_dices);
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Table.UpdateDice(base_dices, additional_dices);
			Game.Instance.Table.UpdateCardView();
			Game.Instance.PlayerEntrant().UpdateCardView();
		};
	}

	public void ScTableChangeDiceEvent(int dice_index, int dice_num)
	{
		Debugger.LogBlue(dice_index, dice_num);
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Table.ChangeDice(dice_index, dice_num);
			Game.Instance.Table.UpdateCardView();
			Game.Instance.PlayerEntrant().UpdateCardView();
		};
	}

	/// <summary>
	/// The candidate ids and the may/must counts go to StartBuryFromHand. The pause is switched on
	/// immediately after the start command is queued, and ScEntrantFinishTmpAction switches it off.
	/// </summary>
	public void ScEntrantStartThrowAndAddTmpAttackCardsFromHandEvent(int[] cardIds, int mayNum, int mustNum, int powerId)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.PlayerEntrant().StartBuryFromHand(cardIds, mayNum, mustNum, powerId);
		};
		BattleController.Instance.SetPause(true);
	}

	/// <summary>
	/// Same StartBuryFromHand route and immediate pause as the event above.
	/// </summary>
	public void ScEntrantStartBuryFromHandAndGiveCardOtherEvent(int[] cardIds, int mayNum, int mustNum, int powerId)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.PlayerEntrant().StartBuryFromHand(cardIds, mayNum, mustNum, powerId);
		};
		BattleController.Instance.SetPause(true);
	}

	/// <summary>
	/// Same StartBuryFromHand route and immediate pause as the events above.
	/// </summary>
	public void ScEntrantStartGetFromWasteCardsEvent(int[] cardIds, int mayNum, int mustNum, int powerId)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.PlayerEntrant().StartBuryFromHand(cardIds, mayNum, mustNum, powerId);
		};
		BattleController.Instance.SetPause(true);
	}

	/// <summary>
	/// Same StartBuryFromHand route and immediate pause as the events above.
	/// </summary>
	public void ScEntrantStartCopyFromHandEvent(int[] cardIds, int mayNum, int mustNum, int powerId)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.PlayerEntrant().StartBuryFromHand(cardIds, mayNum, mustNum, powerId);
		};
		BattleController.Instance.SetPause(true);
	}

	/// <summary>
	/// Unlike the neighbouring start events, this one goes to StartThrowFromDeck, with the same
	/// queue-then-pause order.
	/// </summary>
	public void ScEntrantStartThrowFromDeckEvent(int[] cardIds, int mayNum, int mustNum, int powerId)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.PlayerEntrant().StartThrowFromDeck(cardIds, mayNum, mustNum, powerId);
		};
		BattleController.Instance.SetPause(true);
	}

	/// <summary>
	/// Same StartBuryFromHand route and immediate pause as the throw-and-add event.
	/// </summary>
	public void ScEntrantStartAddNextBackCardEvent(int[] cardIds, int mayNum, int mustNum, int powerId)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.PlayerEntrant().StartBuryFromHand(cardIds, mayNum, mustNum, powerId);
		};
		BattleController.Instance.SetPause(true);
	}

	/// <summary>
	/// Same StartBuryFromHand route and immediate pause as the throw-and-add event.
	/// </summary>
	public void ScEntrantStartDrawAndThrowCardEvent(int[] cardIds, int mayNum, int mustNum, int powerId)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.PlayerEntrant().StartBuryFromHand(cardIds, mayNum, mustNum, powerId);
		};
		BattleController.Instance.SetPause(true);
	}

	/// <summary>
	/// Pile events address a table pile by index; the table applies add, start, open and end in the
	/// order the server sent them, because they share one queue.
	/// </summary>
	public void ScTableAddPileCardEvent(int pileIndex, int entrantIndex)
	{
		Debugger.LogYellow(pileIndex, entrantIndex);
		BattleController.Instance.Commands += delegate
		{
			Debugger.Log("command");
			Game.Instance.Table.AddPileCard(pileIndex, entrantIndex);
		};
	}

	public void ScTableStartPileCardEvent(int pileIndex)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Table.StartPileCard(pileIndex);
		};
	}

	public void ScTableOpenPileCardEvent(int pileIndex, int cardId, int entrantIndex, int point)
	{
		Debugger.LogYellow(pileIndex, cardId, entrantIndex, point);
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Table.OpenPileCard(pileIndex, cardId, entrantIndex, point);
		};
	}

	public void ScTableEndPileCardEvent(int pileIndex)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Table.EndPileCard(pileIndex);
		};
	}

	public void ScTableDamageCardEvent(int targetPileIndex, int damage, int damageType, int fromType, int attackPileIndex)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Table.DamageCard(targetPileIndex, damage, damageType, fromType, attackPileIndex);
		};
	}

	public void ScTableUpdateCardHpEvent(int pileIndex, int changedHp)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Table.UpdateCardHp(pileIndex, changedHp);
		};
	}

	/// <summary>
	/// Supply prices are held by the local entrant, so the price change goes to PlayerEntrant
	/// rather than to Table.
	/// </summary>
	public void ScSupplyUpdateCardPriceEvent(int pileIndex, int changedPrice)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.PlayerEntrant().UpdateSupplyCardPrice(pileIndex, changedPrice);
		};
	}

	public void ScEntrantBuryFromDeckEvent(int[] cardIds, int[] cardIndex)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.PlayerEntrant().BuryFromDeck(cardIds, cardIndex);
		};
	}

	/// <summary>
	/// Passes dice colours instead of card ids, but follows the same queue-then-pause pattern as
	/// the card selection starts.
	/// </summary>
	public void ScEntrantStartAddChosenDiceEvent(int[] diceColors, int mayNum, int mustNum, int powerId)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.PlayerEntrant().StartAddChosenDice(diceColors, mayNum, mustNum, powerId);
		};
		BattleController.Instance.SetPause(true);
	}

	public void ScEntrantCopyFromHandCardsEvent()
	{
		Debugger.LogRed();
	}

	public void ScEntrantGetFromWasteCardsEvent()
	{
		Debugger.LogRed();
	}

	public void ScEntrantChangeHandCardEvent()
	{
		Debugger.LogRed();
	}

	public void ScEntrantChargeBackEvent()
	{
		Debugger.LogRed();
	}

	/// <summary>
	/// Entrant(entrantIndex) acts on whichever entrant the server names, whereas handlers that use
	/// PlayerEntrant() always act on the local player.
	/// </summary>
	public void ScEntrantAddNextBackCardEvent(int entrantIndex, int cardId)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Entrant(entrantIndex).AddNextBackCard(cardId);
		};
	}

	public void ScEntrantHandToNextBackCardEvent(int entrantIndex, int cardId, int index)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Entrant(entrantIndex).AddNextBackCardFromHand(cardId, index);
		};
	}

	public void ScEntrantGotCardEvent(int entrantIndex, int cardId, int pileType, int pileIndex, int to)
	{
		Debugger.LogRed(entrantIndex, cardId, pileType, pileIndex, to);
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Entrant(entrantIndex).GotCard(cardId, pileType, pileIndex, to);
		};
	}

	public void ScEntrantGotCardToDeckEvent(int cardId, int index)
	{
		Debugger.LogRed(cardId, index);
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.PlayerEntrant().GotCardToDeck(cardId, index);
		};
	}

	public void ScEntrantThrowCardsFromDeckEvent(int entrantIndex, int[] cardIds)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Entrant(entrantIndex).ThrowCardsFromDeck(cardIds);
		};
	}

	/// <summary>
	/// The hand change is queued first; the log call runs afterwards, on receipt.
	/// </summary>
	public void ScEntrantAddHandCardsEvent(int entrantIndex, int[] cardIds)
	{
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Entrant(entrantIndex).AddDirectHandCard(cardIds);
		};
		Debugger.LogRed();
	}

	public void ScEntrantDrawNextBackCardsEvent(int entrantIndex, int[] cardIds)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Entrant(entrantIndex).DrawNextBackCard(cardIds);
		};
	}

	public void ScEntrantDeadEvent(int entrantIndex)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Entrant(entrantIndex).Dead();
		};
	}

	public void ScEntrantOnModEvent(int entrantIndex, int powerId)
	{
		Debugger.LogRed();
	}

	public void ScEntrantOffModEvent(int entrantIndex, int powerId)
	{
		Debugger.LogRed();
	}

	public void ScEntrantActiveModEvent(int entrantIndex, int powerId)
	{
		Debugger.LogRed();
	}

	public void ScEntrantIncCardEvent(int entrantIndex, int cardId)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Entrant(entrantIndex).IncCard(cardId);
		};
	}

	public void ScEntrantDecCardEvent(int entrantIndex, int cardId)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Entrant(entrantIndex).DecCard(cardId);
		};
	}

	/// <summary>
	/// Although the event concerns an entrant, the buried card is handed to Table together with the
	/// entrant index.
	/// </summary>
	public void ScEntrantBuriedCardEvent(int entrantIndex, int cardId)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Debugger.Log("command");
			Game.Instance.Table.BuriedCard(entrantIndex, cardId);
		};
	}

	/// <summary>
	/// dist decides which object handles the vanish. Values 8 and 11 go to Table, values 1 through
	/// 6 go to the entrant at entrantIndex, and 0, 7 or any other value queue nothing. For example,
	/// dist 3 calls Entrant(entrantIndex).VanishCard(3, ...), while dist 11 ignores entrantIndex.
	/// </summary>
	public void ScEntrantVanishCardEvent(int entrantIndex, int dist, int distIndex, int cardId, int cardIndex)
	{
		switch (dist)
		{
		case 0:
		case 7:
			break;
		case 8:
		case 11:
			BattleController.Instance.Commands += delegate
			{
				Game.Instance.Table.VanishCard(dist, distIndex, cardId, cardIndex);
			};
			break;
		case 1:
		case 2:
		case 3:
		case 4:
		case 5:
		case 6:
			BattleController.Instance.Commands += delegate
			{
				Game.Instance.Entrant(entrantIndex).VanishCard(dist, distIndex, cardId, cardIndex);
			};
			break;
		}
		// Runs in every case, including the ones that queue nothing.
		Debugger.LogRed();
	}

	public void ScEntrantFinalizeTmpSelect()
	{
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.PlayerEntrant().FinalizeTmpSelect();
		};
		Debugger.LogRed();
	}

	public void ScEntrantSelectSupplyAction(int entrant_index, int card_id, int index)
	{
	}

	public void ScEntrantSelectTableAction(int entrant_index, int card_kind, int card_id, int index)
	{
	}

	/// <summary>
	/// Both a cancel and a finished phase end the named entrant's turn through TurnEnd.
	/// </summary>
	public void ScEntrantOnCancelAction(int entrant_index)
	{
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Entrant(entrant_index).TurnEnd();
		};
	}

	/// <summary>
	/// Only the local player's clear-hand triggers the inactivity check. The check runs on receipt,
	/// before the clear itself is queued, so a logout can go out while earlier commands are still
	/// waiting.
	/// </summary>
	public void ScEntrantClearHandEvent(int entrant_index, int[] hand_ids, int[] dropped_ids, int[] got_ids)
	{
		if (entrant_index == Game.Instance.MyIndex)
		{
			activeCheck();
		}
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Entrant(entrant_index).ClearHand(hand_ids, dropped_ids, got_ids);
		};
	}

	public void ScEntrantThrowCardsFromHandEvent(int entrant_index, int[] card_ids, int[] index_set)
	{
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Entrant(entrant_index).ThrowCardsFromHand(card_ids, index_set);
		};
	}

	public void ScEntrantFinishPhaseEvent(int entrant_index)
	{
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Entrant(entrant_index).TurnEnd();
		};
	}

	/// <summary>
	/// Entrant card powers carry a uid in addition to the card id and args; ScTableCardPowerOnEvent
	/// below passes the same three values to Table.
	/// </summary>
	public void ScEntrantCardPowerOnEvent(int entrantIndex, int cardId, int args, int uid)
	{
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Entrant(entrantIndex).PowerOn(cardId, args, uid);
		};
	}

	public void ScEntrantCardPowerOffEvent(int entrantIndex, int cardId, int args)
	{
		Debugger.LogRed();
	}

	public void ScTableCardPowerOnEvent(int cardId, int args, int uid)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Table.PowerOn(cardId, args, uid);
		};
	}

	public void ScEntrantDrawCardEvent(int[] card_ids)
	{
		Debugger.LogYellow(card_ids);
		BattleController.Instance.Commands += delegate
		{
			Debugger.Log("command");
			Game.Instance.PlayerEntrant().DrawCardSet(card_ids);
		};
	}

	public void ScEntrantDrawSupplyCardEvent(int[] card_ids, int[] index_set, int[] price_set)
	{
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.PlayerEntrant().DrawSupplyCardSet(card_ids, index_set, price_set);
		};
	}

	public void ScEntrantGetCardEvent(int entrant_index, int dice_pow, int kind, int card_id)
	{
	}

	/// <summary>
	/// Every entrant receives DefeatMonster, and the last flag is true only for entrantIndex. With
	/// three entrants and entrantIndex 1, the calls pass false, true, false.
	/// </summary>
	public void ScEntrantDefeatMonsterEvent(int entrantIndex, int totalSharedPoint, int cardId, int index)
	{
		BattleController.Instance.Commands += delegate
		{
			for (var i = 0; i < Game.Instance.EntrantNum; i++)
			{
				Game.Instance.Entrant(i).DefeatMonster(cardId, index, entrantIndex == i);
			}
		};
	}

	public void ScEntrantFailedDefeatMonsterEvent(int entrantIndex, int cardId, int index)
	{
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Entrant(entrantIndex).FailedDefeatMonster(cardId, index);
		};
	}

	/// <summary>
	/// As with monster defeats, every entrant is notified. Each also receives the winner's index,
	/// with the flag true only for that entrant.
	/// </summary>
	public void ScEntrantGotArtifactEvent(int entrantIndex, int cardId, int index)
	{
		BattleController.Instance.Commands += delegate
		{
			for (int i = 0; i < Game.Instance.EntrantNum; i++)
			{
				Game.Instance.Entrant(i).GotArtifact(cardId, index, entrantIndex, entrantIndex == i);
			}
		};
	}

	public void ScEntrantFailedGotArtifactEvent(int entrantIndex, int cardId, int index)
	{
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Entrant(entrantIndex).FailedGotArtifact(cardId, index);
		};
	}

	public void ScEntrantGotActionEvent(int entrantIndex, int cardId, int index)
	{
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Entrant(entrantIndex).GotAction(cardId, index);
		};
	}

	public void ScEntrantFailedGotActionEvent(int entrantIndex, int cardId, int index)
	{
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Entrant(entrantIndex).FailedGotAction(cardId, index);
		};
	}

	public void ScEntrantUpdateHandEnablementEvent(int[] card_ids)
	{
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.PlayerEntrant().UpdateHandEnablement(card_ids);
		};
	}

	/// <summary>
	/// Gems belong to the player's avatar, not to the battle Game, so the queued command writes to
	/// Player.Instance.
	/// </summary>
	public void ScUpdateGem(int point)
	{
		Debugger.LogBlue(point);
		BattleController.Instance.Commands += delegate
		{
			Player.Instance.Avatar.SetGems(point);
		};
	}

	/// <summary>
	/// Point and HP updates replace the entrant's value outright with the server's number rather
	/// than adding to it.
	/// </summary>
	public void ScEntrantUpdateAttackPointEvent(int entrant_index, int point)
	{
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Entrant(entrant_index).BattlePoint = point;
		};
	}

	public void ScEntrantUpdateActionPointEvent(int entrant_index, int point)
	{
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Entrant(entrant_index).ActionPoint = point;
		};
	}
	public void ScEntrantUpdateSherdPointEvent(int entrant_index, int point)
	{
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Entrant(entrant_index).SherdPoint = point;
		};
	}

	public void ScEntrantUpdateHitPointEvent(int entrant_index, int hp)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Entrant(entrant_index).HP = hp;
		};
	}
	public void ScEntrantDamageEvent(int entrantIndex, int damageNum, int damageType, int damageFrom, int fromIndex)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Entrant(entrantIndex).Damage(damageNum, damageType, damageFrom, fromIndex);
		};
	}

	public void ScEntrantDropCardSuccessEvent(int entrantIndex, int cardId, int index, int distType, int distIndex, int tmpPoint)
	{
		Debugger.LogGreen(entrantIndex, cardId, index, distType, distIndex);
		BattleController.Instance.Commands += delegate
		{
			Debugger.Log("command");
			Game.Instance.PlayerEntrant().DropCardSucsess(cardId, index, distType, distIndex, tmpPoint);
		};
	}

	public void ScEntrantDropCardFailureEvent(int entrant_index, int card_id, int index)
	{
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Entrant(entrant_index).DropCardFailure(card_id, index);
		};
	}

	public void ScEntrantStartOtherSelectWaitingEvent()
	{
		Debugger.LogRed();
	}

	public void ScEntrantFinishOtherSelectWaitingEvent()
	{
		Debugger.LogRed();
	}

	public void ScEntrantBuryFromHandCardsEvent(int entrant_index, int[] card_ids, int[] index_set)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Debugger.Log("command");
			Game.Instance.Entrant(entrant_index).BuryFromHandCards(card_ids, index_set);
		};
	}

	public void ScEntrantStartTmpSelectFromHandEvent(int[] card_id, int mayNum, int mustNum, int powerId)
	{
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.PlayerEntrant().StartTmpSelectFromHand(card_id, mayNum, mustNum, powerId);
		};
		BattleController.Instance.SetPause(true);
	}

	public void ScEntrantUpdateCanGetTableEvent(int[] card_id)
	{
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.PlayerEntrant().UpdateCanGetTable(card_id);
		};
	}

	public void ScEntrantUpdateCanGetSupplyEvent(int[] card_id)
	{
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.PlayerEntrant().UpdateCanGetSupply(card_id);
		};
	}

	public void ScEntrantStartBuryFromHandEvent(int[] card_id, int mayNum, int mustNum, int powerId)
	{
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.PlayerEntrant().StartBuryFromHand(card_id, mayNum, mustNum, powerId);
		};
		BattleController.Instance.SetPause(true);
	}


	/// <summary>
	/// Card and choice selection replies go on PauseCommands, a list separate from Commands. The
	/// dice replies further down use Commands instead.
	/// </summary>
	public void ScEntrantSelectTmpCardSuccessEvent(int card_id, int index)
	{
		BattleController.Instance.PauseCommands += delegate
		{
			Debugger.Log("command");
			Game.Instance.PlayerEntrant().SelectTmpCardSuccess(card_id, index);
		};
	}

	public void ScEntrantSelectTmpCardFailureEvent(int card_id, int index)
	{
		BattleController.Instance.PauseCommands += delegate
		{
			Debugger.Log("command");
			Game.Instance.PlayerEntrant().SelectTmpCardFailure(card_id, index);
		};
	}

	public void ScEntrantClearTmpCardSuccessEvent(int card_id, int index)
	{
		BattleController.Instance.PauseCommands += delegate
		{
			Game.Instance.PlayerEntrant().ClearTmpCardSuccess(card_id, index);
		};
	}

	public void ScEntrantClearTmpCardFailureEvent(int card_id, int index)
	{
		BattleController.Instance.PauseCommands += delegate
		{
			Game.Instance.PlayerEntrant().ClearTmpCardFailure(card_id, index);
		};
	}

	public void ScEntrantSelectTmpChoiceSuccessEvent(int index)
	{
		BattleController.Instance.PauseCommands += delegate
		{
			Game.Instance.PlayerEntrant().SelectTmpChoiceSuccess(index);
		};
	}

	public void ScEntrantSelectTmpChoiceFailureEvent(int index)
	{
		BattleController.Instance.PauseCommands += delegate
		{
			Game.Instance.PlayerEntrant().SelectTmpChoiceFailure(index);
		};
	}

	public void ScEntrantClearTmpChoiceSuccessEvent(int index)
	{
		BattleController.Instance.PauseCommands += delegate
		{
			Game.Instance.PlayerEntrant().ClearTmpChoiceSuccess(index);
		};
	}

	public void ScEntrantClearTmpChoiceFailureEvent(int index)
	{
		BattleController.Instance.PauseCommands += delegate
		{
			Game.Instance.PlayerEntrant().ClearTmpChoiceFailure(index);
		};
	}
		
	/// <summary>
	/// Closes a temporary selection. FinishTmpAction is queued on PauseCommands, and then the pause
	/// is turned off at once, undoing the SetPause(true) from the start handlers.
	/// </summary>
	public void ScEntrantFinishTmpAction(int entrant_index)
	{
		BattleController.Instance.PauseCommands += delegate
		{
			Debugger.Log("command");
			Game.Instance.Entrant(entrant_index).FinishTmpAction();
		};
		BattleController.Instance.SetPause(false);
	}

	/// <summary>
	/// Starting a dice selection sets no pause, unlike the card selection starts.
	/// </summary>
	public void ScEntrantStartSelectDiceEvent(int[] dice_ids, int mayNum, int mustNum)
	{
		Debugger.LogBlue();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.PlayerEntrant().StartSelectDice(dice_ids, mayNum, mustNum);
		};
	}

	public void ScEntrantSelectTmpDiceSuccessEvent(int dice_id, int index)
	{
		Debugger.LogGreen();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.PlayerEntrant().SelectTmpDiceSuccess(dice_id, index);
		};
	}

	public void ScEntrantSelectTmpDiceFailureEvent(int dice_id, int index)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.PlayerEntrant().SelectTmpDiceFailure(dice_id, index);
		};
	}

	public void ScEntrantClearTmpDiceSuccessEvent(int dice_id, int index)
	{
		Debugger.LogGreen();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.PlayerEntrant().ClearTmpDiceSuccess(dice_id, index);
		};
	}

	public void ScEntrantClearTmpDiceFailureEvent(int dice_id, int index)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.PlayerEntrant().ClearTmpDiceFailure(dice_id, index);
		};
	}

	/// <summary>
	/// Untouchable on and off increment and decrement a count held by Game, so each On is balanced
	/// by a later Off rather than by a single flag write.
	/// </summary>
	public void ScEntrantUntouchableOnEvent()
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.IncUntouchableCount();
		};
	}

	public void ScEntrantUntouchableOffEvent()
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.DecUntouchableCount();
		};
	}

	/// <summary>
	/// Queues two commands in order: the alert, which passes null as its callback, then the abort
	/// and the return to matching.
	/// </summary>
	public void ScMatchStartFailed(int matchId)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			Alerter.Instance.Show(I2.Loc.ScriptLocalization.Get("戦闘開始に失敗しました(他プレイヤーの中断)"), null);
		};
		BattleController.Instance.Commands += delegate
		{
			BattleController.Instance.Abort();
			BattleController.Instance.GoToMatch();
		};
	}

	/// <summary>
	/// Control of an entrant passes to the AI here, and ScToPlayer hands it back; both switches
	/// happen in queue order.
	/// </summary>
	public void ScToAi(int entrantIndex)
	{
		Debugger.LogRed(entrantIndex);
		BattleController.Instance.Commands += delegate
		{
			BattleController.Instance.PlayerToAI(entrantIndex);
		};
	}

	public void ScToPlayer(int entrantIndex)
	{
		Debugger.LogRed();
		BattleController.Instance.Commands += delegate
		{
			BattleController.Instance.AIToPlayer(entrantIndex);
		};
	}

	/// <summary>
	/// Receives the same fields as ScMatchOk but only calls Debugger.LogAlert, so no game is
	/// initialized from this message.
	/// </summary>
	public void ScRentoryOk(int entrantSize, int[] avatarIds, string avatarNames, int[] avatarHps, int[] avatarMaxHps, int[] avatarAiIndex, int stageId, int maxTurn, int turn, int tableCardMax, int[] tableCards, int tableCardNum, int[] tableHp, int[] allCard0, int[] allCard1, int[] allCard2, int[] allCard3, int graveNum, int yourNo, int[] supplyCards, int[] handCards, int handDecksNum, int usedNum)
	{
		Debugger.LogAlert();
	}

	/// <summary>
	/// Removes the card from the table's waste by id alone, with no index.
	/// </summary>
	public void ScWasteDecCardEvent(int cardId)
	{
		Debugger.LogAlert(cardId);
		BattleController.Instance.Commands += delegate
		{
			Game.Instance.Table.WasteDecCard(cardId);
		};
	}

	/// <summary>
	/// Uses the stored _address and _port.
	/// </summary>
	public void Connect()
	{
		Connect(_address, _port);
	}

	public void Connect(string address, int port)
	{
		Debugger.Log();
		// host receives the same BattleCommand instance that the Cs methods use to build payloads.
		host.Init(address, port, command);
	}

	/// <summary>
	/// A keep-alive from the server is only logged; no reply is sent from here.
	/// </summary>
	public void ScKeepAlive()
	{
		Debug.Log("BattleServer: Keep Alive");
	}
}
