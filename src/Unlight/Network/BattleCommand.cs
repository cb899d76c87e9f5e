/*
 * Builds the client's messages to the battle server and names the handlers for its replies. Each
 * Cs method passes its CS command code and its arguments to Command.Build and returns the
 * resulting bytes. The constructor registers ScHandlers against BattleServer. Because a handler is
 * picked by its position in ScHandlers, inserting, removing or reordering a name shifts every
 * later handler.
 */
namespace Unlight.Network {
	/// <summary>
	/// The battle server's commands. Each server-to-client handler calls the BattleServer method
	/// of the same name with the arguments read by that method's parameter types.
	/// </summary>
	public class BattleCommand : Command {
		/// <summary>BattleServer's handlers in wire order (the server sends the index).</summary>
		public static readonly string[] ScHandlers = {
			"ScNegoCert", "ScLoginCert", "ScLoginFail", "ScMatchOk", "ScGameStart", "ScGameFinish", "ScGameDrawPhase",
			"ScGameTurnStart", "ScGameOpenCommonDice", "ScGameStartPlay", "ScGameEndPlay", "ScGamePurchaseResult",
			"ScGameBattleResult", "ScGameClearEntrantsCards", "ScGameDrawEntrantsCards", "ScGameFinishTurn",
			"ScGameDetermineEntrantStep", "ScTableDrawCardsEvent", "ScTableUpdateCardsIndexEvent",
			"ScTableUpdateDiceEvent", "ScTableChangeDiceEvent",
			"ScEntrantStartThrowAndAddTmpAttackCardsFromHandEvent", "ScEntrantStartBuryFromHandAndGiveCardOtherEvent",
			"ScEntrantStartGetFromWasteCardsEvent", "ScEntrantStartCopyFromHandEvent",
			"ScEntrantStartThrowFromDeckEvent", "ScEntrantStartAddNextBackCardEvent",
			"ScEntrantStartDrawAndThrowCardEvent", "ScTableAddPileCardEvent", "ScTableStartPileCardEvent",
			"ScTableOpenPileCardEvent", "ScTableEndPileCardEvent", "ScTableDamageCardEvent",
			"ScTableUpdateCardHpEvent", "ScSupplyUpdateCardPriceEvent", "ScEntrantBuryFromDeckEvent",
			"ScEntrantStartAddChosenDiceEvent", "ScEntrantCopyFromHandCardsEvent", "ScEntrantGetFromWasteCardsEvent",
			"ScEntrantChangeHandCardEvent", "ScEntrantChargeBackEvent", "ScEntrantAddNextBackCardEvent",
			"ScEntrantHandToNextBackCardEvent", "ScEntrantGotCardEvent", "ScEntrantGotCardToDeckEvent",
			"ScEntrantThrowCardsFromDeckEvent", "ScEntrantAddHandCardsEvent", "ScEntrantDrawNextBackCardsEvent",
			"ScEntrantDeadEvent", "ScEntrantOnModEvent", "ScEntrantOffModEvent", "ScEntrantActiveModEvent",
			"ScEntrantIncCardEvent", "ScEntrantDecCardEvent", "ScEntrantBuriedCardEvent", "ScEntrantVanishCardEvent",
			"ScEntrantFinalizeTmpSelect", "ScEntrantSelectSupplyAction", "ScEntrantSelectTableAction",
			"ScEntrantOnCancelAction", "ScEntrantClearHandEvent", "ScEntrantThrowCardsFromHandEvent",
			"ScEntrantFinishPhaseEvent", "ScEntrantCardPowerOnEvent", "ScEntrantCardPowerOffEvent",
			"ScTableCardPowerOnEvent", "ScEntrantDrawCardEvent", "ScEntrantDrawSupplyCardEvent",
			"ScEntrantGetCardEvent", "ScEntrantDefeatMonsterEvent", "ScEntrantFailedDefeatMonsterEvent",
			"ScEntrantGotArtifactEvent", "ScEntrantFailedGotArtifactEvent", "ScEntrantGotActionEvent",
			"ScEntrantFailedGotActionEvent", "ScEntrantUpdateHandEnablementEvent", "ScUpdateGem",
			"ScEntrantUpdateAttackPointEvent", "ScEntrantUpdateActionPointEvent", "ScEntrantUpdateSherdPointEvent",
			"ScEntrantUpdateHitPointEvent", "ScEntrantDamageEvent", "ScEntrantDropCardSuccessEvent",
			"ScEntrantDropCardFailureEvent", "ScEntrantStartOtherSelectWaitingEvent",
			"ScEntrantFinishOtherSelectWaitingEvent", "ScEntrantBuryFromHandCardsEvent",
			"ScEntrantStartTmpSelectFromHandEvent", "ScEntrantUpdateCanGetTableEvent",
			"ScEntrantUpdateCanGetSupplyEvent", "ScEntrantStartBuryFromHandEvent",
			"ScEntrantSelectTmpCardSuccessEvent", "ScEntrantSelectTmpCardFailureEvent",
			"ScEntrantClearTmpCardSuccessEvent", "ScEntrantClearTmpCardFailureEvent",
			"ScEntrantSelectTmpChoiceSuccessEvent", "ScEntrantSelectTmpChoiceFailureEvent",
			"ScEntrantClearTmpChoiceSuccessEvent", "ScEntrantClearTmpChoiceFailureEvent", "ScEntrantFinishTmpAction",
			"ScEntrantStartSelectDiceEvent", "ScEntrantSelectTmpDiceSuccessEvent",
			"ScEntrantSelectTmpDiceFailureEvent", "ScEntrantClearTmpDiceSuccessEvent",
			"ScEntrantClearTmpDiceFailureEvent", "ScEntrantUntouchableOnEvent", "ScEntrantUntouchableOffEvent",
			"ScMatchStartFailed", "ScToAi", "ScToPlayer", "ScRentoryOk", "ScWasteDecCardEvent", "ScKeepAlive",
			"ScErrorNo"
		};

		public BattleCommand () {
			// The instance is given as a lambda, so BattleServer.Instance is read only when
			// Command invokes it, not when BattleCommand is made.
			Register (() => BattleServer.Instance, ScHandlers);
		}

		/// <summary>
		/// Negotiation carries only the user id.
		/// </summary>
		public byte[] CsNegotiation (int uid) { return Build (CS.NEGOTIATION, uid); }
		/// <summary>
		/// Login sends the two strings to Build in this order.
		/// </summary>
		public byte[] CsLogin (string ok, string cryptedSign) { return Build (CS.LOGIN, ok, cryptedSign); }
		/// <summary>
		/// Starts the battle for the given room id; CsBattleOk carries no arguments.
		/// </summary>
		public byte[] CsBattleStart (int roomId) { return Build (CS.BATTLE_START, roomId); }
		public byte[] CsBattleOk () { return Build (CS.BATTLE_OK); }
		public byte[] CsEntrantOnCancelAction () { return Build (CS.ENTRANT_ON_CANCEL_ACTION); }
		/// <summary>
		/// The card's id and index come first, then the destination type and index, all passed to
		/// Build in this order.
		/// </summary>
		public byte[] CsEntrantDropCardAction (int cardId, int cardIndex, int distType, int distIndex) { return Build (CS.ENTRANT_DROP_CARD_ACTION, cardId, cardIndex, distType, distIndex); }
		/// <summary>
		/// The table, battle-table and supply actions each send an id with its index.
		/// </summary>
		public byte[] CsEntrantGetTableAction (int id, int index) { return Build (CS.ENTRANT_GET_TABLE_ACTION, id, index); }
		public byte[] CsEntrantBattleTableAction (int id, int index) { return Build (CS.ENTRANT_BATTLE_TABLE_ACTION, id, index); }
		public byte[] CsEntrantGetSupplyAction (int id, int index) { return Build (CS.ENTRANT_GET_SUPPLY_ACTION, id, index); }
		/// <summary>
		/// Selecting or clearing a card or a die sends its id and index, and each finishing call
		/// carries no arguments.
		/// </summary>
		public byte[] CsEntrantSelectTmpCard (int id, int index) { return Build (CS.ENTRANT_SELECT_TMP_CARD, id, index); }
		public byte[] CsEntrantClearTmpCard (int id, int index) { return Build (CS.ENTRANT_CLEAR_TMP_CARD, id, index); }
		public byte[] CsEntrantFinishTmpSelectCard () { return Build (CS.ENTRANT_FINISH_TMP_SELECT_CARD); }
		public byte[] CsEntrantSelectTmpDice (int id, int index) { return Build (CS.ENTRANT_SELECT_TMP_DICE, id, index); }
		public byte[] CsEntrantClearTmpDice (int id, int index) { return Build (CS.ENTRANT_CLEAR_TMP_DICE, id, index); }
		public byte[] CsEntrantFinishTmpSelectDice () { return Build (CS.ENTRANT_FINISH_TMP_SELECT_DICE); }
		/// <summary>
		/// Choices are chosen by index alone, with no id.
		/// </summary>
		public byte[] CsEntrantSelectTmpChoice (int index) { return Build (CS.ENTRANT_SELECT_TMP_CHOICE, index); }
		public byte[] CsEntrantClearTmpChoice (int index) { return Build (CS.ENTRANT_CLEAR_TMP_CHOICE, index); }
		public byte[] CsEntrantFinishTmpSelectChoice () { return Build (CS.ENTRANT_FINISH_TMP_SELECT_CHOICE); }
		/// <summary>
		/// Ready, logout and keep-alive carry only their command code.
		/// </summary>
		public byte[] CsSetReady () { return Build (CS.SET_READY); }
		public byte[] CsLogout () { return Build (CS.LOGOUT); }
		public byte[] CsKeepAlive () { return Build (CS.KEEP_ALIVE); }
	}
}
