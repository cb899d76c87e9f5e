// Stand-in for the game's servers: starts every service on loopback TCP ports and the HTTP file
// server for www/. State is kept in memory for as long as the process runs.
using System;
using System.Collections.Generic;
using System.IO;

namespace GameServer {
	public class StandIn {
		public readonly string WwwRoot;
		public readonly object Lock = new object ();
		/// <summary>Session key of each uid's last auth login; the other servers check against it.</summary>
		public readonly Dictionary<int, string> SessionKeys = new Dictionary<int, string> ();
		public readonly Dictionary<string, Service> Services = new Dictionary<string, Service> ();
		Http http;

		public StandIn (string wwwRoot = null) {
			WwwRoot = wwwRoot ?? Path.Combine (AppContext.BaseDirectory, "www");
		}

		public int HttpPort { get { return http.Port; } }
		public int AuthPort { get { return Services["auth"].Port; } }
		public int LobbyPort { get { return Services["lobby"].Port; } }
		public int DataPort { get { return Services["data"].Port; } }
		public int MatchPort { get { return Services["match"].Port; } }
		public int BattlePort { get { return Services["battle"].Port; } }

		public T Get<T> () where T : Service {
			foreach (var s in Services.Values)
				if (s is T t)
					return t;
			return null;
		}

		/// <summary>basePort 0 takes free ports; otherwise HTTP on basePort and the services on the next ones.</summary>
		public void Start (int basePort = 0) {
			foreach (var type in typeof (StandIn).Assembly.GetTypes ()) {
				if (!type.IsSubclassOf (typeof (Service)) || type.IsAbstract)
					continue;
				var service = (Service)Activator.CreateInstance (type);
				Services[service.Name] = service;
			}
			string[] names = { "auth", "lobby", "data", "match", "battle" };
			for (int i = 0; i < names.Length; i++)
				if (Services.ContainsKey (names[i]))
					Services[names[i]].Start (this, basePort == 0 ? 0 : basePort + 1 + i);
			http = new Http (this);
			http.Start (basePort);
		}

		/// <summary>The ports, for the {AUTH_PORT}-style marks in served text files.</summary>
		public string Fill (string text) {
			text = text.Replace ("{HTTP_PORT}", HttpPort.ToString ());
			foreach (var s in Services.Values)
				text = text.Replace ("{" + s.Name.ToUpperInvariant () + "_PORT}", s.Port.ToString ());
			return text;
		}

		public void Stop () {
			foreach (var s in Services.Values)
				s.Stop ();
			if (http != null)
				http.Stop ();
		}
	}
}
