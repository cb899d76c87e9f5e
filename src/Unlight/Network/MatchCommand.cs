using System;
using System.Text;
using Unlight.Hash;
using UnityEngine;

namespace Unlight.Network {
	/// <summary>
	/// Integers go on the wire big-endian, so each one is reversed on little-endian hosts. Handlers
	/// are registered in the order below, and Command presumably dispatches by position, so that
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
		/// Layout: Int16 command, then Int16 length plus UTF-8 bytes for ok, then the same for the
		/// sign. Lengths over 32767 bytes wrap when cast to Int16.
		/// </summary>
		public byte[] CsLogin (string ok, string cryptedSign) {
			MainController.Instance.SetCommand("Match:CsLogin");
			byte[][] buff = new byte[3][];
			buff[0] = BitConverter.GetBytes ((Int16)CS.LOGIN);
			if (BitConverter.IsLittleEndian) {
				Array.Reverse (buff [0]);
			}
			byte[] isok = UTF8.StringToByteArray (ok);
			byte[] iok_size = BitConverter.GetBytes ((Int16)isok.Length);
			
			if (BitConverter.IsLittleEndian) {
				Array.Reverse (iok_size);
			}
			buff[1] = Combine (iok_size, isok);
			byte[] sign = UTF8.StringToByteArray (cryptedSign);
			byte[] sign_size = BitConverter.GetBytes ((Int16)sign.Length);
			
			if (BitConverter.IsLittleEndian) {
				Array.Reverse (sign_size);
			}
			buff[2] = Combine (sign_size, sign);
			return Combine (buff);
		}

		/// <summary>
		/// Sends CS.GET_AVATAR_INFO even though the method is named for stage info.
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

		/// <summary>
		/// matchType is cut down to a single byte, so only values from -128 to 255 survive.
		/// Reversing a one-byte array changes nothing.
		/// </summary>
		public byte[] CsMatchStart (int matchType, int supplyDeckId) {
			MainController.Instance.SetCommand("Match:CsMatchStart");
			byte[][] buff = new byte[3][];
			buff[0] = BitConverter.GetBytes ((Int16)CS.MATCHING_START);
			if (BitConverter.IsLittleEndian) {
				Array.Reverse (buff[0]);
			}
			buff[1] = new byte[] { (byte)(SByte)matchType };
			if (BitConverter.IsLittleEndian) {
				Array.Reverse (buff[1]);
			}
			buff[2] = BitConverter.GetBytes (supplyDeckId);
			if (BitConverter.IsLittleEndian) {
				Array.Reverse (buff[2]);
			}
			return Combine (buff);
		}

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
		/// Payload: UInt32 length and string, twice. Each Fits check covers the string and, where
		/// there is one, the next 4-byte length, so the copy that follows stays inside the buffer.
		/// </summary>
		void ScNegoCert (byte[] ba) {
			byte[] size = new byte[4];
			Buffer.BlockCopy (ba, 0, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			var isok_size = BitConverter.ToUInt32 (size, 0);
			// The extra 4 covers the cert_size field read right after isok.
			if (!Fits (ba, 4, (long)isok_size + 4))
				return;
			var isok = UTF8.ByteArrayToString (ba, 4, (int)isok_size);

			size = new byte[4];
			Buffer.BlockCopy (ba, 4 + (int)isok_size, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			var cert_size = BitConverter.ToUInt32 (size, 0);
			if (!Fits (ba, 4 + (int)isok_size + 4, cert_size))
				return;
			var cert = UTF8.ByteArrayToString (ba, 4 + (int)isok_size + 4, (int)cert_size);
			MatchServer.Instance.ScNegoCert (isok, cert);
		}

		void ScLoginCert (byte[] ba) {
			byte[] size = new byte[4];
			Buffer.BlockCopy (ba, 0, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			var ok_size = BitConverter.ToUInt32 (size, 0) ;
			if (!Fits (ba, 4, (long)ok_size + 4))
				return;
			var isok = UTF8.ByteArrayToString (ba, 4, (int)ok_size);

			size = new byte[4];
			Buffer.BlockCopy (ba, 4 + (int)ok_size, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			var sign = BitConverter.ToUInt32 (size, 0);
			if (!Fits (ba, 4 + (int)ok_size + 4, sign))
				return;
			string cert = UTF8.ByteArrayToString (ba, 4 + (int)ok_size + 4, (int)sign);
			MatchServer.Instance.ScLoginCert (isok, cert);
		}

		void ScLoginFail (byte[] ba) {
			MatchServer.Instance.ScLoginFail ();
		}

		/// <summary>
		/// Three fixed Int32s read with no length check, so a payload under 12 bytes makes
		/// BlockCopy throw.
		/// </summary>
		void ScStageInfo (byte[] ba) {
			byte[] size = new byte[4];
			Buffer.BlockCopy (ba, 0, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			int wave = BitConverter.ToInt32 (size, 0);

			size = new byte[4];
			Buffer.BlockCopy (ba, 4, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			int ability = BitConverter.ToInt32 (size, 0);
			size = new byte[4];
			Buffer.BlockCopy (ba, 8, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			int deck = BitConverter.ToInt32 (size, 0);
			MatchServer.Instance.ScStageInfo (wave, ability, deck);
		}

		/// <summary>
		/// The check covers the ip string plus the 4-byte port.
		/// </summary>
		void ScBattleServerInfo (byte[] ba) {
			byte[] size = new byte[4];
			Buffer.BlockCopy (ba, 0, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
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

		void ScMatchOk (byte[] ba) {
			byte[] size = new byte[4];
			Buffer.BlockCopy (ba, 0, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			Int32 battleNo = BitConverter.ToInt32 (size, 0);

			MatchServer.Instance.ScMatchOk (battleNo);
		}

		/// <summary>
		/// Layout: user length and string, money, point, deck count, then count Int32 deck ids. The
		/// first check covers everything up to and including the count.
		/// </summary>
		void ScRentoryInfo (byte[] ba) {
			byte[] size = new byte[4];
			Buffer.BlockCopy (ba, 0, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			Int32 i;
			var user_size = BitConverter.ToUInt32 (size, 0);
			if (!Fits (ba, 4, (long)user_size + 4 + 4 + 4))
				return;
			var user = UTF8.ByteArrayToString (ba, 4, (int)user_size);

			size = new byte[4];
			Buffer.BlockCopy (ba, 4 + (int)user_size, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			var money = BitConverter.ToInt32 (size, 0);

			size = new byte[4];
			Buffer.BlockCopy (ba, 4 + (int)user_size + 4, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			var point = BitConverter.ToInt32 (size, 0);

			size = new byte[4];
			Buffer.BlockCopy (ba, 4 + (int)user_size + 4 + 4, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			var num = (int)BitConverter.ToUInt32 (size, 0);
			// A count of 2^31 or more turns negative in the int cast and is rejected here. With
			// the multiplication done in long, num*4 cannot overflow.
			if (num < 0 || !Fits (ba, 4 + (int)user_size + 4 + 4 + 4, (long)num * 4))
				return;
			int[] decks = new int[num];

			size = new byte[4];
			// size is reused; every pass fills all 4 bytes before it is reversed, so nothing from
			// the previous pass is left over.
			for (i = 0; i < num; i++) {
				Buffer.BlockCopy (ba, 4 + (int)user_size + 4 + 4 + 4 + i * 4, size, 0, 4);
				if (BitConverter.IsLittleEndian)
					Array.Reverse (size);
				decks[i] = BitConverter.ToInt32 (size, 0);	
			}
			
			MatchServer.Instance.ScRentoryInfo (user, money, point, decks);
		}

		/// <summary>
		/// Layout: uid Int32, name length and name, ra Int32, crest length and crest.
		/// </summary>
		void ScOtherAvatarInfo (byte[] ba) {
			byte[] size = new byte[4];
			Buffer.BlockCopy (ba, 0, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			var other_uid = BitConverter.ToInt32 (size, 0);

			size = new byte[4];
			Buffer.BlockCopy (ba, 4, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			var name_size = BitConverter.ToUInt32 (size, 0);
			// Covers the name plus the ra and crest_size fields after it.
			if (!Fits (ba, 8, (long)name_size + 4 + 4))
				return;
			var user = UTF8.ByteArrayToString (ba, 8, (int)name_size);

			size = new byte[4];
			Buffer.BlockCopy (ba, 8  + (int)name_size, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			var ra = BitConverter.ToInt32 (size, 0);

			size = new byte[4];
			Buffer.BlockCopy (ba, 8  + (int)name_size + 4, size, 0, 4);
			if (BitConverter.IsLittleEndian)
				Array.Reverse (size);
			var crest_size = BitConverter.ToUInt32 (size, 0);
			if (!Fits (ba, 8  + (int)name_size + 4 + 4, crest_size))
				return;
			var crest = UTF8.ByteArrayToString (ba, 8  + (int)name_size + 4 + 4, (int)crest_size);
			MatchServer.Instance.ScOtherAvatarInfo (other_uid, user, ra, crest);
		}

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
		/// The sum is taken in long so offset + length cannot overflow int. A null buffer or a
		/// negative value fails.
		/// </summary>
		private static bool Fits (byte[] ba, int offset, long length) {
			return ba != null && offset >= 0 && length >= 0 && (long)offset + length <= ba.Length;
		}
	}
}
