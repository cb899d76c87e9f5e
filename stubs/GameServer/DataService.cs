// Stand-in for the game's data server: keeps the avatars in memory (the lobby creates and changes
// them) and sends a logged-in player its avatar, or the parts to register one with.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unlight.Network;

namespace GameServer {
	public class DataService : Service {
		public class Part {
			public int Inv, Id;
			public bool Used;
		}

		public class Deck {
			public int Id, NextTwo, NextThree;
			public string Name;
			public int[] Cards;
			public bool Verified;
		}

		public class Notice {
			public int Inv, Id, Read;
			public string Expire;
		}

		public class Avatar {
			public int Uid, Id, Gems, Exp, Level = 1;
			public string Name;
			/// <summary>White, green, blue, red, yellow.</summary>
			public int[] Chaosium = new int[5];
			public List<Part> Parts = new List<Part> ();
			public List<Deck> Decks = new List<Deck> ();
			/// <summary>Card inventory id -> card id.</summary>
			public SortedDictionary<int, int> Cards = new SortedDictionary<int, int> ();
			public List<Notice> Notices = new List<Notice> ();
			/// <summary>Item inventory id -> item id.</summary>
			public SortedDictionary<int, int> Items = new SortedDictionary<int, int> ();
			public HashSet<string> Promos = new HashSet<string> ();
		}

		public const int DeckMax = 5, PartMax = 30, CardMax = 300;

		/// <summary>Each uid's avatar.</summary>
		public readonly Dictionary<int, Avatar> Avatars = new Dictionary<int, Avatar> ();
		/// <summary>Uids with a logged-in data connection.</summary>
		public readonly HashSet<int> Online = new HashSet<int> ();
		int lastId = 100;

		public override string Name { get { return "data"; } }
		public override string[] Handlers { get { return DataCommand.ScHandlers; } }

		/// <summary>A new id for an avatar, deck or inventory entry.</summary>
		public int NewId () {
			return ++lastId;
		}

		protected override void LoggedIn (Session s) {
			Online.Add (s.Uid);
			SendAvatar (s);
		}

		protected override void Closed (Session s) {
			if (s.LoggedIn)
				Online.Remove (s.Uid);
		}

		protected override void Handle (Session s, CS code, Reader r) {
			// Nothing but a login before the login (a login under a wrong key does not even read as one).
			if (!s.LoggedIn) {
				s.Send ("ScLoginFail");
				return;
			}
			switch (code) {
			case CS.CREATE_AVATAR_SUCCESS:
			case CS.REQUEST_AVATAR_INFO:
				SendAvatar (s);
				return;
			case CS.REQUEST_OTHER_AVATAR_INFO:
				int id = r.Int ();
				foreach (var a in Avatars.Values)
					if (a.Id == id)
						s.Send ("ScOtherAvatarInfo", a.Id, a.Name, a.Level, string.Join (",", a.Parts.Where (p => p.Used).Select (p => p.Id)));
				return;
			}
		}

		/// <summary>ScAvatarInfo for a player who has an avatar, else ScRegisterInfo: every part in the master data.</summary>
		void SendAvatar (Session s) {
			Avatar a;
			if (!Avatars.TryGetValue (s.Uid, out a)) {
				s.Send ("ScRegisterInfo", string.Join (",", Table ("avatar_parts").Select (row => row["id"])));
				return;
			}
			var args = new List<object> { a.Id, a.Name, a.Gems };
			args.AddRange (a.Chaosium.Cast<object> ());
			args.AddRange (new object[] { a.Exp, a.Level, a.Parts.Count, Ints (a.Parts, p => p.Inv), Ints (a.Parts, p => p.Id),
				Ints (a.Parts, p => p.Used ? 1 : 0), Ints (a.Parts, p => 0), PartMax, DeckMax, Ints (a.Decks, d => d.Id),
				string.Join (",", a.Decks.Select (d => d.Name)), string.Join (",", a.Decks.Select (d => d.Verified)) });
			for (int i = 0; i < 24; i++)
				args.Add (Ints (a.Decks, d => d.Cards[i]));
			args.AddRange (new object[] { Ints (a.Decks, d => d.NextTwo), Ints (a.Decks, d => d.NextThree), CardMax,
				a.Cards.Keys.ToArray (), a.Cards.Values.ToArray () });
			args.AddRange (NoticeArgs (a));
			args.AddRange (new object[] { a.Items.Keys.ToArray (), a.Items.Values.ToArray (), new int[0], new int[0], new int[0], new int[0], new int[0] });
			s.Send ("ScAvatarInfo", args.ToArray ());
		}

		/// <summary>The notices as ScAvatarInfo and ScUpdateNoticeData send them: inventory ids, ids, read flags, "|"-joined expiry dates.</summary>
		public static object[] NoticeArgs (Avatar a) {
			return new object[] { Ints (a.Notices, n => n.Inv), Ints (a.Notices, n => n.Id), Ints (a.Notices, n => n.Read), string.Join ("|", a.Notices.Select (n => n.Expire)) };
		}

		static int[] Ints<T> (List<T> list, Func<T, int> f) {
			return list.Select (f).ToArray ();
		}

		/// <summary>Rows of a master-data table shipped in Resources (tab-separated, header line first).</summary>
		public static List<Dictionary<string, string>> Table (string name) {
			string[] lines = File.ReadAllLines (Path.Combine (AppContext.BaseDirectory, "Resources", name + ".txt"));
			string[] head = lines[0].Split ('\t');
			var rows = new List<Dictionary<string, string>> ();
			foreach (string line in lines.Skip (1).Where (l => l.Trim ().Length > 0)) {
				string[] cells = line.Split ('\t');
				var row = new Dictionary<string, string> ();
				for (int i = 0; i < head.Length; i++)
					row[head[i]] = i < cells.Length ? cells[i] : string.Empty;
				rows.Add (row);
			}
			return rows;
		}
	}
}
