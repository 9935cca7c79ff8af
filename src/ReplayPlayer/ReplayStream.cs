/*
 * Records replay input as 5-byte entries (16-bit frame, 16-bit position, one index byte) grouped
 * into blocks, each block led by a count byte, and reads those entries back. An instance is in
 * write mode when built with the default constructor and in read mode when built from a byte
 * array, and each method checks the mode first. Writing reserves room through _CheckSizeAndBlock
 * before _Write and any payload, and Flush copies the buffer out and then resets it. Index values
 * 0xFE and 0xFF mark entries whose payload follows directly, so after Read returns such an entry
 * the caller must call the matching ReadExtra to step past that payload.
 */
using System;
using System.Collections.Generic;
namespace ValvaTix.Replay
{
	using Encoding = System.Text.Encoding;

	partial class ReplayStream
	{
		/// <summary>
		/// index > 254 for extra trunk
		/// </summary>
		public void Write(int frame, int pos, int index)
		{
			_CheckSizeAndBlock(5);
			_Write(frame, pos, index);
		}

		/// <summary>
		/// pos[1] = 0xFE
		/// index[1] = starValue;
		/// index[1] = count;
		/// foreach(index[4] = meta; index[1] = level)
		/// </summary>
		public void Write(int frame, HeroData hd)
		{
			var list = hd.equipment_list;
			int count = list.Count;

			// Reserves the 5-byte entry, the star and count bytes, and 5 bytes per equipment item.
			_CheckSizeAndBlock(7 + count * 5);

			_Write(frame, hd.leftTopPos, 0xFE);

			var data = _ss;
			var pc = _pc;

			data[pc++] = (byte)hd.starValue;
			data[pc++] = (byte)count;
			for (int i = 0; i < count; i++)
			{
				var tp = list[i];
				// item_code is parsed as hexadecimal and stored little-endian, so "1A2B" becomes
				// the bytes 2B 1A 00 00. An invalid string makes int.Parse throw.
				var head = int.Parse(tp.item_code, System.Globalization.NumberStyles.AllowHexSpecifier);
				data[pc] = (byte)head;
				data[pc + 1] = (byte)(head >> 8);
				data[pc + 2] = (byte)(head >> 16);
				data[pc + 3] = (byte)(head >> 24);
				data[pc + 4] = (byte)tp.level;
				pc += 5;
			}
			_pc = pc;
		}

		/// <summary>
		/// pos[1] = 0xFF
		/// index[1] = count;
		/// foreach(index[1] = tid; index[1] = level;index[1] = count;)
		/// </summary>
		public void Write(int frame, int pos, System.Collections.Generic.List<ArmyData> reinf)
		{
			int count = reinf.Count;

			// Reserves the 5-byte entry, one count byte and 3 bytes per unit; counts above 255 are
			// truncated by the byte cast.
			_CheckSizeAndBlock(6 + count * 3);

			_Write(frame, pos, 255);

			var data = _ss;
			var pc = _pc;

			data[pc++] = (byte)count;
			for (int i = 0; i < count; i++)
			{
				var type = reinf[i];
				data[pc++] = (byte)EFUtility.TID_C2S((EFObjectID)type.avatar_id);
				data[pc++] = (byte)type.level;
				data[pc++] = (byte)type.num;
			}
			_pc = pc;
		}

		public int Length { get { return _pc; } }
		public void Flush(byte[] output, int index)
		{
			int length = _pc;
			// Requires room for the entries plus two bytes after them for AppendTail; otherwise it
			// throws before anything is copied.
			if (index + length + 2 > output.Length)
			{
				throw new Exception("Small buffer");
			}
			Buffer.BlockCopy(_ss, 0, output, index, length);
			length += index;
			AppendTail(output, length);
			// Resetting reuses the current buffer, so the stream can record again after a flush.
			_ResetWrite();
		}
	}

	partial class ReplayStream
	{
		#region Write
		protected void _ResetWrite()
		{
			if(_r) throw new Exception("Read mode");
			byte[] ss = _ss;
			// Byte 0 is the count byte of the first block, and entries start at byte 1.
			if(ss == null) _ss = ss = new byte[256];
			else ss[0] = 0;

			_pss = 0;
			_pc = 1;
		}

		/// <summary>
		/// Subclasses must override this, because the base version throws and _CheckSizeAndBlock
		/// calls it whenever a block fills up.
		/// </summary>
		protected virtual void AppendTail(byte[] output, int offset) { throw new NotSupportedException(); }
		#endregion

		#region Read
		public int TotalFrame
		{
			get
			{
				if(!_r) throw new Exception("Read mode");
				var data = _ss;
				int offset = data.Length - 1;
				// Reads the last two bytes of the data as a little-endian value.
				return data[offset - 1] | ((int)data[offset] << 8);
			}
		}

		public int RandomSeed
		{
			get
			{
				if(!_r) throw new Exception("Read mode");
				var data = _ss;
                // Reads the first four bytes of the data as a little-endian value.
                return data[0] | ((int)data[1] << 8) | ((int)data[2] << 16) | ((int)data[3] << 24);
			}
		}

		/// <summary>
		/// frame[2] = -1 for eof
		/// pos[2] = -1 for extra
		/// index[1] for extra
		/// </summary>
		public int Read(ref int idx, ref int pos)
		{
			if(!_r) throw new Exception("Write mode");
			var data = _ss;
			int pc = _pc;
			// When the current block is used up, Read skips two bytes and takes the next byte as
			// the new block count; a zero count moves on to the following block. Running out of
			// bytes returns -1.
			while (_pss == 0)
			{
				if (pc + 2 >= data.Length)
				{
					return -1;
				}
				_pss = data[pc + 2];
				_pc = pc = pc + 3;
			}
			_pss--;
			int frame = data[pc] | ((int)data[pc + 1] << 8);
			pos = data[pc + 2] | ((int)data[pc + 3] << 8);
			idx = data[pc + 4];
			_pc = pc + 5;
			return frame;
		}

		/// <summary>
		/// for pos[1] = 0xFE
		/// index[1] = starValue;
		/// index[1] = count;
		/// foreach(index[4] = meta; index[1] = level)
		/// </summary>
		public void ReadExtra(HeroData hd)
		{
			if(!_r) throw new Exception("Write mode");
			var data = _ss;
			int pc = _pc;

			int star = data[pc] ;
			hd.starValue = star;
			int equipcount = data[pc + 1];
			pc += 2;

			var list = hd.equipment_list;
			list.Clear();
			var assets = ItemAssets.Instance;
			for (int i = 0; i < equipcount; i++)
			{
				// DeserializeEquipment advances pc past each item, so the stream position ends
				// after the whole payload.
				list.Add(Manager.DeserializeEquipment(assets, data, ref pc));
			}

			_pc = pc;
		}

		/// <summary>
		/// for pos[1] = 0xFF
		/// index[1] = count;
		/// foreach(index[1] = tid; index[1] = level;index[1] = count;)
		/// </summary>
		public void ReadExtra(System.Collections.Generic.List<ArmyData> reinf)
		{
			if(!_r) throw new Exception("Write mode");
			var data = _ss;
			int pc = _pc;
			reinf.Clear();
			// The first byte is the unit count, and each unit is then a type byte, a level byte
			// and a count byte, matching the writer.
			for (int i = data[pc++]; i-- > 0; )
			{
				reinf.Add(new ArmyData { avatar_id = (int)EFUtility.TID_S2C(data[pc++]), level = data[pc++], num = data[pc++] });
			}
			_pc = pc;
		}

		public void _ResetRead()
		{
			if(!_r) throw new Exception("Write mode");
			// Byte 4 is the first block count and entries start at byte 5, after the four bytes
			// RandomSeed reads.
			_pss = _ss[4];
			_pc = 5;
		}
		#endregion
	}

	class FullLog
	{
		public string ID;
		public byte[] ReplayData;
		public byte[] HeroData;
		public object RawData;
		/// <summary>
		/// Any ID whose length is not 16 characters counts as legacy.
		/// </summary>
		public bool Legacy { get { return ID.Length != 16; } }
	}

	/// <summary>
	/// index[1] = 0xff for extra trunk
	/// </summary>
	partial class ReplayStream
	{
		private byte[] _ss;
		private int _pss, _pc;
		private bool _r;

		public ReplayStream()
		{
			_r = false;
			_ResetWrite();
		}

		public ReplayStream(byte[] data)
		{
			_r = true;
			_ss = data;
			_ResetRead();
		}

		/// <summary>
		/// A block holds at most 255 entries. When the current count is 255, 3 extra bytes are
		/// reserved: AppendTail is called at pc, the byte at pc+2 becomes the new count (set to 1
		/// for this entry), and entries resume after it. Otherwise the current count is
		/// incremented. The buffer doubles in size, or grows to the needed size if that is larger;
		/// with 256 bytes, pc 254 and 5 bytes requested, it grows to 512.
		/// </summary>
		private void _CheckSizeAndBlock(int size)
		{
			if(_r) throw new Exception("Read mode");
			var data = _ss;
			int pss = _pss, pc = _pc;
			bool canShrunk = false;
			if (data[pss] == 255)
			{
				size += 3;
				pss = _pss = pc + 2;
				canShrunk = true;
			}
			else
			{
				++data[pss];
			}
			size += pc;
			if (size > data.Length)
			{
				int newSize = data.Length << 1;
				if (newSize < size)
				{
					newSize = size;
				}
				System.Array.Resize(ref data, newSize);
				_ss = data;
			}
			if (canShrunk)
			{
				AppendTail(data, pc);
				data[pss] = 1;
				_pc = pss + 1;
			}
		}

		private void _Write(int frame, int pos, int index)
		{
			var data = _ss;
			int pc = _pc;
			data[pc] = (byte)frame;
			data[pc + 1] = (byte)(frame >> 8);
			data[pc + 2] = (byte)pos;
			data[pc + 3] = (byte)(pos >> 8);
			data[pc + 4] = (byte)index;
			_pc += 5;
		}
	}

	class SmallCastleData : AvatarData
	{
		internal List<ArmyData> mArmy = new List<ArmyData>();
	}
}
