using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using Unlight.Hash;

namespace Unlight.Network {
	/// <summary>
	/// TCP link to one server. Each packet goes out as an Int32 BE body length, one flag byte
	/// (1 when the body is encrypted with the session key) and the body. A background thread reads
	/// whole packets; Dispatch, called once a frame on the main thread, decrypts them and hands them
	/// and the close event on, so handlers never run on the reader thread.
	/// </summary>
	public class GSSocket {
		static readonly List<GSSocket> sockets = new List<GSSocket> ();

		public Action<List<byte[]>> receiveEventFunc;
		Action closeEventAction;
		TcpClient client;
		NetworkStream stream;
		string sessionKey;
		readonly List<KeyValuePair<byte[], bool>> received = new List<KeyValuePair<byte[], bool>> ();
		volatile bool closed;
		bool closeReported;

		public void HostConnect (string address, int port) {
			client = new TcpClient ();
			client.NoDelay = true;
			client.Connect (address, port);
			stream = client.GetStream ();
			lock (sockets)
				sockets.Add (this);
			new Thread (ReadLoop) { IsBackground = true }.Start ();
		}

		public bool Connected {
			get { return client != null && client.Connected && !closed; }
		}

		public void SetSessionKey (string key) {
			sessionKey = key;
		}

		public void SetCloseEventAction (Action action) {
			closeEventAction = action;
		}

		public void Send (byte[] data) {
			if (string.IsNullOrEmpty (sessionKey))
				Write (data, false);
			else
				Write (SessionCipher.Apply (data, sessionKey), true);
		}

		public void SendWithoutCrypt (byte[] data) {
			Write (data, false);
		}

		/// <summary>A close asked for here is not reported to the close action, and what is still unread is dropped.</summary>
		public void Close () {
			closeReported = true;
			closed = true;
			client.Close ();
		}

		void Write (byte[] body, bool crypted) {
			byte[] frame = new byte[5 + body.Length];
			frame[0] = (byte)(body.Length >> 24);
			frame[1] = (byte)(body.Length >> 16);
			frame[2] = (byte)(body.Length >> 8);
			frame[3] = (byte)body.Length;
			frame[4] = (byte)(crypted ? 1 : 0);
			Buffer.BlockCopy (body, 0, frame, 5, body.Length);
			try {
				lock (this)
					stream.Write (frame, 0, frame.Length);
			} catch (Exception e) {
				UnityEngine.Debug.Log ("GSSocket:SendError " + e.Message);
				closed = true;
			}
		}

		void ReadLoop () {
			try {
				byte[] head = new byte[5];
				while (ReadFully (head)) {
					int length = (head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3];
					byte[] body = new byte[length];
					if (!ReadFully (body))
						break;
					lock (received)
						received.Add (new KeyValuePair<byte[], bool> (body, head[4] == 1));
				}
			} catch (Exception) {
			}
			closed = true;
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

		/// <summary>Main thread, once a frame: delivers what each socket received, then its close.</summary>
		public static void Dispatch () {
			GSSocket[] all;
			lock (sockets)
				all = sockets.ToArray ();
			foreach (var s in all) {
				var batch = new List<byte[]> ();
				lock (s.received) {
					foreach (var p in s.received)
						batch.Add (p.Value ? SessionCipher.Apply (p.Key, s.sessionKey ?? string.Empty) : p.Key);
					s.received.Clear ();
				}
				if (batch.Count > 0 && s.receiveEventFunc != null && !s.closeReported)
					s.receiveEventFunc (batch);
				if (s.closed) {
					lock (sockets)
						sockets.Remove (s);
					if (!s.closeReported) {
						s.closeReported = true;
						if (s.closeEventAction != null)
							s.closeEventAction ();
					}
				}
			}
		}
	}
}
