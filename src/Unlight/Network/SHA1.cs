/*
 * Returns the 20-byte SHA-1 digest of a byte array by way of .NET.
 */
namespace Unlight.Network {
	public static class SHA1 {
		public static byte[] Hash (byte[] data) {
			return System.Security.Cryptography.SHA1.HashData (data);
		}
	}
}
