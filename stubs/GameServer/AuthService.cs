// Stand-in for the game's auth server: registration stores each name's salt and verifier (never a
// password); login runs the server side of the SRP-6a exchange, and a good one stores the session
// key the other services check, then hands out the client version and the lobby and data servers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Text.RegularExpressions;
using Unlight.Network;

namespace GameServer {
	public class AuthService : Service {
		public class Account {
			public int Uid;
			public string Name, Salt, Verifier;
		}

		/// <summary>The exchange in progress on one connection.</summary>
		class Login {
			public Account Account;
			public string A, B;
			public BigInteger b;
		}

		/// <summary>The same parameters as the client's AuthServer.</summary>
		public readonly SRP Srp = new SRP ("115b8b692e0e045692cf280b436735c77a5a9e8a9e7ed56c965f87db5b2a2ece3", 2, "6a");
		public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account> ();
		/// <summary>When set, a login is answered with this maintenance end time instead.</summary>
		public string MaintenanceEnd;

		public override string Name { get { return "auth"; } }
		public override string[] Handlers { get { return AuthCommand.ScHandlers; } }

		public Account ByUid (int uid) {
			foreach (var a in Accounts.Values)
				if (a.Uid == uid)
					return a;
			return null;
		}

		/// <summary>True when password is the account's: its verifier comes out the same.</summary>
		public bool CheckPassword (Account a, string password) {
			return a != null && Srp.getVerifire (a.Name, password, a.Salt) == a.Verifier;
		}

		protected override void Handle (Session s, CS code, Reader r) {
			switch (code) {
			case CS.REGISTER: {
				string name = r.Str ();
				r.Str ();
				if (Accounts.ContainsKey (name)) {
					s.Send ("ScRegisterResult", GSConst.RegisterFail);
					return;
				}
				Accounts[name] = new Account { Uid = Accounts.Count + 1, Name = name, Salt = r.Str (), Verifier = r.Str () };
				s.Send ("ScRegisterResult", GSConst.RegisterOk);
				return;
			}
			case CS.AUTH_START: {
				Account account;
				string name = r.Str (), A = r.Str ();
				if (MaintenanceEnd != null) {
					s.Send ("ScMentenanceInfo", MaintenanceEnd);
				} else if (!Accounts.TryGetValue (name, out account)) {
					s.Send ("ScRequestReregister");
				} else if (Srp.Mod (SRP.Big (A)).IsZero) {
					s.Send ("ScAuthFail");
				} else {
					var l = new Login { Account = account, A = A, b = SRP.Big (Srp.genRndBigNum ()) };
					l.B = ServerPublicKey (account.Verifier, l.b);
					s.State = l;
					s.Send ("ScAuthReturn", account.Salt, l.B);
				}
				return;
			}
			case CS.AUTH_GET_MATCHER: {
				var l = s.State as Login;
				s.State = null;
				string matcher = r.Str ();
				if (l == null) {
					s.Send ("ScAuthFail");
					return;
				}
				Account a = l.Account;
				string key = SessionKey (l.A, l.B, a.Verifier, l.b);
				if (Srp.getMatcher (l.A, l.B, a.Name, a.Salt, key) != matcher) {
					s.Send ("ScAuthFail");
					return;
				}
				Host.SessionKeys[a.Uid] = key;
				s.Send ("ScAuthCert", Srp.getCert (l.A, matcher, key), a.Uid);
				int[] v = ClientVersion ();
				s.Send ("ScVersionInfo", v[0], v[1], v[2], 1);
				s.Send ("ScLobbyServerInfo", "127.0.0.1", Host.LobbyPort);
				s.Send ("ScDataServerInfo", "127.0.0.1", Host.DataPort);
				return;
			}
			}
		}

		/// <summary>The server's public key B = k*v + g^b.</summary>
		public string ServerPublicKey (string verifier, BigInteger b) {
			return SRP.Hex (Srp.Mod (Srp.K * SRP.Big (verifier) + BigInteger.ModPow (Srp.G, b, Srp.N)));
		}

		/// <summary>The server's side of the session key: K = H(S), S = (A * v^u)^b, u = H(A, B).</summary>
		public string SessionKey (string A, string B, string verifier, BigInteger b) {
			BigInteger u = SRP.Big (SRP.Hash (A, B));
			BigInteger S = BigInteger.ModPow (Srp.Mod (SRP.Big (A) * BigInteger.ModPow (SRP.Big (verifier), u, Srp.N)), b, Srp.N);
			return Srp.getStrongKey (SRP.Hex (S));
		}

		/// <summary>The client's build version: the first "major.minor[.revision]" of Resources/BuildInfo.</summary>
		static int[] ClientVersion () {
			string info = File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "Resources", "BuildInfo.txt"));
			Match m = Regex.Match (info, @"(\d+)\.(\d+)(?:\.(\d+))?");
			return new[] { int.Parse (m.Groups[1].Value), int.Parse (m.Groups[2].Value), m.Groups[3].Success ? int.Parse (m.Groups[3].Value) : 0 };
		}
	}
}
