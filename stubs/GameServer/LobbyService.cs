// Stand-in for the game's lobby server: hands out the match and battle servers, creates the avatar
// and answers every change to it from the request and the master data in Resources: decks
// (checked and echoed with new ids), chaosium, notices, items, gem packs, avatar parts, transition
// codes and promo codes. Real-money receipts are always refused. The avatars live in DataService.
using System;
using System.Collections.Generic;
using System.Linq;
using Unlight.Network;
using Avatar = GameServer.DataService.Avatar;

namespace GameServer {
	public class LobbyService : Service {
		public const int StartGems = 300, AvatarNameMax = 12, DeckNameMax = 16, CardsPerPack = 5;

		/// <summary>The starter decks CsCreateAvatar's deckNo picks: a character card, then 7 action cards, per section.</summary>
		public static readonly int[][] StarterDecks = {
			new[] { 10000, 1, 1, 5, 5, 6, 10, 19, 10001, 1, 1, 5, 5, 1000, 1000, 1001, 10002, 1, 1, 5, 5, 1105, 1106, 19 },
			new[] { 10001, 1, 1, 5, 6, 10, 10, 19, 10002, 1, 1, 5, 6, 1310, 1310, 1311, 10004, 1, 1, 5, 6, 1400, 1401, 19 },
			new[] { 10002, 1, 1, 1, 5, 5, 6, 6, 10004, 1, 1, 1, 5, 1105, 1105, 1106, 10000, 1, 1, 1, 5, 1000, 1400, 1400 },
		};

		/// <summary>Promo code -> gems it gives, once per avatar.</summary>
		public readonly Dictionary<string, int> PromoCodes = new Dictionary<string, int> { { "WELCOME", 100 } };

		class TransitionCode {
			public int Uid;
			public string Pass;
			public DateTime Expire;
			public bool Saved;
		}

		readonly Dictionary<string, TransitionCode> codes = new Dictionary<string, TransitionCode> ();
		readonly Random random = new Random ();
		Dictionary<int, Dictionary<string, string>> cards;

		public override string Name { get { return "lobby"; } }
		public override string[] Handlers { get { return LobbyCommand.ScHandlers; } }

		DataService Data { get { return Host.Get<DataService> (); } }

		protected override void LoggedIn (Session s) {
			s.Send ("ScMatchServerInfo", "127.0.0.1", Host.MatchPort);
			s.Send ("ScBattleServerInfo", "127.0.0.1", Host.BattlePort);
		}

		protected override void Handle (Session s, CS code, Reader r) {
			if (code == CS.RELOGIN) {
				int uid = r.Int ();
				string key = r.Str (), known;
				if (!Host.SessionKeys.TryGetValue (uid, out known) || known != key) {
					s.Send ("ScLoginFail");
					return;
				}
				s.Uid = uid;
				s.Key = key;
				s.LoggedIn = true;
				s.Send ("ScReloginOk");
				LoggedIn (s);
				// The data connection is gone too: tell the client where to find it again.
				if (!Data.Online.Contains (uid))
					s.Send ("ScDataServerInfo", "127.0.0.1", Host.DataPort);
				return;
			}
			// Nothing but a login before the login (a login under a wrong key does not even read as one).
			if (!s.LoggedIn) {
				s.Send ("ScLoginFail");
				return;
			}
			Avatar a;
			Data.Avatars.TryGetValue (s.Uid, out a);
			switch (code) {
			case CS.RETAKE_REGISTER_AVATAR_PARTS:
				s.Send ("ScAvatarRegistrationInfo", PartSet (), PartSet (), PartSet ());
				return;
			case CS.CREATE_AVATAR:
				s.Send ("ScCreateAvatarSuccess", CreateAvatar (s.Uid, r.Str (), r.Str (), r.Int (), r.Str ()));
				return;
			case CS.NEW_TRANSITION_CODE: {
				AuthService auth = Host.Get<AuthService> ();
				string pass = r.Str ();
				if (!auth.CheckPassword (auth.ByUid (s.Uid), pass)) {
					s.Send ("ScTransitionCodeFailed");
					return;
				}
				string c = new string (Enumerable.Range (0, 8).Select (i => "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"[random.Next (32)]).ToArray ());
				var t = new TransitionCode { Uid = s.Uid, Pass = pass, Expire = DateTime.Now.AddDays (1) };
				codes[c] = t;
				s.Send ("ScTransitionCode", c, t.Expire.ToString ("yyyy/MM/dd HH:mm"));
				return;
			}
			case CS.SAVE_TRASITION_CODE_OK: {
				TransitionCode t;
				if (codes.TryGetValue (r.Str (), out t) && t.Uid == s.Uid)
					t.Saved = true;
				return;
			}
			case CS.SET_TRANSITION_CODE: {
				// A code works once, from another account, after its owner saved it and before it expires.
				string c = r.Str ();
				TransitionCode t;
				if (!codes.TryGetValue (c, out t) || !t.Saved || t.Uid == s.Uid || t.Expire < DateTime.Now) {
					s.Send ("ScTransitionCodeFailed");
					return;
				}
				codes.Remove (c);
				s.Send ("ScTransitionCodeOk", t.Pass, Host.Get<AuthService> ().ByUid (t.Uid).Name);
				return;
			}
			}
			if (a == null)
				return;
			switch (code) {
			case CS.CREATE_DECK: {
				string name = r.Str ();
				int two = r.Int (), three = r.Int ();
				int[] ids = r.Ints ();
				if (a.Decks.Count >= DataService.DeckMax) {
					s.Send ("ScErrorNo", 5);
				} else if (BadDeckName (name)) {
					s.Send ("ScErrorNo", 4);
				} else {
					var d = new DataService.Deck { Id = Data.NewId (), Name = name };
					int check = SetCards (a, d, two, three, ids);
					a.Decks.Add (d);
					s.Send ("ScCreateDeckOk", d.Id, check, d.Verified, d.Name, d.NextTwo, d.NextThree, d.Cards);
				}
				return;
			}
			case CS.UPDATE_DECK: {
				int deckId = r.Int ();
				var d = a.Decks.Find (x => x.Id == deckId);
				int two = r.Int (), three = r.Int ();
				int[] ids = r.Ints ();
				if (d == null) {
					s.Send ("ScErrorNo", 12);
					return;
				}
				int check = SetCards (a, d, two, three, ids);
				s.Send ("ScUpdateDeckOk", d.Id, check, d.Verified, d.NextTwo, d.NextThree, d.Cards);
				return;
			}
			case CS.UPDATE_DECK_NAME: {
				int deckId = r.Int ();
				var d = a.Decks.Find (x => x.Id == deckId);
				string name = r.Str ();
				if (d == null) {
					s.Send ("ScErrorNo", 12);
				} else if (BadDeckName (name)) {
					s.Send ("ScErrorNo", 4);
				} else {
					d.Name = name;
					s.Send ("ScUpdateDeckNameOk", d.Id, d.Name);
				}
				return;
			}
			case CS.DELETE_DECK: {
				// The last deck stays.
				int deckId = r.Int ();
				var d = a.Decks.Find (x => x.Id == deckId);
				if (d == null || a.Decks.Count == 1) {
					s.Send ("ScErrorNo", 11);
				} else {
					a.Decks.Remove (d);
					s.Send ("ScDeleteDeckOk", d.Id);
				}
				return;
			}
			case CS.DECOMPOSITION_CARD: {
				// A card breaks down into its price in chaosium of its colour; characters do not.
				int inv = r.Int (), id;
				if (!a.Cards.TryGetValue (inv, out id) || CardInt (id, "color") > 4) {
					s.Send ("ScErrorNo", 12);
					return;
				}
				a.Cards.Remove (inv);
				a.Chaosium[CardInt (id, "color")] += CardInt (id, "price");
				s.Send ("ScDecompositionResult", id, inv, a.Chaosium[0], a.Chaosium[1], a.Chaosium[2], a.Chaosium[3], a.Chaosium[4]);
				return;
			}
			case CS.COMPOSITION_CARD: {
				// A card is made from twice its price in chaosium of its colour.
				int id = r.Int ();
				if (!Cards.ContainsKey (id) || CardInt (id, "color") > 4 || a.Chaosium[CardInt (id, "color")] < 2 * CardInt (id, "price")) {
					s.Send ("ScErrorNo", 12);
					return;
				}
				a.Chaosium[CardInt (id, "color")] -= 2 * CardInt (id, "price");
				int inv = Data.NewId ();
				a.Cards[inv] = id;
				s.Send ("ScCompositionResult", id, inv, a.Chaosium[0], a.Chaosium[1], a.Chaosium[2], a.Chaosium[3], a.Chaosium[4]);
				return;
			}
			case CS.READ_NOTICE:
			case CS.DELETE_NOTICE: {
				int inv = r.Int ();
				if (code == CS.READ_NOTICE)
					a.Notices.ForEach (n => n.Read = n.Inv == inv ? 1 : n.Read);
				else
					a.Notices.RemoveAll (n => n.Inv == inv);
				s.Send ("ScUpdateNoticeData", DataService.NoticeArgs (a));
				return;
			}
			case CS.USE_ITEM: {
				int inv = r.Int ();
				if (a.Items.Remove (inv))
					s.Send ("ScUseItemSuccess", inv);
				return;
			}
			case CS.BUY_REAL_MONEY_ITEM: {
				// Only gem items (type 2) are sold here: the gems go, and each pack gives CardsPerPack
				// action cards drawn from the master data.
				int itemId = r.Int ();
				var item = DataService.Table ("real_money_items").Find (row => row["id"] == itemId.ToString ());
				if (item != null && item["rm_item_type"] == "2" && a.Gems >= int.Parse (item["price"])) {
					a.Gems -= int.Parse (item["price"]);
					int[] pool = Cards.Keys.Where (id => CardInt (id, "color") <= 4).ToArray ();
					int[] drawn = Enumerable.Range (0, CardsPerPack * int.Parse (item["num"])).Select (i => pool[random.Next (pool.Length)]).ToArray ();
					s.Send ("ScUpdateGem", a.Gems);
					foreach (int id in drawn) {
						int inv = Data.NewId ();
						a.Cards[inv] = id;
						s.Send ("ScGetCard", inv, id);
					}
					s.Send ("ScGetLotCards", drawn);
				} else {
					s.Send ("ScUpdateGem", a.Gems);
				}
				return;
			}
			case CS.CHECK_REAL_MONEY_ITEM:
			case CS.CHECK_REAL_MONEY_ITEM_ANY:
				// Billing is unpaid here: no receipt is good, so the gems stay as they are.
				s.Send ("ScUpdateGem", a.Gems);
				return;
			case CS.CHANGE_AVATAR_PART: {
				// The parts worn become those asked for that the avatar owns.
				var asked = r.Str ().Split (new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select (int.Parse).ToList ();
				a.Parts.ForEach (p => p.Used = asked.Contains (p.Inv));
				s.Send ("ScChangeAvatarPartSucc", a.Parts.Where (p => p.Used).Select (p => p.Inv).ToArray ());
				return;
			}
			case CS.SEND_PROMO_CODE: {
				string promo = r.Str ();
				int gems;
				if (PromoCodes.TryGetValue (promo, out gems) && a.Promos.Add (promo))
					a.Gems += gems;
				s.Send ("ScUpdateGem", a.Gems);
				return;
			}
			}
		}

		/// <summary>
		/// A new avatar: a unique name of 1..AvatarNameMax characters, parts from the master data,
		/// starter deck deckNo with its cards, StartGems gems, a news notice, a present and an item.
		/// </summary>
		bool CreateAvatar (int uid, string name, string parts, int deckNo, string deckName) {
			var known = DataService.Table ("avatar_parts").Select (row => row["id"]).ToList ();
			string[] partIds = parts.Split (',');
			if (Data.Avatars.ContainsKey (uid) || name.Length == 0 || name.Length > AvatarNameMax || Data.Avatars.Values.Any (x => x.Name == name)
				|| !partIds.All (known.Contains) || deckNo < 0 || deckNo >= StarterDecks.Length || BadDeckName (deckName))
				return false;
			var a = new Avatar { Uid = uid, Id = Data.NewId (), Name = name, Gems = StartGems };
			foreach (string p in partIds)
				a.Parts.Add (new DataService.Part { Inv = Data.NewId (), Id = int.Parse (p), Used = true });
			foreach (int id in StarterDecks[deckNo])
				a.Cards[Data.NewId ()] = id;
			var deck = new DataService.Deck { Id = Data.NewId (), Name = deckName };
			SetCards (a, deck, 8, 16, StarterDecks[deckNo]);
			a.Decks.Add (deck);
			string expire = DateTime.Now.AddDays (30).ToString ("yyyy/MM/dd HH:mm");
			a.Notices.Add (new DataService.Notice { Inv = Data.NewId (), Id = 1, Expire = expire });
			a.Notices.Add (new DataService.Notice { Inv = Data.NewId (), Id = 3, Expire = expire });
			a.Items[Data.NewId ()] = 1;
			Data.Avatars[uid] = a;
			return true;
		}

		static bool BadDeckName (string name) {
			return name.Length == 0 || name.Length > DeckNameMax || name.Contains (",");
		}

		/// <summary>
		/// Sets a deck's cards and sections and returns its check: 0 when usable (Verified), 2 when
		/// a slot is empty or a card unknown, 12 when the sections are out of order, 10 when it
		/// holds more copies of a card than the avatar owns.
		/// </summary>
		int SetCards (Avatar a, DataService.Deck d, int two, int three, int[] ids) {
			d.Cards = ids.Concat (new int[24]).Take (24).ToArray ();
			d.NextTwo = two;
			d.NextThree = three;
			int check = 0;
			if (d.Cards.Any (id => !Cards.ContainsKey (id)))
				check = 2;
			else if (!(0 < two && two < three && three < 24))
				check = 12;
			else if (d.Cards.GroupBy (id => id).Any (g => g.Count () > a.Cards.Values.Count (id => id == g.Key)))
				check = 10;
			d.Verified = check == 0;
			return check;
		}

		/// <summary>One part of each kind, picked at random: a look for the register screen.</summary>
		string PartSet () {
			return string.Join (",", DataService.Table ("avatar_parts").GroupBy (row => row["parts_type"])
				.Select (g => g.ElementAt (random.Next (g.Count ()))["id"]));
		}

		Dictionary<int, Dictionary<string, string>> Cards {
			get { return cards ?? (cards = DataService.Table ("cards").ToDictionary (row => int.Parse (row["id"]))); }
		}

		int CardInt (int id, string field) {
			return int.Parse (Cards[id][field]);
		}
	}
}
