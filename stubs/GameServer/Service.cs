// Stand-in for the game's servers: the TCP host shared by every service. Frames are an Int32 BE
// body length, a flag byte (1 = encrypted with the session key) and the body, as GSSocket sends.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Unlight.Network;

namespace GameServer {
	public abstract class Service {
		public StandIn Host;
		TcpListener listener;
		readonly List<Session> sessions = new List<Session> ();

		public abstract string Name { get; }
		/// <summary>The client's handler names in wire order (its command class's receive list).</summary>
		public abstract string[] Handlers { get; }
		public int Port { get; private set; }

		/// <summary>Called with each client packet, under Host.Lock.</summary>
		protected abstract void Handle (Session s, CS code, Reader r);

		protected virtual void Closed (Session s) {
		}

		public void Start (StandIn host, int port) {
			Host = host;
			listener = new TcpListener (IPAddress.Loopback, port);
			listener.Start ();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			new Thread (AcceptLoop) { IsBackground = true }.Start ();
		}

		public void Stop () {
			listener.Stop ();
			lock (sessions)
				foreach (var s in sessions.ToArray ())
					s.Close ();
		}

		void AcceptLoop () {
			try {
				while (true) {
					var session = new Session (this, listener.AcceptTcpClient ());
					lock (sessions)
						sessions.Add (session);
					new Thread (() => ReadLoop (session)) { IsBackground = true }.Start ();
				}
			} catch (SocketException) {
			} catch (ObjectDisposedException) {
			}
		}

		void ReadLoop (Session s) {
			try {
				byte[] body;
				bool crypted;
				while (s.Read (out body, out crypted)) {
					if (crypted)
						body = Unlight.Hash.SessionCipher.Apply (body, s.Key ?? string.Empty);
					var r = new Reader (body);
					var code = (CS)r.Short ();
					lock (Host.Lock) {
						try {
							if (!Common (s, code, r))
								Handle (s, code, r);
						} catch (Exception e) {
							Console.Error.WriteLine (Name + ": " + code + " failed: " + e.Message);
						}
					}
				}
			} catch (Exception) {
			}
			lock (sessions)
				sessions.Remove (s);
			lock (Host.Lock)
				Closed (s);
		}

		/// <summary>
		/// Negotiation and login, the same on every service but auth: the uid's session key from
		/// its auth login decrypts the login; the sign sent in ScNegoCert must come back in it.
		/// Replies are encrypted once the login is good.
		/// </summary>
		bool Common (Session s, CS code, Reader r) {
			switch (code) {
			case CS.NEGOTIATION:
				s.Uid = r.Int ();
				string key;
				Host.SessionKeys.TryGetValue (s.Uid, out key);
				s.Key = key;
				s.Sign = Guid.NewGuid ().ToString ("N");
				s.Send ("ScNegoCert", s.Sign, "ok");
				return true;
			case CS.LOGIN:
				r.Str ();
				if (s.Key == null || r.Str () != s.Sign) {
					s.Send ("ScLoginFail");
					return true;
				}
				s.LoggedIn = true;
				s.Send ("ScLoginCert", "login ok", s.Sign);
				LoggedIn (s);
				return true;
			case CS.KEEP_ALIVE:
				if (Array.IndexOf (Handlers, "ScKeepAlive") >= 0)
					s.Send ("ScKeepAlive");
				return true;
			case CS.LOGOUT:
				s.Close ();
				return true;
			}
			return false;
		}

		/// <summary>What a service sends right after a good login.</summary>
		protected virtual void LoggedIn (Session s) {
		}

		public int Index (string handler) {
			int i = Array.IndexOf (Handlers, handler);
			if (i < 0)
				throw new ArgumentException (Name + " has no handler " + handler);
			return i;
		}
	}

	/// <summary>One client connection.</summary>
	public class Session {
		readonly Service service;
		readonly TcpClient client;
		readonly NetworkStream stream;
		public int Uid;
		public string Key;
		public string Sign;
		public bool LoggedIn;
		/// <summary>Per-connection state a service keeps.</summary>
		public object State;

		public Session (Service service, TcpClient client) {
			this.service = service;
			this.client = client;
			client.NoDelay = true;
			stream = client.GetStream ();
		}

		/// <summary>Sends handler `name` of the client's command class with its arguments.</summary>
		public void Send (string name, params object[] args) {
			var w = new List<byte> ();
			int code = service.Index (name);
			w.Add ((byte)(code >> 8));
			w.Add ((byte)code);
			foreach (var a in args)
				Write (w, a);
			byte[] body = w.ToArray ();
			bool crypt = LoggedIn && Key != null;
			if (crypt)
				body = Unlight.Hash.SessionCipher.Apply (body, Key);
			byte[] frame = new byte[5 + body.Length];
			frame[0] = (byte)(body.Length >> 24);
			frame[1] = (byte)(body.Length >> 16);
			frame[2] = (byte)(body.Length >> 8);
			frame[3] = (byte)body.Length;
			frame[4] = (byte)(crypt ? 1 : 0);
			Buffer.BlockCopy (body, 0, frame, 5, body.Length);
			try {
				lock (this)
					stream.Write (frame, 0, frame.Length);
			} catch (Exception) {
			}
		}

		static void Write (List<byte> w, object a) {
			if (a is int i) {
				Int (w, i);
			} else if (a is string s) {
				byte[] b = System.Text.Encoding.UTF8.GetBytes (s);
				Int (w, b.Length);
				w.AddRange (b);
			} else if (a is int[] arr) {
				Int (w, arr.Length);
				foreach (var v in arr)
					Int (w, v);
			} else if (a is bool f) {
				w.Add ((byte)(f ? 1 : 0));
			} else if (a is byte by) {
				w.Add (by);
			} else {
				throw new ArgumentException ("cannot send " + a);
			}
		}

		static void Int (List<byte> w, int v) {
			w.Add ((byte)(v >> 24));
			w.Add ((byte)(v >> 16));
			w.Add ((byte)(v >> 8));
			w.Add ((byte)v);
		}

		internal bool Read (out byte[] body, out bool crypted) {
			body = null;
			crypted = false;
			byte[] head = new byte[5];
			if (!ReadFully (head))
				return false;
			body = new byte[(head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3]];
			crypted = head[4] == 1;
			return ReadFully (body);
		}

		bool ReadFully (byte[] buffer) {
			int read = 0;
			while (read < buffer.Length) {
				int n = stream.Read (buffer, read, buffer.Length - read);
				if (n <= 0)
					return false;
				read += n;
			}
			return true;
		}

		public void Close () {
			client.Close ();
		}
	}

	/// <summary>Reads a client packet: Int32 BE ints, Int16 BE length + UTF-8 strings, single bytes.</summary>
	public class Reader {
		readonly byte[] ba;
		int offset;

		public Reader (byte[] ba) {
			this.ba = ba;
		}

		public short Short () {
			short v = (short)((ba[offset] << 8) | ba[offset + 1]);
			offset += 2;
			return v;
		}

		public int Int () {
			int v = (ba[offset] << 24) | (ba[offset + 1] << 16) | (ba[offset + 2] << 8) | ba[offset + 3];
			offset += 4;
			return v;
		}

		public byte Byte () {
			return ba[offset++];
		}

		public string Str () {
			int length = (ushort)Short ();
			string s = System.Text.Encoding.UTF8.GetString (ba, offset, length);
			offset += length;
			return s;
		}

		public int[] Ints () {
			int[] arr = new int[Int ()];
			for (int i = 0; i < arr.Length; i++)
				arr[i] = Int ();
			return arr;
		}
	}
}
