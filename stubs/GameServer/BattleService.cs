// Stand-in for the game's battle server: deals a room opened by the match service as a game of the
// player against a CPU that only watches, from the master-data tables (src/Resources) and the
// room's supply, and answers the player's moves by plain rules: a card the player holds may be
// put on a table slot's pile; at the turn's end each pile hits its slot's monster with its cards'
// BP, a monster brought to 0 hp gives its price in shards; the game ends after the stage's turns.
// In the selection panel a position is picked once and cleared only while picked.
using System;
using System.Collections.Generic;
using System.IO;
using Unlight.Network;

namespace GameServer {
	public class BattleService : Service {
		const int HandSize = 5;
		const int Hp = 10;
		const int SlotNum = 3;
		const int WaitSec = 60;
		/// <summary>The table slots: the entrant's drop target type.</summary>
		const int DistTable = 1;
		/// <summary>Every entrant's starting deck: five crystals and three knives, as in the tutorial.</summary>
		static readonly int[] StartDeck = { 1, 1, 1, 1, 1, 5, 5, 5 };

		class CardRow {
			public int Id, Price, Color, GP, BP, DropType;
		}

		enum Phase { Dealt, Ready, Play, Over }

		class Battle {
			public MatchService.Room Room;
			public Phase Phase;
			public int MaxTurn, Turn, Shards, TableDrawn, DeckDrawn;
			public List<int> Hand = new List<int> ();
			public int[] TurnCards = new int[0];
			public int[] Slots = new int[SlotNum];
			public int[] SlotHp = new int[SlotNum];
			public List<int>[] Piles = { new List<int> (), new List<int> (), new List<int> () };
			/// <summary>The positions picked in the selection panel, until it is finished.</summary>
			public List<int> Picked = new List<int> ();
		}

		static Dictionary<int, CardRow> cards;

		public override string Name { get { return "battle"; } }

		public override string[] Handlers { get { return BattleCommand.ScHandlers; } }

		protected override void Handle (Session s, CS code, Reader r) {
			if (!s.LoggedIn)
				return;
			var b = s.State as Battle;
			if (code == CS.BATTLE_START && b == null) {
				Deal (s, r.Int ());
				return;
			}
			if (b == null)
				return;
			switch (code) {
			case CS.BATTLE_OK:
				if (b.Phase == Phase.Dealt)
					StartTurn (s, b);
				break;
			case CS.SET_READY:
				if (b.Phase == Phase.Ready) {
					b.Phase = Phase.Play;
					s.Send ("ScGameStartPlay", WaitSec);
				}
				break;
			case CS.ENTRANT_DROP_CARD_ACTION:
				Drop (s, b, r.Int (), r.Int (), r.Int (), r.Int ());
				break;
			case CS.ENTRANT_ON_CANCEL_ACTION:
				if (b.Phase == Phase.Play)
					EndTurn (s, b);
				break;
			case CS.ENTRANT_SELECT_TMP_CARD:
			case CS.ENTRANT_CLEAR_TMP_CARD:
				Pick (s, b, code == CS.ENTRANT_SELECT_TMP_CARD, r.Int (), r.Int ());
				break;
			case CS.ENTRANT_FINISH_TMP_SELECT_CARD:
				b.Picked.Clear ();
				s.Send ("ScEntrantFinishTmpAction", 0);
				break;
			}
		}

		/// <summary>A position not picked yet can be picked, and only a picked one cleared.</summary>
		void Pick (Session s, Battle b, bool select, int cardId, int index) {
			bool ok = b.Picked.Contains (index) != select;
			if (ok && select)
				b.Picked.Add (index);
			else if (ok)
				b.Picked.Remove (index);
			s.Send ((select ? "ScEntrantSelectTmpCard" : "ScEntrantClearTmpCard") + (ok ? "SuccessEvent" : "FailureEvent"), cardId, index);
		}

		/// <summary>A game left before its end ends its room too, so its player can match again.</summary>
		protected override void Closed (Session s) {
			var b = s.State as Battle;
			if (b != null)
				b.Room.Finished = true;
		}

		/// <summary>Only the player's own open room that is not dealt yet can start.</summary>
		void Deal (Session s, int roomId) {
			MatchService.Room room;
			Host.Get<MatchService> ().Rooms.TryGetValue (roomId, out room);
			if (room == null || room.Uid != s.Uid || room.Finished || room.Dealt) {
				s.Send ("ScMatchStartFailed", roomId);
				return;
			}
			room.Dealt = true;
			var b = new Battle { Room = room, MaxTurn = MaxTurn (room.StageId) };
			s.State = b;
			int[] none = new int[0];
			s.Send ("ScMatchOk", 2, new[] { room.AvatarId, MatchService.CpuAvatarId }, room.Name + ", CPU", new[] { Hp, Hp }, new[] { Hp, Hp },
				new[] { -1, 1 }, room.StageId, b.MaxTurn, 0, SlotNum, none, Monsters ().Length, none,
				StartDeck, StartDeck, none, none, 0, 0, room.Supply, none, StartDeck.Length, 0);
			s.Send ("ScGameStart");
		}

		/// <summary>Fills the empty slots with monsters, opens the dice and draws the player's hand.</summary>
		void StartTurn (Session s, Battle b) {
			b.Turn++;
			var ids = new List<int> ();
			var indexes = new List<int> ();
			int[] monsters = Monsters ();
			for (int i = 0; i < SlotNum; i++) {
				if (b.Slots[i] != 0)
					continue;
				b.Slots[i] = monsters[b.TableDrawn++ % monsters.Length];
				b.SlotHp[i] = Cards ()[b.Slots[i]].Price;
				ids.Add (b.Slots[i]);
				indexes.Add (i);
			}
			if (ids.Count > 0)
				s.Send ("ScTableDrawCardsEvent", ids.ToArray (), indexes.ToArray (), new int[ids.Count]);
			foreach (int i in indexes)
				s.Send ("ScTableUpdateCardHpEvent", i, b.SlotHp[i]);
			s.Send ("ScGameTurnStart", b.Turn);
			s.Send ("ScGameOpenCommonDice", new[] { b.Turn % 5 + 1, (b.Turn + 1) % 5 + 1, (b.Turn + 3) % 5 + 1 });
			b.TurnCards = new int[HandSize];
			for (int i = 0; i < HandSize; i++)
				b.TurnCards[i] = StartDeck[b.DeckDrawn++ % StartDeck.Length];
			b.Hand = new List<int> (b.TurnCards);
			s.Send ("ScEntrantDrawCardEvent", b.TurnCards);
			s.Send ("ScGameDrawEntrantsCards");
			b.Phase = Phase.Ready;
		}

		/// <summary>
		/// In the play phase a card the player holds (at index, or elsewhere in the hand) goes onto a
		/// slot holding a card, for its BP if it is a weapon (drop type 1), else its GP.
		/// </summary>
		void Drop (Session s, Battle b, int cardId, int index, int distType, int distIndex) {
			int place = index >= 0 && index < b.Hand.Count && b.Hand[index] == cardId ? index : b.Hand.IndexOf (cardId);
			if (b.Phase != Phase.Play || place < 0 || distType != DistTable || distIndex < 0 || distIndex >= SlotNum
				|| b.Slots[distIndex] == 0) {
				s.Send ("ScEntrantDropCardFailureEvent", 0, cardId, index);
				return;
			}
			b.Hand.RemoveAt (place);
			b.Piles[distIndex].Add (cardId);
			CardRow c = Cards ()[cardId];
			s.Send ("ScEntrantDropCardSuccessEvent", 0, cardId, index, distType, distIndex, c.DropType == 1 ? c.BP : c.GP);
			s.Send ("ScTableAddPileCardEvent", distIndex, 0);
		}

		void EndTurn (Session s, Battle b) {
			s.Send ("ScEntrantOnCancelAction", 0);
			s.Send ("ScGameEndPlay");
			for (int p = 0; p < SlotNum; p++) {
				if (b.Piles[p].Count == 0)
					continue;
				s.Send ("ScTableStartPileCardEvent", p);
				int damage = 0;
				foreach (int id in b.Piles[p]) {
					damage += Cards ()[id].BP;
					s.Send ("ScTableOpenPileCardEvent", p, id, 0, damage);
				}
				b.SlotHp[p] = Math.Max (0, b.SlotHp[p] - damage);
				s.Send ("ScTableDamageCardEvent", p, damage, 0, 0, 0);
				s.Send ("ScTableUpdateCardHpEvent", p, b.SlotHp[p]);
				if (b.SlotHp[p] == 0) {
					b.Shards += Cards ()[b.Slots[p]].Price;
					s.Send ("ScEntrantDefeatMonsterEvent", 0, b.Shards, b.Slots[p], p);
					s.Send ("ScEntrantUpdateSherdPointEvent", 0, b.Shards);
					b.Slots[p] = 0;
				}
				s.Send ("ScTableEndPileCardEvent", p);
				b.Piles[p].Clear ();
			}
			s.Send ("ScGameBattleResult");
			s.Send ("ScEntrantClearHandEvent", 0, new int[0], b.TurnCards, new int[0]);
			s.Send ("ScGameClearEntrantsCards");
			s.Send ("ScGameFinishTurn");
			if (b.Turn < b.MaxTurn) {
				StartTurn (s, b);
				return;
			}
			// Laid out as the tutorial's: a 0, then per entrant slot 0..3 its index, its shards and
			// the same seven fillers.
			var result = new List<int> { 0 };
			for (int i = 0; i < 4; i++)
				result.AddRange (new[] { i, i == 0 ? b.Shards : 0, 0, 1, 2, 3, 0, 0, 0 });
			s.Send ("ScGameFinish", result.ToArray ());
			b.Phase = Phase.Over;
			b.Room.Finished = true;
		}

		/// <summary>The character cards (colours 1 to 4): the supply when the player's deck is unknown.</summary>
		public static int[] CharacterCards () {
			var ids = new List<int> ();
			foreach (var c in Cards ().Values)
				if (c.Color >= 1 && c.Color <= 4)
					ids.Add (c.Id);
			ids.Sort ();
			return ids.ToArray ();
		}

		/// <summary>The monsters (colour 5) by id: the slots draw them in turn.</summary>
		static int[] Monsters () {
			var ids = new List<int> ();
			foreach (var c in Cards ().Values)
				if (c.Color == 5)
					ids.Add (c.Id);
			ids.Sort ();
			return ids.ToArray ();
		}

		static int MaxTurn (int stageId) {
			foreach (var row in Table ("stages"))
				if (row["id"] == stageId.ToString ())
					return int.Parse (row["max_turn"]);
			return 1;
		}

		static Dictionary<int, CardRow> Cards () {
			if (cards == null) {
				var all = new Dictionary<int, CardRow> ();
				foreach (var row in Table ("cards")) {
					var c = new CardRow {
						Id = int.Parse (row["id"]), Price = int.Parse (row["price"]), Color = int.Parse (row["color"]),
						GP = int.Parse (row["gp"]), BP = int.Parse (row["bp"]), DropType = int.Parse (row["drop_type"])
					};
					all[c.Id] = c;
				}
				cards = all;
			}
			return cards;
		}

		/// <summary>A master-data table as the client ships it: a header of names, then tab-separated rows.</summary>
		static List<Dictionary<string, string>> Table (string name) {
			string[] lines = File.ReadAllLines (Path.Combine (AppContext.BaseDirectory, "Resources", name + ".txt"));
			string[] header = lines[0].Split ('\t');
			var rows = new List<Dictionary<string, string>> ();
			for (int i = 1; i < lines.Length; i++) {
				if (lines[i].Trim ().Length == 0)
					continue;
				string[] cells = lines[i].Split ('\t');
				var row = new Dictionary<string, string> ();
				for (int j = 0; j < header.Length; j++)
					row[header[j].Trim ()] = j < cells.Length ? cells[j].Trim () : string.Empty;
				rows.Add (row);
			}
			return rows;
		}
	}
}
