using System;
using System.Globalization;
using System.Numerics;
using System.Security.Cryptography;

namespace Unlight.Network {
	/// <summary>
	/// SRP-6a password-verifier exchange over hex strings: modulus N, generator g and multiplier k
	/// as given. H is SHA-1 over the concatenated texts, as lowercase hex. The client keeps a
	/// random a and sends A = g^a; with the server's B = k*v + g^b, u = H(A B), x = H(s H(I ":" P)),
	/// both sides reach S = (B - k*g^x)^(a + u*x) = (A*v^u)^b, K = H(S),
	/// M = H(H(N) xor H(g), H(I), s, A, B, K) and the cert H(A, M, K).
	/// </summary>
	public class SRP {
		public readonly BigInteger N;
		public readonly BigInteger G;
		public readonly BigInteger K;

		public SRP (string modulusHex, int generator, string multiplierHex) {
			N = Big (modulusHex);
			G = generator;
			K = Big (multiplierHex);
		}

		/// <summary>256 random bits as 64 hex digits.</summary>
		public string genRndBigNum () {
			return Convert.ToHexString (RandomNumberGenerator.GetBytes (32)).ToLowerInvariant ();
		}

		public string GenSalt () {
			return Convert.ToHexString (RandomNumberGenerator.GetBytes (16)).ToLowerInvariant ();
		}

		/// <summary>A = g^a mod N.</summary>
		public string getClientPublicKey (string randomNum) {
			return Hex (BigInteger.ModPow (G, Big (randomNum), N));
		}

		/// <summary>x = H(salt, H(name ":" password)).</summary>
		public string getPrivateKey (string name, string password, string salt) {
			return Hash (salt, Hash (name + ":" + password));
		}

		/// <summary>v = g^x mod N; the server keeps it in place of the password.</summary>
		public string getVerifire (string name, string password, string salt) {
			return Hex (BigInteger.ModPow (G, Big (getPrivateKey (name, password, salt)), N));
		}

		/// <summary>S = (B - k*g^x)^(a + u*x) mod N, u = H(A, B).</summary>
		public string getSessionKey (string clientPublicKey, string serverPublicKey, string privateKey, string randomNum) {
			BigInteger x = Big (privateKey);
			BigInteger u = Big (Hash (clientPublicKey, serverPublicKey));
			BigInteger b = Mod (Big (serverPublicKey) - K * BigInteger.ModPow (G, x, N));
			return Hex (BigInteger.ModPow (b, Big (randomNum) + u * x, N));
		}

		/// <summary>K = H(S).</summary>
		public string getStrongKey (string sessionKey) {
			return Hash (sessionKey);
		}

		/// <summary>M = H(H(N) xor H(g), H(name), salt, A, B, K).</summary>
		public string getMatcher (string clientPublicKey, string serverPublicKey, string name, string salt, string strongSessionKey) {
			string ng = Hex (Big (Hash (Hex (N))) ^ Big (Hash (Hex (G))));
			return Hash (ng, Hash (name), salt, clientPublicKey, serverPublicKey, strongSessionKey);
		}

		/// <summary>The server's proof: H(A, M, K).</summary>
		public string getCert (string clientPublicKey, string matcher, string strongSessionKey) {
			return Hash (clientPublicKey, matcher, strongSessionKey);
		}

		public BigInteger Mod (BigInteger v) {
			v %= N;
			return v.Sign < 0 ? v + N : v;
		}

		public static string Hash (params string[] parts) {
			return Convert.ToHexString (SHA1.Hash (UTF8.StringToByteArray (string.Concat (parts)))).ToLowerInvariant ();
		}

		/// <summary>Non-negative value of a hex string.</summary>
		public static BigInteger Big (string hex) {
			return BigInteger.Parse ("0" + hex, NumberStyles.HexNumber);
		}

		/// <summary>Lowercase hex without leading zeros.</summary>
		public static string Hex (BigInteger v) {
			string s = v.ToString ("x").TrimStart ('0');
			return s.Length == 0 ? "0" : s;
		}
	}
}
