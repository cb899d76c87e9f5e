using System;
using System.Security.Cryptography;
using System.Text;

namespace Unlight.Hash {
	/// <summary>
	/// The session cipher: each packet body is XORed with a key stream of SHA-1 blocks over the
	/// session key and a block counter. Applying it twice gives the plain bytes back.
	/// </summary>
	public static class SessionCipher {
		public static byte[] Apply (byte[] data, string key) {
			byte[] keyBytes = Encoding.UTF8.GetBytes (key);
			byte[] result = new byte[data.Length];
			byte[] block = null;
			for (int i = 0; i < data.Length; i++) {
				if (i % SHA1.HashSizeInBytes == 0) {
					byte[] seed = new byte[keyBytes.Length + 4];
					Buffer.BlockCopy (keyBytes, 0, seed, 0, keyBytes.Length);
					BitConverter.GetBytes (i / SHA1.HashSizeInBytes).CopyTo (seed, keyBytes.Length);
					block = SHA1.HashData (seed);
				}
				result[i] = (byte)(data[i] ^ block[i % SHA1.HashSizeInBytes]);
			}
			return result;
		}
	}
}
