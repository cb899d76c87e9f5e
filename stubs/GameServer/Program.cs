// Stand-in for the game's servers: the console entry. Argument: the base port (default 12000):
// HTTP on it, then auth, lobby, data, match and battle on the next five.
using System;

namespace GameServer {
	static class Program {
		static void Main (string[] args) {
			var standIn = new StandIn ();
			standIn.Start (args.Length > 0 ? int.Parse (args[0]) : 12000);
			Console.WriteLine ("stand-in servers on 127.0.0.1: http " + standIn.HttpPort + ", auth " + standIn.AuthPort + ", lobby " + standIn.LobbyPort
				+ ", data " + standIn.DataPort + ", match " + standIn.MatchPort + ", battle " + standIn.BattlePort + "; Ctrl+C ends");
			System.Threading.Thread.Sleep (System.Threading.Timeout.Infinite);
		}
	}
}
