/*
 * Encodes the client's requests to the match server as byte frames and decodes its replies,
 * forwarding each decoded reply to the matching MatchServer.Instance method. Each outgoing frame
 * starts with a 2-byte command id, and request strings carry 2-byte length prefixes, while reply
 * strings and integers use 4-byte fields. Reply decoders that read length-prefixed strings check
 * each length with Fits and return on failure, so a truncated or oversized reply forwards nothing.
 */
using System;
using System.Text;
using Unlight.Hash;
using UnityEngine;

namespace Unlight.Network {
	/// <summary>
	/// Integers go on the wire big-endian, so each one is reversed on little-endian hosts. Handlers
	/// are registered in the order below, and Command dispatches by position, so that
	/// order has to match the server's numbering.
	/// </summary>
	public class MatchCommand : Command {
		public MatchCommand () { 
			receiveCommands.Add (ScNegoCert);
			receiveCommands.Add (ScLoginCert);
			receiveCommands.Add (ScLoginFail);
			receiveCommands.Add (ScStageInfo);
			receiveCommands.Add (ScBattleServerInfo);
			receiveCommands.Add (ScMatchOk);
			receiveCommands.Add (ScRentoryInfo);
			receiveCommands.Add (ScOtherAvatarInfo);
			receiveCommands.Add (ScErrorNo);
			receiveCommands.Add (ScKeepAlive);
		}

		/// <summary>
		/// The frame is the big-endian 2-byte command id, then uid as 4 big-endian bytes; uid 258
		/// becomes 00 00 01 02.
		/// </summary>
		public byte[] CsNegotiation (int uid) {
			MainController.Instance.SetCommand("Match:CsNegotiation");
			byte[][] buff = new byte[2][];
			buff[0] = BitConverter.GetBytes ((Int16)CS.NEGOTIATION);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(buff[0]);
			buff[1] = BitConverter.GetBytes (uid);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(buff[1]);
			return Combine (buff);
		}

		/// <summary>
		/// The frame is the command id, then ok and cryptedSign, each written as a 2-byte
		/// big-endian byte count followed by the bytes from UTF8.StringToByteArray. The count is of
		/// bytes, not characters.
		/// </summary>
		public byte[] CsLogin (string ok, string cryptedSign) {
			MainController.Instance.SetCommand("Match:CsLogin");
			byte[][] buff = new byte[3][];
			buff[0] = BitConverter.GetBytes ((Int16)CS.LOGIN);
			if (BitConverter.IsLittleEndian) {
				Array.Reverse (buff [0]);
			}
			byte[] ok_bytes = UTF8.StringToByteArray (ok);
			byte[] ok_size = BitConverter.GetBytes ((Int16)ok_bytes.Length);
			
			if (BitConverter.IsLittleEndian) {
				Array.Reverse (ok_size);
			}
			buff[1] = Combine (ok_size, ok_bytes);
			byte[] sign = UTF8.StringToByteArray (cryptedSign);
			byte[] sign_size = BitConverter.GetBytes ((Int16)sign.Length);
			
			if (BitConverter.IsLittleEndian) {
				Array.Reverse (sign_size);
			}
			buff[2] = Combine (sign_size, sign);
			return Combine (buff);
		}

		/// <summary>
		/// Sends only the 2-byte command id, with no payload.
		/// </summary>
		public byte[] CsGetStageInfo () {
			MainController.Instance.SetCommand("Match:CsGetStageInfo");
			byte[][] buff = new byte[1][];
			buff[0] = BitConverter.GetBytes ((Int16)CS.GET_AVATAR_INFO);
			if (BitConverter.IsLittleEndian) {
				Array.Reverse (buff[0]);
			}
			return Combine (buff);
		}

		public byte[] CsMatchStart (int matchType, int supplyDeckId) {
			MainController.Instance.SetCommand("Match:CsMatchStart");
			byte[][] buff = new byte[3][];
			buff[0] = BitConverter.GetBytes ((Int16)CS.MATCHING_START);
			if (BitConverter.IsLittleEndian) {
				Array.Reverse (buff[0]);
			}
			// matchType goes out as one byte, keeping only its low 8 bits (258 sends 0x02);
			// reversing a one-byte array leaves it unchanged.
			buff[1] = new byte[] { (byte)matchType };
			if (BitConverter.IsLittleEndian) {
				Array.Reverse (buff[1]);
			}
			buff[2] = BitConverter.GetBytes (supplyDeckId);
			if (BitConverter.IsLittleEndian) {
				Array.Reverse (buff[2]);
			}
			return Combine (buff);
		}

		/// <summary>
		/// Like CsKeepAlive and CsGetStageInfo, this is a bare 2-byte command id with no payload.
		/// </summary>
		public byte[] CsLogout () {
			MainController.Instance.SetCommand("Match:CsLogout");
			byte[][] buff = new byte[1][];
			buff[0] = BitConverter.GetBytes ((Int16)CS.LOGOUT);
			if (BitConverter.IsLittleEndian) {
				Array.Reverse (buff[0]);
			}
			return Combine (buff);
		}

		public byte[] CsKeepAlive () {
			MainController.Instance.SetCommand("Match:CsKeepAlive");
			byte[][] buff = new byte[1][];
			buff[0] = BitConverter.GetBytes ((Int16)CS.KEEP_ALIVE);
			if (BitConverter.IsLittleEndian) {
				Array.Reverse (buff[0]);
			}
			return Combine (buff);
		}

		/// <summary>
		/// Reads the sign length, the sign, the ok length and then ok, in that order, and hands
		/// them on as (cryptedSign, ok). For example, with a 20-byte ba and sign_size 8, the first
		/// check needs 4+8+4=16 ≤ 20, which leaves room for an ok of at most 4 bytes.
		/// </summary>
		void ScNegoCert (byte[] ba) {
			byte[] size = new byte[4];
			Buffer.BlockCopy (ba, 0, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			var sign_size = BitConverter.ToUInt32 (size, 0);
			// The extra 4 covers the ok_size field read right after cryptedSign.
			if (!Fits (ba, 4, (long)sign_size + 4))
				return;
			// Once Fits has passed, sign_size is no larger than ba.Length, so the int cast keeps
			// its value.
			var cryptedSign = UTF8.ByteArrayToString (ba, 4, (int)sign_size);

			size = new byte[4];
			Buffer.BlockCopy (ba, 4 + (int)sign_size, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			var ok_size = BitConverter.ToUInt32 (size, 0);
			if (!Fits (ba, 4 + (int)sign_size + 4, ok_size))
				return;
			// ok starts just after its length field, at 8 + sign_size.
			var ok = UTF8.ByteArrayToString (ba, 4 + (int)sign_size + 4, (int)ok_size);
			MatchServer.Instance.ScNegoCert (cryptedSign, ok);
		}

		/// <summary>
		/// Uses the same two-string layout as ScNegoCert: msg length and msg, then key length and
		/// key. If either check fails, the reply is dropped.
		/// </summary>
		void ScLoginCert (byte[] ba) {
			byte[] size = new byte[4];
			Buffer.BlockCopy (ba, 0, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			var msg_size = BitConverter.ToUInt32 (size, 0) ;
			if (!Fits (ba, 4, (long)msg_size + 4))
				return;
			var msg = UTF8.ByteArrayToString (ba, 4, (int)msg_size);

			size = new byte[4];
			Buffer.BlockCopy (ba, 4 + (int)msg_size, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			var key_size = BitConverter.ToUInt32 (size, 0);
			if (!Fits (ba, 4 + (int)msg_size + 4, key_size))
				return;
			string key = UTF8.ByteArrayToString (ba, 4 + (int)msg_size + 4, (int)key_size);
			MatchServer.Instance.ScLoginCert (msg, key);
		}

		/// <summary>
		/// The payload is not read; any bytes in it are ignored.
		/// </summary>
		void ScLoginFail (byte[] ba) {
			MatchServer.Instance.ScLoginFail ();
		}

		/// <summary>
		/// Reads three big-endian Int32 stage ids at offsets 0, 4 and 8: rank, casual, then event.
		/// </summary>
		void ScStageInfo (byte[] ba) {
			byte[] size = new byte[4];
			Buffer.BlockCopy (ba, 0, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			int rankMatchStageId = BitConverter.ToInt32 (size, 0);

			size = new byte[4];
			Buffer.BlockCopy (ba, 4, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			int casualMatchStageId = BitConverter.ToInt32 (size, 0);
			size = new byte[4];
			Buffer.BlockCopy (ba, 8, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			int eventMatchStageId = BitConverter.ToInt32 (size, 0);
			MatchServer.Instance.ScStageInfo (rankMatchStageId, casualMatchStageId, eventMatchStageId);
		}

		void ScBattleServerInfo (byte[] ba) {
			byte[] size = new byte[4];
			Buffer.BlockCopy (ba, 0, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			// The check that follows also covers the 4-byte port after the ip string, so reading
			// the port needs no separate check.
			var ip_size = BitConverter.ToUInt32 (size, 0);
			if (!Fits (ba, 4, (long)ip_size + 4))
				return;
			var ip = UTF8.ByteArrayToString (ba, 4, (int)ip_size);

			size = new byte[4];
			Buffer.BlockCopy (ba, 4 + (int)ip_size, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			var port = BitConverter.ToInt32 (size, 0);
			
			MatchServer.Instance.ScBattleServerInfo (ip, port);
		}

		/// <summary>
		/// Only the first 4 bytes are read; anything after them is ignored.
		/// </summary>
		void ScMatchOk (byte[] ba) {
			byte[] size = new byte[4];
			Buffer.BlockCopy (ba, 0, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			Int32 matchRoomId = BitConverter.ToInt32 (size, 0);

			MatchServer.Instance.ScMatchOk (matchRoomId);
		}

		/// <summary>
		/// Layout: host length and string, port, matchRoomId, avatar count, then count Int32 avatar ids. The
		/// first check covers everything up to and including the count.
		/// </summary>
		void ScRentoryInfo (byte[] ba) {
			byte[] size = new byte[4];
			Buffer.BlockCopy (ba, 0, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			Int32 i;
			var host_size = BitConverter.ToUInt32 (size, 0);
			if (!Fits (ba, 4, (long)host_size + 4 + 4 + 4))
				return;
			var host = UTF8.ByteArrayToString (ba, 4, (int)host_size);

			size = new byte[4];
			Buffer.BlockCopy (ba, 4 + (int)host_size, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			var port = BitConverter.ToInt32 (size, 0);

			size = new byte[4];
			Buffer.BlockCopy (ba, 4 + (int)host_size + 4, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			var matchRoomId = BitConverter.ToInt32 (size, 0);

			size = new byte[4];
			Buffer.BlockCopy (ba, 4 + (int)host_size + 4 + 4, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			var count = (int)BitConverter.ToUInt32 (size, 0);
			// A count of 2^31 or more turns negative in the int cast and is rejected here. With
			// the multiplication done in long, count*4 cannot overflow.
			if (count < 0 || !Fits (ba, 4 + (int)host_size + 4 + 4 + 4, (long)count * 4))
				return;
			int[] avatarIds = new int[count];

			// One 4-byte buffer serves every id; BlockCopy overwrites all of it before each
			// reverse, so no bytes carry over.
			size = new byte[4];
			for (i = 0; i < count; i++) {
				// With host_size 9, port is at 13, matchRoomId at 17, count at 21, and the ids
				// start at 25. So count 2 needs ba to be at least 33 bytes, and id i is read at 25
				// + 4i.
				Buffer.BlockCopy (ba, 4 + (int)host_size + 4 + 4 + 4 + i * 4, size, 0, 4);
				if (BitConverter.IsLittleEndian)
					Array.Reverse (size);
				avatarIds[i] = BitConverter.ToInt32 (size, 0);	
			}
			
			MatchServer.Instance.ScRentoryInfo (host, port, matchRoomId, avatarIds);
		}

		/// <summary>
		/// Layout: id Int32, name length and name, level Int32, partsSet length and partsSet.
		/// </summary>
		void ScOtherAvatarInfo (byte[] ba) {
			byte[] size = new byte[4];
			Buffer.BlockCopy (ba, 0, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			var id = BitConverter.ToInt32 (size, 0);

			size = new byte[4];
			Buffer.BlockCopy (ba, 4, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			var name_size = BitConverter.ToUInt32 (size, 0);
			// Covers the name plus the level and parts_size fields after it.
			if (!Fits (ba, 8, (long)name_size + 4 + 4))
				return;
			var name = UTF8.ByteArrayToString (ba, 8, (int)name_size);

			size = new byte[4];
			// With name_size 5, the name is bytes 8 to 12, level is at 13, parts_size at 17, and
			// partsSet starts at 21.
			Buffer.BlockCopy (ba, 8  + (int)name_size, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			var level = BitConverter.ToInt32 (size, 0);

			size = new byte[4];
			Buffer.BlockCopy (ba, 8  + (int)name_size + 4, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			var parts_size = BitConverter.ToUInt32 (size, 0);
			if (!Fits (ba, 8  + (int)name_size + 4 + 4, parts_size))
				return;
			// partsSet is forwarded as a decoded string; it is not parsed here.
			var partsSet = UTF8.ByteArrayToString (ba, 8  + (int)name_size + 4 + 4, (int)parts_size);
			MatchServer.Instance.ScOtherAvatarInfo (id, name, level, partsSet);
		}

		/// <summary>
		/// Forwards the first 4 bytes as a signed big-endian code without checking its range.
		/// </summary>
		void ScErrorNo (byte[] ba) {
			byte[] size = new byte[4];
			Buffer.BlockCopy (ba, 0, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			Int32 error = BitConverter.ToInt32 (size, 0);
			MatchServer.Instance.ScErrorNo (error);
		}

		void ScKeepAlive (byte[] ba) {
			MatchServer.Instance.ScKeepAlive ();
		}

		/// <summary>
		/// True only when ba is non-null and the range of length bytes starting at offset lies
		/// inside it. The sum is done in long, so large lengths cannot wrap. With a 10-byte ba,
		/// offset 4 allows length 6 but not 7, and a negative offset or length returns false.
		/// </summary>
		private static bool Fits (byte[] ba, int offset, long length) {
			return ba != null && offset >= 0 && length >= 0 && (long)offset + length <= ba.Length;
		}
	}
}
