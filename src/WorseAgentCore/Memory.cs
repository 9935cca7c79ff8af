using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using CustomPlugins;

namespace WorseAgentCore
{
	/// <summary>
	/// WorseAgent的内存保护：CWorseInt/CWorseFloat（可保存，只用k）与WorseInt/WorseFloat（本次运行的密钥）的编码，
	/// 按键保存的整数，登录摘要，回放缓存文件与旧回放地图的解码
	/// </summary>
	internal static class Memory
	{
		const int kStaticInt = 0x3C6EF372;
		const int kStaticFloat = 0x1B873593;
		static readonly int sSession = RandomNumberGenerator.GetInt32(1, int.MaxValue);
		static readonly Dictionary<string, int[]> sInts = new Dictionary<string, int[]>();

		#region ints by key
		static void SetInt(string key, int value)
		{
			int k = Random.Shared.Next(256);
			int z;
			int v = DynamicInt(k, value, out z);
			sInts[key] = new int[] { k, v, z };
		}

		static int GetInt(string key)
		{
			int[] e;
			return sInts.TryGetValue(key, out e) ? DynamicInt(e[0], e[1], e[2]) : 0;
		}

		static void ClearInt(string key)
		{
			sInts.Remove(key);
		}
		#endregion

		#region values: v = the encoded value, z = its check
		static int Mix(int k, int salt)
		{
			uint x = (uint)(k & 0xff) * 0x9E3779B1u ^ (uint)salt;
			x ^= x >> 16;
			x *= 0x85EBCA6Bu;
			return (int)(x ^ (x >> 13));
		}

		static int Check(int v, int salt)
		{
			uint x = (uint)(v ^ salt) * 0xC2B2AE35u;
			return (int)(x ^ (x >> 15));
		}

		static int Encode(int k, int value, int salt)
		{
			return (int)BitOperations.RotateLeft((uint)(value ^ Mix(k, salt)), k & 31);
		}

		static int Decode(int k, int v, int z, int salt, int checkSalt)
		{
			if (z != Check(v, checkSalt))
				throw new Exception("Invalid retrieve value");
			return (int)BitOperations.RotateRight((uint)v, k & 31) ^ Mix(k, salt);
		}

		static int StaticInt(int v)
		{
			return Check(v, kStaticInt);
		}

		static int StaticInt(int k, int value, out int z)
		{
			int v = Encode(k, value, kStaticInt);
			z = Check(v, kStaticInt);
			return v;
		}

		static int StaticInt(int k, int v, int z)
		{
			return Decode(k, v, z, kStaticInt, kStaticInt);
		}

		static int DynamicInt(int k, int value, out int z)
		{
			int v = Encode(k, value, sSession);
			z = Check(v, sSession);
			return v;
		}

		static int DynamicInt(int k, int v, int z)
		{
			return Decode(k, v, z, sSession, sSession);
		}

		static int StaticFloat(int k, int v)
		{
			return Check(v, kStaticFloat ^ k);
		}

		static int StaticFloat(int k, float value, out int z)
		{
			int v = Encode(k, BitConverter.SingleToInt32Bits(value), kStaticFloat);
			z = Check(v, kStaticFloat ^ k);
			return v;
		}

		static float StaticFloat(int k, int v, int z)
		{
			return BitConverter.Int32BitsToSingle(Decode(k, v, z, kStaticFloat, kStaticFloat ^ k));
		}

		static int DynamicFloat(int k, float value, out int z)
		{
			int v = Encode(k, BitConverter.SingleToInt32Bits(value), ~sSession);
			z = Check(v, ~sSession);
			return v;
		}

		static float DynamicFloat(int k, int v, int z)
		{
			return BitConverter.Int32BitsToSingle(Decode(k, v, z, ~sSession, ~sSession));
		}
		#endregion

		// 登录请求的摘要：device_id:site_id:version 的MD5
		static void AppendDigest(Hashtable ht)
		{
			string text = Convert.ToString(ht["device_id"], CultureInfo.InvariantCulture) + ":"
				+ Convert.ToString(ht["site_id"], CultureInfo.InvariantCulture) + ":"
				+ Convert.ToString(ht["version"], CultureInfo.InvariantCulture);
			ht["digest"] = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
		}

		// 旧回放的地图：Base64，按布局序号的密钥流异或后为JSON（建筑数组，或以建筑为值的对象）
		static ArrayList bdecode(string data, int index)
		{
			byte[] raw = Convert.FromBase64String(data);
			uint seed = 0x2F6Bu ^ (uint)index;
			for (int i = 0; i < raw.Length; i++)
			{
				seed = seed * 1103515245u + 12345u;
				raw[i] ^= (byte)(seed >> 16);
			}
			object o = Json.Decode(Encoding.UTF8.GetString(raw));
			ArrayList list = o as ArrayList;
			if (list != null)
				return list;
			Hashtable ht = o as Hashtable;
			if (ht == null)
				throw new InvalidDataException("Invalid build data");
			list = new ArrayList();
			foreach (DictionaryEntry e in ht)
			{
				Hashtable b = e.Value as Hashtable;
				if (b != null && b.ContainsKey("build_id"))
					list.Add(b);
			}
			return list;
		}

		// 回放缓存文件：mode 0/1 读，2/3 写；0/2 新回放，1/3 战报列表与旧回放；按guid加密
		static IDisposable getrwr(string path, int mode, byte[] guid)
		{
			byte[] key = new byte[guid == null || guid.Length == 0 ? 1 : guid.Length];
			for (int i = 0; i < key.Length; i++)
				key[i] = (byte)((guid == null || guid.Length == 0 ? 0xA5 : guid[i]) ^ (0x6D * (i + 1) + (mode & 1) * 0x33));
			if (mode < 2)
				return new BinaryReader(new CipherStream(File.OpenRead(path), key));
			return new BinaryWriter(new CipherStream(File.Create(path), key));
		}

		class CipherStream : Stream
		{
			readonly Stream mBase;
			readonly byte[] mKey;
			long mPos;

			public CipherStream(Stream s, byte[] key)
			{
				mBase = s;
				mKey = key;
			}

			public override bool CanRead { get { return mBase.CanRead; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return mBase.CanWrite; } }
			public override long Length { get { return mBase.Length; } }
			public override long Position { get { return mPos; } set { throw new NotSupportedException(); } }

			public override int Read(byte[] buffer, int offset, int count)
			{
				int n = mBase.Read(buffer, offset, count);
				for (int i = 0; i < n; i++)
					buffer[offset + i] ^= mKey[(mPos + i) % mKey.Length];
				mPos += n;
				return n;
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				byte[] b = new byte[count];
				for (int i = 0; i < count; i++)
					b[i] = (byte)(buffer[offset + i] ^ mKey[(mPos + i) % mKey.Length]);
				mBase.Write(b, 0, count);
				mPos += count;
			}

			public override void Flush()
			{
				mBase.Flush();
			}

			public override long Seek(long offset, SeekOrigin origin)
			{
				throw new NotSupportedException();
			}

			public override void SetLength(long value)
			{
				throw new NotSupportedException();
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing)
					mBase.Dispose();
				base.Dispose(disposing);
			}
		}
	}
}
