/*
 * Converts between strings and UTF-8 bytes; a null string is encoded as an empty string instead of
 * throwing.
 */
namespace Unlight.Network {
	public static class UTF8 {
		public static byte[] StringToByteArray (string s) {
			return System.Text.Encoding.UTF8.GetBytes (s ?? string.Empty);
		}

		public static string ByteArrayToString (byte[] data, int offset, int length) {
			return System.Text.Encoding.UTF8.GetString (data, offset, length);
		}
	}
}
