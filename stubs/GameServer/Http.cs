// Stand-in for the game's file server: plain HTTP GET of the files under www/. Text files
// (.xml, .txt) have their {AUTH_PORT}-style marks filled with the stand-in's ports.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer {
	class Http {
		readonly StandIn host;
		TcpListener listener;

		public Http (StandIn host) {
			this.host = host;
		}

		public int Port { get; private set; }

		public void Start (int port) {
			listener = new TcpListener (IPAddress.Loopback, port);
			listener.Start ();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			new Thread (() => {
				try {
					while (true) {
						var client = listener.AcceptTcpClient ();
						new Thread (() => Serve (client)) { IsBackground = true }.Start ();
					}
				} catch (Exception) {
				}
			}) { IsBackground = true }.Start ();
		}

		public void Stop () {
			listener.Stop ();
		}

		void Serve (TcpClient client) {
			using (client) {
				try {
					var stream = client.GetStream ();
					var reader = new StreamReader (stream, Encoding.ASCII);
					string request = reader.ReadLine () ?? "";
					while (!string.IsNullOrEmpty (reader.ReadLine ())) {
					}
					string[] parts = request.Split (' ');
					string path = parts.Length > 1 ? Uri.UnescapeDataString (parts[1].Split ('?')[0]).TrimStart ('/') : "";
					string file = Path.GetFullPath (Path.Combine (host.WwwRoot, path));
					byte[] body;
					string status = "200 OK";
					if (file.StartsWith (Path.GetFullPath (host.WwwRoot)) && File.Exists (file)) {
						body = File.ReadAllBytes (file);
						if (file.EndsWith (".xml") || file.EndsWith (".txt"))
							body = Encoding.UTF8.GetBytes (host.Fill (Encoding.UTF8.GetString (body)));
					} else {
						status = "404 Not Found";
						body = Encoding.ASCII.GetBytes ("not found");
					}
					byte[] head = Encoding.ASCII.GetBytes ("HTTP/1.0 " + status + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
					stream.Write (head, 0, head.Length);
					stream.Write (body, 0, body.Length);
				} catch (Exception) {
				}
			}
		}
	}
}
