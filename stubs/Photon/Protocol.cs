// Stand-in for Photon's wire protocol, shared by the client stand-in (PhotonPeer) and the game server stand-in's chat
// socket (compiled into both). Over TCP, one frame is: int32 length (little-endian) of the rest, then kind (byte),
// code (byte), return code (int16), count (byte) and that many parameters: key (byte), type tag (byte), value.
// Values: null, bool, byte, short, int, long, string (UTF-8, int32 length), byte[], int[], string[] (int32 count first).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ExitGames.Client.Photon
{
	internal class Frame
	{
		// kinds: Init (client: application name; server: the accept), Operation request, operation Response, Event,
		// Ping (client time echoed by the server), Close (the server closes; code: 0 server, 1 logic, 2 user limit)
		public const byte Init = 1, Operation = 2, Response = 3, Event = 4, Ping = 5, Close = 6;

		public byte Kind;
		public byte Code;
		public short Return;
		public Dictionary<byte, object> Parameters;

		public Frame(byte kind, byte code, short ret = 0, Dictionary<byte, object> parameters = null)
		{
			Kind = kind;
			Code = code;
			Return = ret;
			Parameters = parameters;
		}

		public byte[] ToBytes()
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms, Encoding.UTF8);
			w.Write(0);
			w.Write(Kind);
			w.Write(Code);
			w.Write(Return);
			w.Write((byte)(Parameters == null ? 0 : Parameters.Count));
			if (Parameters != null)
			{
				foreach (KeyValuePair<byte, object> kv in Parameters)
				{
					w.Write(kv.Key);
					WriteValue(w, kv.Value);
				}
			}
			w.Seek(0, SeekOrigin.Begin);
			w.Write((int)ms.Length - 4);
			return ms.ToArray();
		}

		// the next frame of the stream; null when the other side has closed it
		public static Frame Read(Stream s)
		{
			byte[] head = new byte[4];
			if (!Fill(s, head))
				return null;
			byte[] body = new byte[BitConverter.ToInt32(head, 0)];
			if (!Fill(s, body))
				return null;
			BinaryReader r = new BinaryReader(new MemoryStream(body), Encoding.UTF8);
			Frame f = new Frame(r.ReadByte(), r.ReadByte(), r.ReadInt16());
			int count = r.ReadByte();
			if (count > 0)
				f.Parameters = new Dictionary<byte, object>();
			for (int i = 0; i < count; i++)
			{
				byte key = r.ReadByte();
				f.Parameters[key] = ReadValue(r);
			}
			return f;
		}

		static bool Fill(Stream s, byte[] buffer)
		{
			for (int n = 0, got; n < buffer.Length; n += got)
			{
				got = s.Read(buffer, n, buffer.Length - n);
				if (got <= 0)
					return false;
			}
			return true;
		}

		static void WriteValue(BinaryWriter w, object v)
		{
			switch (v)
			{
				case null: w.Write((byte)0); break;
				case bool b: w.Write((byte)1); w.Write(b); break;
				case byte b: w.Write((byte)2); w.Write(b); break;
				case short n: w.Write((byte)3); w.Write(n); break;
				case int n: w.Write((byte)4); w.Write(n); break;
				case long n: w.Write((byte)5); w.Write(n); break;
				case string t: w.Write((byte)6); WriteBytes(w, Encoding.UTF8.GetBytes(t)); break;
				case byte[] a: w.Write((byte)7); WriteBytes(w, a); break;
				case int[] a:
					w.Write((byte)8);
					w.Write(a.Length);
					foreach (int n in a)
						w.Write(n);
					break;
				case string[] a:
					w.Write((byte)9);
					w.Write(a.Length);
					foreach (string t in a)
						WriteBytes(w, Encoding.UTF8.GetBytes(t ?? ""));
					break;
				default:
					throw new ArgumentException("Photon cannot send a " + v.GetType().Name);
			}
		}

		static void WriteBytes(BinaryWriter w, byte[] a)
		{
			w.Write(a.Length);
			w.Write(a);
		}

		static object ReadValue(BinaryReader r)
		{
			switch (r.ReadByte())
			{
				case 1: return r.ReadBoolean();
				case 2: return r.ReadByte();
				case 3: return r.ReadInt16();
				case 4: return r.ReadInt32();
				case 5: return r.ReadInt64();
				case 6: return Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32()));
				case 7: return r.ReadBytes(r.ReadInt32());
				case 8:
					int[] ints = new int[r.ReadInt32()];
					for (int i = 0; i < ints.Length; i++)
						ints[i] = r.ReadInt32();
					return ints;
				case 9:
					string[] texts = new string[r.ReadInt32()];
					for (int i = 0; i < texts.Length; i++)
						texts[i] = Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32()));
					return texts;
			}
			return null;
		}
	}
}
