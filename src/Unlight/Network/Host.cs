/*
 * Wraps one GSSocket per connection. Init records the address, the port and the Command that
 * parses replies, then opens the socket. Batches the socket receives go to that Command's
 * ReceiveCommand. Sends and Close do nothing while the socket is missing or not connected.
 */
using System;
using System.Collections.Generic;

namespace Unlight.Network {
	public class Host {
		GSSocket socket;
		string sessionKey;
		Command command;
		System.Action closeHandler;
		/// <summary>
		/// Defaults used only until Init replaces them.
		/// </summary>
		int port = 13001;
		string address = "127.0.0.1";
		const float RECONECT_TIME = 180f;
		const float HEAET_BEAT_TIME = 60f;

		public Host () {
		}
		
		public void Init (string address, int port, Command command) {
			this.address = address;
			this.port = port;
			this.command = command;
			createSocket ();
			UnityEngine.Debug.Log ("Host:INIT!!!!!!!!!!!!"+command.ToString());
		}

		void createSocket(){
			try {
				Debugger.LogRed("address", address , "port", port);
				// Detaches the old socket's handlers before it is replaced, so it stops feeding
				// this host.
				if (socket != null) {
					socket.receiveEventFunc = null;
					socket.SetCloseEventAction (null);
				}
				socket = new GSSocket ();
				socket.HostConnect (address, port);
				socket.receiveEventFunc = GetDataHandler;
			} catch (Exception e) {
				UnityEngine.Debug.Log ("Host:SocketError" + e.Message);
			}
		}

		/// <summary>
		/// Call only after Init; before that, socket is null.
		/// </summary>
		public void EnableCloseAction () {
			socket.SetCloseEventAction (GetClose);
		}

		public bool Connected {
			get {
				if (socket != null) {
					return socket.Connected;
				} else {
					return false;
				}
			}
		}
		
		void GetDataHandler (List<byte[]> list) {
			command.ReceiveCommand (list);
		}
		
		public void SendCommand (byte[] data) {
			if (socket != null && socket.Connected)
				socket.Send (data);
		}

		public void SendCommandWithoutCrypt (byte[] data) {
			if (socket != null && socket.Connected)
				socket.SendWithoutCrypt (data);
		}

		public void Close () {
			if (socket != null && socket.Connected) {
				socket.Close ();
			}
		}

		public void SetSession(string key){
			socket.SetSessionKey(key);
		}

		public void SetCloseHandler (Action handler) {
			closeHandler = handler;
		}

		public void GetClose () {
			Debugger.Log ();
			closeHandler ();
		}
	}
}
