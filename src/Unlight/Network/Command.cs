using System;
using System.Collections.Generic;
using System.Reflection;

namespace Unlight.Network {
	/// <summary>
	/// Base of the command classes. Client to server: Int16 BE code, Int32 BE ints, strings as
	/// Int16 BE length + UTF-8, one byte for a byte or bool, int arrays as Int32 count + Int32s.
	/// Server to client: Int16 BE handler index into receiveCommands, then Int32 BE ints, strings
	/// as UInt32 BE length + UTF-8, int arrays as UInt32 count + Int32s, bools as one byte.
	/// </summary>
	public class Command {
		protected List<Action<byte[]>> receiveCommands = new List<Action<byte[]>> ();

		protected static byte[] Combine (params byte[][] parts) {
			int length = 0;
			foreach (var p in parts)
				length += p.Length;
			byte[] result = new byte[length];
			int offset = 0;
			foreach (var p in parts) {
				Buffer.BlockCopy (p, 0, result, offset, p.Length);
				offset += p.Length;
			}
			return result;
		}

		/// <summary>
		/// Strips each packet's Int16 code and hands the rest to the handler registered at that index.
		/// </summary>
		public void ReceiveCommand (List<byte[]> packets) {
			foreach (var packet in packets) {
				if (packet.Length < 2)
					continue;
				int code = (packet[0] << 8) | packet[1];
				byte[] payload = new byte[packet.Length - 2];
				Buffer.BlockCopy (packet, 2, payload, 0, payload.Length);
				if (code < receiveCommands.Count)
					receiveCommands[code] (payload);
				else
					Debugger.LogAlert ("unknown command", code, GetType ().Name);
			}
		}

		/// <summary>Builds a client-to-server packet: the code, then each argument in order.</summary>
		protected static byte[] Build (CS code, params object[] args) {
			var parts = new List<byte[]> { BigEndian (BitConverter.GetBytes ((Int16)code)) };
			foreach (var a in args) {
				if (a is string s) {
					byte[] b = UTF8.StringToByteArray (s);
					parts.Add (BigEndian (BitConverter.GetBytes ((Int16)b.Length)));
					parts.Add (b);
				} else if (a is int i) {
					parts.Add (BigEndian (BitConverter.GetBytes (i)));
				} else if (a is int[] arr) {
					parts.Add (BigEndian (BitConverter.GetBytes (arr.Length)));
					foreach (var v in arr)
						parts.Add (BigEndian (BitConverter.GetBytes (v)));
				} else if (a is bool f) {
					parts.Add (new byte[] { (byte)(f ? 1 : 0) });
				} else if (a is byte by) {
					parts.Add (new byte[] { by });
				} else {
					throw new ArgumentException ("cannot send " + a);
				}
			}
			return Combine (parts.ToArray ());
		}

		/// <summary>
		/// Registers one handler per name, in order: each reads its arguments from the payload by the
		/// named method's parameter types and calls that method on the object target() gives.
		/// </summary>
		protected void Register (Func<object> target, params string[] names) {
			foreach (var name in names) {
				receiveCommands.Add (ba => Dispatch (target (), name, ba));
			}
		}

		static void Dispatch (object target, string name, byte[] ba) {
			MethodInfo method = target.GetType ().GetMethod (name, BindingFlags.Public | BindingFlags.Instance);
			ParameterInfo[] ps = method.GetParameters ();
			object[] args = new object[ps.Length];
			int offset = 0;
			for (int i = 0; i < ps.Length; i++)
				args[i] = Read (ps[i].ParameterType, ba, ref offset);
			method.Invoke (target, args);
		}

		/// <summary>Reads one server-to-client value of the given type at offset and moves past it.</summary>
		protected static object Read (Type type, byte[] ba, ref int offset) {
			if (type == typeof (int)) {
				int v = ReadInt (ba, offset);
				offset += 4;
				return v;
			}
			if (type == typeof (bool)) {
				return ba[offset++] != 0;
			}
			if (type == typeof (string)) {
				int length = ReadInt (ba, offset);
				string s = UTF8.ByteArrayToString (ba, offset + 4, length);
				offset += 4 + length;
				return s;
			}
			if (type == typeof (int[])) {
				int count = ReadInt (ba, offset);
				offset += 4;
				int[] arr = new int[count];
				for (int i = 0; i < count; i++, offset += 4)
					arr[i] = ReadInt (ba, offset);
				return arr;
			}
			throw new ArgumentException ("cannot read " + type);
		}

		static int ReadInt (byte[] ba, int offset) {
			return (ba[offset] << 24) | (ba[offset + 1] << 16) | (ba[offset + 2] << 8) | ba[offset + 3];
		}

		static byte[] BigEndian (byte[] b) {
			if (BitConverter.IsLittleEndian)
				Array.Reverse (b);
			return b;
		}
	}
}
