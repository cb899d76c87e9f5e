// Stand-in for the game's match server: stage info, and a match start that pairs the player with a
// CPU opponent at once and opens a room the battle service deals.
using System.Collections.Generic;
using Unlight.Network;

namespace GameServer {
	public class MatchService : Service {
		/// <summary>One match: the player and its avatar, the stage and supply it chose; open until its game ends.</summary>
		public class Room {
			public int Id;
			public int Uid;
			public int AvatarId;
			public string Name;
			public int StageId;
			public int[] Supply;
			/// <summary>Set once the battle service has dealt it: a room is played once.</summary>
			public bool Dealt;
			public bool Finished;
		}

		/// <summary>The stages' ids by match type (rank, casual, event), as the stages table has them.</summary>
		static readonly int[] StageIds = { 3, 2, 4 };
		public const int CpuAvatarId = 9000;

		public readonly Dictionary<int, Room> Rooms = new Dictionary<int, Room> ();
		int lastRoomId;

		public override string Name { get { return "match"; } }

		/// <summary>MatchCommand's handlers in the order its constructor registers them.</summary>
		static readonly string[] MatchHandlers = { "ScNegoCert", "ScLoginCert", "ScLoginFail", "ScStageInfo",
			"ScBattleServerInfo", "ScMatchOk", "ScRentoryInfo", "ScOtherAvatarInfo", "ScErrorNo", "ScKeepAlive" };

		public override string[] Handlers { get { return MatchHandlers; } }

		protected override void Handle (Session s, CS code, Reader r) {
			if (!s.LoggedIn)
				return;
			switch (code) {
			case CS.GET_AVATAR_INFO:
				s.Send ("ScStageInfo", StageIds[0], StageIds[1], StageIds[2]);
				break;
			case CS.MATCHING_START:
				int matchType = (sbyte)r.Byte ();
				int deckId = r.Int ();
				foreach (var open in Rooms.Values) {
					if (open.Uid == s.Uid && !open.Finished) {
						// 21: the previous match has not ended.
						s.Send ("ScErrorNo", 21);
						return;
					}
				}
				var room = Open (s.Uid, matchType, deckId);
				s.Send ("ScOtherAvatarInfo", CpuAvatarId, "CPU", 1, string.Empty);
				s.Send ("ScBattleServerInfo", "127.0.0.1", Host.BattlePort);
				s.Send ("ScMatchOk", room.Id);
				break;
			}
		}

		/// <summary>
		/// Opens a room on the stage of the match type (casual for an unknown type) with the cards of
		/// the avatar's chosen deck as the supply; without such a deck, the master data's character
		/// cards.
		/// </summary>
		public Room Open (int uid, int matchType, int deckId) {
			lock (Host.Lock) {
				DataService.Avatar a;
				Host.Get<DataService> ().Avatars.TryGetValue (uid, out a);
				var deck = a == null ? null : a.Decks.Find (d => d.Id == deckId);
				var room = new Room {
					Id = ++lastRoomId,
					Uid = uid,
					AvatarId = a == null ? uid : a.Id,
					Name = a == null ? "Player" : a.Name,
					StageId = matchType >= 0 && matchType < StageIds.Length ? StageIds[matchType] : StageIds[1],
					Supply = deck == null ? BattleService.CharacterCards () : System.Array.FindAll (deck.Cards, id => id != 0)
				};
				Rooms[room.Id] = room;
				return room;
			}
		}
	}
}
