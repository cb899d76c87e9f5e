namespace Unlight.Network {
	/// <summary>
	/// Commands of the auth server: registration, the SRP login and keep-alive. Replies call the
	/// AuthServer method of the same name.
	/// </summary>
	public class AuthCommand : Command {
		public static readonly string[] ScHandlers = {
			"ScRegisterResult", "ScAuthReturn", "ScAuthCert", "ScAuthFail", "ScLobbyServerInfo", "ScVersionInfo",
			"ScRequestReregister", "ScKeepAlive", "ScDataServerInfo", "ScMentenanceInfo", "ScErrorNo"
		};

		public AuthCommand () {
			Register (() => AuthServer.Instance, ScHandlers);
		}

		public byte[] CsAuthStart (string name, string clientPublicKey) { return Build (CS.AUTH_START, name, clientPublicKey); }
		public byte[] CsRegister (string name, string unused, string salt, string verifier) { return Build (CS.REGISTER, name, unused, salt, verifier); }
		public byte[] CsKeepAlive () { return Build (CS.KEEP_ALIVE); }
		public byte[] CsAuthGetMatcher (string matcher) { return Build (CS.AUTH_GET_MATCHER, matcher); }
	}
}
