/*
 * Encodes requests to the lobby server; each Cs method pairs a CS code with its arguments for
 * Command.Build. The constructor registers ScHandlers against LobbyServer, and a handler's
 * position in that array is what links it to a reply, so the order must not change.
 */
namespace Unlight.Network {
	/// <summary>
	/// Commands of the lobby server: login, avatar creation, decks, cards, notices, items, shop,
	/// transition codes, avatar parts, promo codes. Replies call the LobbyServer method of the same name.
	/// A deck's 24 card ids go as one int array.
	/// </summary>
	public class LobbyCommand : Command {
		public static readonly string[] ScHandlers = {
			"ScNews", "ScCreateAvatarSuccess", "ScCheckAvatarName", "ScAvataritemInfo", "ScFriendList", "ScGetPart",
			"ScEquipChangeSucc", "ScDataServerInfo", "ScMatchServerInfo", "ScBattleServerInfo", "ScNegoCert", "ScLoginCert",
			"ScReloginOk", "ScLoginFail", "ScAvatarRegistrationInfo", "ScAddCardInventory", "ScAddItemInventory", "ScUpdateGem",
			"ScTransitionCode", "ScTransitionCodeOk", "ScTransitionCodeFailed", "ScKeepAlive", "ScUpdateDeckOk",
			"ScUpdateDeckNameOk", "ScCreateDeckOk", "ScDeleteDeckOk", "ScGetCard", "ScGetLotCards", "ScUseItemSuccess",
			"ScDecompositionResult", "ScCompositionResult", "ScUpdateNoticeData", "ScUpdateAchievementData",
			"ScChangeAvatarPartSucc", "ScErrorNo"
		};

		public LobbyCommand () {
			// The lambda defers reading LobbyServer.Instance until Command invokes it.
			Register (() => LobbyServer.Instance, ScHandlers);
		}

		public byte[] CsNegotiation (int uid) { return Build (CS.NEGOTIATION, uid); }
		/// <summary>
		/// Relogin sends the user id with a session key instead of the login strings.
		/// </summary>
		public byte[] CsRelogin (int uid, string sessionKey) { return Build (CS.RELOGIN, uid, sessionKey); }
		public byte[] CsLogin (string ok, string cryptedSign) { return Build (CS.LOGIN, ok, cryptedSign); }
		public byte[] CsLogout () { return Build (CS.LOGOUT); }
		public byte[] CsKeepAlive () { return Build (CS.KEEP_ALIVE); }
		public byte[] CsRetakeRegisterAvatarParts () { return Build (CS.RETAKE_REGISTER_AVATAR_PARTS); }
		/// <summary>
		/// Avatar creation sends the name, the parts string, a deck number and a deck name, in this
		/// order.
		/// </summary>
		public byte[] CsCreateAvatar (string name, string parts, int deckNo, string deckName) { return Build (CS.CREATE_AVATAR, name, parts, deckNo, deckName); }
		/// <summary>
		/// Because cards is a params array, callers may pass card ids one by one or as an array;
		/// either way they reach Build as a single last argument after the two index values.
		/// </summary>
		public byte[] CsUpdateDeck (int deckID, int nextIdxTwo, int nextIdxThree, params int[] cards) { return Build (CS.UPDATE_DECK, deckID, nextIdxTwo, nextIdxThree, cards); }
		public byte[] CsUpdateDeckName (int deckID, string name) { return Build (CS.UPDATE_DECK_NAME, deckID, name); }
		public byte[] CsDeleteDeck (int deckID) { return Build (CS.DELETE_DECK, deckID); }
		/// <summary>
		/// Deck creation takes a name where an update takes the deck id; the rest is the same.
		/// </summary>
		public byte[] CsCreateDeck (string name, int nextIdxTwo, int nextIdxThree, params int[] cards) { return Build (CS.CREATE_DECK, name, nextIdxTwo, nextIdxThree, cards); }
		/// <summary>
		/// Reading or deleting a notice sends its inventory id together with the selected index.
		/// </summary>
		public byte[] CsReadNotice (int invID, int selectIndex) { return Build (CS.READ_NOTICE, invID, selectIndex); }
		public byte[] CsDeleteNotice (int invID, int selectIndex) { return Build (CS.DELETE_NOTICE, invID, selectIndex); }
		/// <summary>
		/// A new transition code is requested with a password, an existing code is set by value,
		/// and CsSaveTrasitionCodeOk sends back the code.
		/// </summary>
		public byte[] CsNewTransitionCode (string pass) { return Build (CS.NEW_TRANSITION_CODE, pass); }
		public byte[] CsSetTransitionCode (string code) { return Build (CS.SET_TRANSITION_CODE, code); }
		public byte[] CsSaveTrasitionCodeOk (string code) { return Build (CS.SAVE_TRASITION_CODE_OK, code); }
		public byte[] CsUseItem (int itemInvId) { return Build (CS.USE_ITEM, itemInvId); }
		/// <summary>
		/// Purchases send an item id, a receipt check sends the receipt string, and the Any form
		/// carries no arguments.
		/// </summary>
		public byte[] CsBuyRealMoneyItem (int itemId) { return Build (CS.BUY_REAL_MONEY_ITEM, itemId); }
		public byte[] CsCheckRealMoneyItem (string receipt) { return Build (CS.CHECK_REAL_MONEY_ITEM, receipt); }
		public byte[] CsCheckRealMoneyItemAny () { return Build (CS.CHECK_REAL_MONEY_ITEM_ANY); }
		/// <summary>
		/// Decomposition takes a card inventory id, while composition takes a card id.
		/// </summary>
		public byte[] CsDecompositionCard (int cardInvId) { return Build (CS.DECOMPOSITION_CARD, cardInvId); }
		public byte[] CsCompositionCard (int cardId) { return Build (CS.COMPOSITION_CARD, cardId); }
		/// <summary>
		/// The attachment inventory ids go as one string.
		/// </summary>
		public byte[] CsChangeAvatarPart (string attachInvIds) { return Build (CS.CHANGE_AVATAR_PART, attachInvIds); }
		public byte[] CsSendPromoCode (string code) { return Build (CS.SEND_PROMO_CODE, code); }
	}
}
