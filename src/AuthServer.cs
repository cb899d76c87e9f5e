/*
 * Runs the client half of an SRP-style login. AuthStart sends the name and a client public key.
 * ScAuthReturn derives a session key and a matcher from the server's salt and key plus the stored
 * password. ScAuthCert accepts the server only if its certificate matches one computed locally.
 * The handshake values sit in instance fields, so these three steps must run in that order. The
 * other Sc handlers update Player or pass addresses on to the lobby and data servers.
 */
using UnityEngine;
using System;
using Unlight;
using Unlight.Network;
using NGettext;
using Unlight.Models;

public class AuthServer : Server {
		private static SRP srp = new SRP("115b8b692e0e045692cf280b436735c77a5a9e8a9e7ed56c965f87db5b2a2ece3", 2, "6a");
	private static AuthServer mInstance;
	protected Unlight.Network.AuthCommand command;
	/// <summary>
	/// Handshake state written by AuthStart and ScAuthReturn and read by ScAuthCert; starting again
	/// overwrites it.
	/// </summary>
	string clientPublicKey;
	string serverPublicKey;
	string clientSalt;
	string serverSalt;
	string randomNum;
	string privateKey;
	string matcher;
	string strongSessionKey;	
	/// <summary>
	/// The escaped slashes print a literal '/' whatever the culture's date separator is.
	/// </summary>
	const string DateFormat = "yyyy\\/MM\\/dd HH: mm";

	protected AuthServer () {
		serverName = "Auth";
		// The base Server and this class share the same AuthCommand object.
		base.command = command = new Unlight.Network.AuthCommand ();
		Debug.Log ("Create Server GameObject instance.");
	}

	public static AuthServer Instance {
		get {
			if (mInstance == null) {
				mInstance = new AuthServer ();
			}
			return mInstance;
		}
	}
	
	public void AuthStart () {
		Debug.Log ("AuthServer:AuthStart");
		randomNum = srp.genRndBigNum ();
		clientPublicKey = srp.getClientPublicKey (randomNum);
		host.SendCommand (command.CsAuthStart (Player.Instance.Name, clientPublicKey));
	}

	public void Connect (string address ,int port) {
		host.Init (address, port, command);
	}

	public void Register(string name){
		clientSalt = srp.GenSalt();
		Debug.Log ("AuthServer:Registor");
		host.SendCommand (command.CsRegister(name,  string.Empty , clientSalt, srp.getVerifire(Player.Instance.Name, Player.Instance.Password, clientSalt)));
	}

	public void CsKeepAlive(){
		host.SendCommand(command.CsKeepAlive());
	}

	public void ScRegisterResult (int result) {
		if(result == GSConst.RegisterOk){
			Debug.Log ("AuthServer: registor OK"); 
			Player.Instance.SetState (PlayerState.Registered);
		}else{
			Debug.Log ("AuthServer: registor FAIL");
		}
	}

	public void ScAuthReturn (string salt, string serverKey) {
		serverSalt = salt;
		serverPublicKey = serverKey;
		privateKey = srp.getPrivateKey (Player.Instance.Name, Player.Instance.Password, serverSalt);
		// Needs randomNum and clientPublicKey from AuthStart; before AuthStart runs, both fields
		// are still null.
		strongSessionKey = srp.getStrongKey (srp.getSessionKey (clientPublicKey, serverPublicKey, privateKey, randomNum));
		matcher = srp.getMatcher (clientPublicKey, serverPublicKey, Player.Instance.Name, salt, strongSessionKey);
		host.SendCommand (command.CsAuthGetMatcher (matcher));
	}

	public void ScAuthCert (string cert, int uid) {
		// On a mismatch this only logs: the player is not logged in and nothing further is sent.
		if(srp.getCert (clientPublicKey, matcher, strongSessionKey) == cert){
			Debug.Log ("AuthServer: Auth OK!");
			Player.Instance.LoginSuccess (uid, strongSessionKey);
		}else{
			Debug.Log ("AuthServer: Invalid Server");
		}
	}
	
	public void ScAuthFail () {
		Debug.Log ("AuthServer: cert fail"); 
	}

	public void ScLobbyServerInfo (string ip, int port) {
		Debug.Log ("AuthServer: Lobby Server info" + ip + " : " + port);
		LobbyServer.Instance.Connect (ip, port);
	}
 
	public void ScVersionInfo (int clientMajorVersion, int clientMinorVersion, int clientRevisionVersion, int binDataVersion) {
		Debugger.LogRed("AuthServer: ScVersionInfo", clientMajorVersion, clientMinorVersion, clientRevisionVersion, binDataVersion);
		Player.Instance.SetVersionInfo (clientMajorVersion, clientMinorVersion, clientRevisionVersion, binDataVersion);
	}
	
	public void ScRequestReregister () {
		Debug.Log ("AuthServer: RequestReregister"); 
		Player.Instance.SetState (PlayerState.NonRegistered);
	}
	
	public void ScKeepAlive () {
		Debug.Log ("AuthServer: Keep Alive"); 
	}

	/// <summary>
	/// The host parameter hides the inherited host field inside this method.
	/// </summary>
	public void ScDataServerInfo ( string host, int port) {
		Debug.Log ("AuthServer: data server info" + host + " : "+ port);
		DataServer.Instance.Connect (host, port);
	}


	public void CsAvatarReregister (string name) {
	}
	
	public void ScMentenanceInfo (string endTime) {
		Debugger.LogAlert ();
		DateTime time;
		// If parsing fails, time keeps default(DateTime), and that value is what the message
		// shows.
		DateTime.TryParse(endTime.Replace("UTC", string.Empty), null,  System.Globalization.DateTimeStyles.AssumeUniversal, out time);
		string msg = string.Format(ConstPhrase.MaintenanceInfo, time.ToString(DateFormat));
		// The alert is queued on MainController rather than shown here; dismissing it quits the
		// application.
		MainController.Instance.Commands += () => {
			Alerter.Instance.Show(msg,  Application.Quit);
		};
	}





}
