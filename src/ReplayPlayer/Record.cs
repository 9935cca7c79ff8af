/*
 * Holds one battle-report summary and converts it to and from a compact little-endian binary form
 * with BinaryWriter and BinaryReader. Record.Serialize writes the fixed header fields, then the
 * army list, then two Player blocks (Opponent first, then the optional second player), then a
 * trailing extension length. Record.Deserialize reads them back in the same order, so the two
 * methods must change together. Player and Union start with a mask byte so that absent parts take
 * no space, and Flag packs several booleans and a small star count into one byte.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace ValvaTix.Replay
{
	public class Record
	{
		public class Union
		{
			public byte[] ID;
			public string Name = string.Empty;
			public int Banner;
		}

		public class Player
		{
			public byte[] ID;
			public string Name = string.Empty;
			public EFObjectID Head;
			public int AP;
			public int APChange;
			private Union _Union;

			public bool HasUnion { get { return _Union != null; } }

			/// <summary>
			/// Reading this property creates an empty Union when none exists, so afterwards
			/// HasUnion is true and Serialize writes a union block.
			/// </summary>
			public Union Union
			{
				get
				{
					if (_Union == null)
					{
						_Union = new Union();
					}
					return _Union;
				}
			}

			/// <summary>
			/// A guild fills the union, or reuses the existing one. No guild drops the union
			/// entirely, so Serialize then sets no union bits.
			/// </summary>
			public void InitUnion(GuildInfoData data)
			{
				if (data.HasGuild)
				{
					if (_Union == null)
					{
						_Union = new Union();
					}
					_Union.ID = Manager.GUID_S2BA(data.GuildID);
					_Union.Name = data.GuildName;
					_Union.Banner = data.BannerId;
				}
				else
				{
					_Union = null;
				}
			}

			public void Serialize(BinaryWriter writer)
			{
				// Bit 0x1 is always set, so a real player never writes a zero mask; zero is left
				// for the absent-player case, which Deserialize turns into null. 0x2 means a union
				// is present, 0x4 means the union ID is present and 0x8 means the player ID is
				// present. For example, a player ID plus a union with an ID gives 0x1|0x2|0x4|0x8
				// = 0x0F.
				var mask = 0x1;
				if (_Union != null)
				{
					mask |= _Union.ID != null ? 0x6 : 0x2;
				}
				if (ID != null)
				{
					mask |= 0x8;
				}
				writer.Write((byte)mask);
				if (ID != null)
				{
					// ID must hold at least 16 bytes; exactly 16 are written and exactly 16 are
					// read back.
					writer.Write(ID, 0, 16);
				}
				writer.Write(Name);
				// Head is stored as a one-byte offset from 3000, so only values 3000 to 3255
				// round-trip. The casts that follow limit AP to 0..65535 and APChange to
				// -128..127.
				writer.Write((byte)((int)Head - 3000));
				writer.Write((ushort)AP);
				writer.Write((sbyte)APChange);

				if (_Union != null)
				{
					if (_Union.ID != null)
					{
						writer.Write(_Union.ID, 0, 16);
					}
					writer.Write(_Union.Name);
					writer.Write((byte)_Union.Banner);
				}
			}

			public static Player Deserialize(BinaryReader reader)
			{
				int mask = reader.ReadByte();
				if (mask == 0)
				{
					return null;
				}
				Player p = new Player
				{
					ID = (mask & 0x8) != 0 ? reader.ReadBytes(16) : null,
					Name = reader.ReadString(),
					Head = (EFObjectID)(3000 + reader.ReadByte()),
					AP = reader.ReadUInt16(),
					APChange = reader.ReadSByte(),
				};
				// Fields are read in exactly the order Serialize wrote them, and the union block
				// exists only when bit 0x2 is set.
				if ((mask & 0x2) != 0)
				{
					p._Union = new Union
					{
						ID = (mask & 0x4) != 0 ? reader.ReadBytes(16) : null,
						Name = reader.ReadString(),
						Banner = reader.ReadByte(),
					};
				}
				return p;
			}
		}

		/// <summary>
		/// 二进制战报首字节的标志位
		/// </summary>
		[Flags]
		public enum BinResultFlag : byte
		{
			First = 0x1,   //!< 进攻方有帝国
			Second = 0x2,  //!< 防守方有帝国
		}

		public class Unit
		{
			public EFObjectID ID;   //!< 英雄 兵种id (兵种以匈牙利命名法)
			public int Level;       //!< 等级
			public int Count;       //!< 数量
		}

		/// <summary>
		/// 基准时间 2017/11/1
		/// </summary>
		public const long TS_BASE = 1509465600;

		public string Id;          //!< 日志文件名
		public ResultClass Class;  //!< 胜负
		public long Time;        //!< 时间
		private WorseInt _Type;
		public int Version;        //!< 战斗数据版本
		public int Gold;           //!< 金币

		public int Food;           //!< 食物

		/// <summary>
		/// 摧毁度
		/// </summary>
		public int Destroy;

		/// <summary>
		/// bit4 NPC
		/// bit5-6 星级
		/// bit7 Castle
		/// </summary>
		public byte Flag;
		public Unit[] Army;
		public Player Opponent = new Player();
		private Player _Player;

		public Player AnotherPlayer { get  { return _Player ?? (_Player = new Player()); } }

		public bool Castle
		{
			get { return (Flag & 0x80) != 0; }
			// Bit 7 is the castle flag; masking with 0x7F keeps the other seven bits unchanged.
			set { Flag = (byte)((Flag & 0x7F) | (value ? 0x80 : 0)); }
		}

		public bool IsNPC { get { return (Flag & 0x10) != 0; } }

		public int Star
		{
			get { return (Flag >> 5) & 0x3; }
			set
			{
				// 0x9F clears bits 5 and 6 before the new value is shifted in, and values wrap to
				// 0..3. For example, Star = 2 turns Flag 0x10 into 0x50, and Star = 5 stores 1.
				Flag = (byte)((Flag & 0x9F) | ((value & 0x3) << 5));
			}
		}

		public BattleType Type
		{
			get { return (BattleType)(int)_Type; }
			set { _Type = (int)value; }
		}

		/// <summary>
		/// Packs a dotted version into two decimal digits per part: "1.2.3" gives 10203 and "2.5"
		/// gives 20500. A non-numeric part makes int.Parse throw, and parts after the third are
		/// ignored.
		/// </summary>
		public static int ToIntVersion(string ver)
		{
			var arr = ver.Split('.');
			int ret = int.Parse(arr[0]) * 10000;
			if (arr.Length > 1)
			{
				ret += int.Parse(arr[1]) * 100;
				if (arr.Length > 2)
				{
					ret += int.Parse(arr[2]);
				}
			}
			return ret;
		}

		public void Serialize(BinaryWriter writer)
		{
			writer.Write((byte)Class);
			// Time is stored as unsigned seconds after TS_BASE, so it must not be earlier than
			// TS_BASE.
			writer.Write((uint)(Time - TS_BASE));
			writer.Write((byte)Destroy);
			writer.Write((byte)Type);
			// Version is truncated to 16 bits, so ToIntVersion results above 65535 do not
			// round-trip.
			writer.Write((ushort)Version);
			writer.Write(Gold);
			writer.Write(Food);
			writer.Write(Flag);
			if (Army == null)
			{
				writer.Write((byte)0);
			}
			else
			{
				writer.Write((byte)Army.Length);
				foreach (var unit in Army)
				{
					var id = unit.ID;
					// IDs 601 to 607 use a special form: a zero count byte followed by the offset
					// from 600. Deserialize treats any zero count as this form, so every other
					// unit needs a count of 1 to 255.
					if ((int)id > 600 && (int)id < 608)
					{
						writer.Write((byte)0);
						writer.Write((byte)((int)id - 600));
					}
					else
					{
						writer.Write((byte)unit.Count);
						writer.Write((byte)EFUtility.TID_C2S(id));
					}
					writer.Write((byte)unit.Level);
				}
			}

			Opponent.Serialize(writer);
			if (_Player == null)
			{
				writer.Write((byte)0);
			}
			else
			{
				_Player.Serialize(writer);
			}
			// Extension length; Deserialize skips this many bytes, and zero means no extension
			// bytes follow.
			writer.Write((ushort)0);
		}

		public static Record Deserialize(BinaryReader reader)
		{
			Record r = new Record
			{
				Class = (ResultClass)reader.ReadByte(),
				Time = TS_BASE + reader.ReadUInt32(),
				Destroy = reader.ReadByte(),
				Type = (BattleType)reader.ReadByte(),
				Version = reader.ReadUInt16(),
				Gold = reader.ReadInt32(),
				Food = reader.ReadInt32(),
				Flag = reader.ReadByte(),
			};
			int count = reader.ReadByte();
			if (count > 0)
			{
				r.Army = new Unit[count];
				for (int i = 0; i < count; ++i)
				{
					// Each unit is stored as count, type byte and level, mirroring Serialize. A
					// zero count selects the special ID form, and that unit is given a count of 1.
					int c = reader.ReadByte();
					int tid = reader.ReadByte();
					var d = r.Army[i] = new Unit
					{
						Level = reader.ReadByte(),
					};
					if (c > 0)
					{
						d.Count = c;
						d.ID = EFUtility.TID_S2C(tid);
					}
					else
					{
						d.Count = 1;
						d.ID = (EFObjectID)(600 + tid);
					}
				}
			}
			else
			{
				// An empty army becomes a zero-length array rather than null, so IsDetail is
				// always true for a deserialized record.
				r.Army = new Unit[0];
			}

			// Either player is null when its mask byte was zero; for the second player, this
			// matches the zero byte Serialize writes when none was set.
			r.Opponent = Player.Deserialize(reader);
			r._Player = Player.Deserialize(reader);

			int extCount = reader.ReadUInt16();
			if (extCount > 0)
			{
				reader.ReadBytes(extCount);
			}

			return r;
		}

		public bool IsDetail { get { return Version > 0 || Army != null; } }

		public static void TimeDescSort(List<Record> list)
		{
			list.Sort(_TimeDescComparer);
		}

		/// <summary>
		/// The arguments are swapped so that later times sort first.
		/// </summary>
		static int _TimeDescComparer(Record r1, Record r2)
		{
			return r2.Time.CompareTo(r1.Time);
		}
	}
}
