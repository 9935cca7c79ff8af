/*
 * Defines the single-player stage table and decodes packed map bytes into building data for the
 * opponent. RuntimeSingle.LoadMap walks the bytes through a Reader, whose little-endian cursor and
 * running unique-ID and hero-slot counters are shared by every object in one map. Each object
 * header picks one of four run encodings. _LoadOne then reads the position and type-specific
 * bytes, adding buildings to the output list; heroes and soldier levels go to
 * XCPlayerManager.instance.Opponent instead.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using COCLocalization;
using ValvaTix;

public class SinglePlayData : ScriptableObject
{
	public const int NORMAL = 0;
	public const int HARD = 1;
	/// <summary>
	/// HIGHEST equals HARD, the last difficulty the Stage indexer handles.
	/// </summary>
	public const int HIGHEST = 1;

	[Serializable]
	public class Loot
	{
		public String Code;
		public int Rate;
	}
	
	[Serializable]
	public class Challenge
	{
		public Loot[] Loots;
		
		public CWorseInt Gold = 0;
		public CWorseInt Food = 0;
		public CWorseInt TownCenter = 1;
		public byte[] Map;
		
		/// <summary>
		/// Not serialized, so every loaded Challenge starts at -1, meaning unplayed; Star reads
		/// negative values as 0, and IsPlayed turns true once 0 or more is set.
		/// </summary>
		[NonSerialized]
		private WorseInt _star = -1;
		public int Star { get { return (int)_star < 0 ? 0 : (int)_star; } set { _star = value; } }
		public bool IsPlayed { get { return (int)_star >= 0; } }
	}
	
	[Serializable]
	public class Stage
	{
		public Challenge Normal;
		public Challenge Hard;
		
		public Challenge this[int dif]
		{
			get
			{
				// NORMAL maps to Normal and HARD to Hard; any other difficulty gives null.
				switch(dif)
				{
				case NORMAL: return Normal;
				case HARD: return Hard;
				}
				return null;
			}
		}
	}

	public Stage[] Stages;
	
	public byte[] PvpMap;
	
	#region Getter

	private static SinglePlayData _inst;
	public static SinglePlayData Instance
	{
		get
		{
			if (_inst==null)
			{
				_inst = GameDataLoader.Load<SinglePlayData>("SinglePlayData");
			}
			return _inst;
		}
	}

	public static Challenge GetChallenge(int idx, int dif)
	{
		// Reads _inst directly, so it returns null until Instance has been read once; an index
		// outside Stages also gives null.
		if (_inst == null) return null;
		if (idx < 0 || idx >= _inst.Stages.Length) return null;
		return _inst.Stages[idx][dif];
	}
	#endregion

	internal int CurrentEnergy;
	internal int MaxEnergy;
	internal uint LastRecoverTime;
	internal int RecoverInterval;

	internal WorseInt NormalStar;
	internal int HardStar;
	 
	internal int TotalStar;
	public int EnergyCost;
}

public static class RuntimeSingle
{
	/// <summary>
	/// Cursor over one map's bytes; the UID and HeroSlotIndex counters live here, so numbering
	/// restarts at 1 for each LoadMap call.
	/// </summary>
	private class Reader
	{
		private byte[] data;
		private int p;
		private int uid;
		private int hsi;

		public Reader(byte[] data)
		{
			this.data = data;
			p = 0;
			uid = 0;
			hsi = 0;
		}
        public byte NextByte { get { return data[p++]; } }
        /// <summary>
        /// Little-endian: bytes 0x34, 0x12 give 0x1234; C# evaluates operands left to right, so the
        /// low byte is read first.
        /// </summary>
        public int NextShort { get { return data[p++] | (data[p++] << 8); } }
        public int NextInt { get { return data[p++] | (data[p++] << 8) | (data[p++] << 16) | (data[p++] << 24); } }
        public bool IsEnd { get { return p >= data.Length; } }
        public int UID { get { return ++uid; } }
        public int HeroSlotIndex { get { return ++hsi; } }
	}
    
    internal static void LoadMap(List<ObjectData> output, byte[] raw)
    {
    	if (raw == null || raw.Length == 0) return;
    	Reader rd = new Reader(raw);
    	try
    	{
    		while (!rd.IsEnd)
    		{
    			// The top two bits of the 16-bit header pick the encoding, and the low 14 bits are
    			// the object ID.
    			int id = rd.NextShort; 
    			switch (id & 0xC000)
    			{
    				case 0x0000: _LoadOne((EFObjectID)(id &~0xC000), rd.NextByte, rd, output); break;
    				case 0x4000:
						EFObjectID oid = (EFObjectID)(id &~0xC000);
    				    // Run of same-level objects: a level byte, then a count byte plus one,
    				    // e.g. count byte 2 loads three objects.
    				    int level = rd.NextByte;
    				    int cnt = rd.NextByte + 1;
    				    for (int i = 0; i < cnt; i++) _LoadOne(oid, level, rd, output);
    					break;
				    case 0x8000:
						EFObjectID oi = (EFObjectID)(id &~0xC000);
    				    // Objects of one ID, each carrying its own level byte; the count byte plus
    				    // one gives the number of entries.
    				    cnt = rd.NextByte + 1;
    				    for (int i = 0; i < cnt; i++) _LoadOne(oi, rd.NextByte, rd, output);
    					break;
				    case 0xC000:
				    	// Blocks of runs: the block count plus one, and each block has its own
				    	// level byte and count byte.
				    	int blks = rd.NextByte + 1;
				    	for (int bi = 0; bi < blks; bi++)
				    	{
				    		EFObjectID o = (EFObjectID)(id &~0xC000);
				    	    int lvl = rd.NextByte;
                    	    cnt = rd.NextByte + 1;
                    	    for (int i = 0; i < cnt; i++) _LoadOne(o, lvl, rd, output);
                    	}
    					break;
    			}
    		}
    	}
    	catch
    	{
    		// A failed read, such as running past the end of the array, propagates to the caller;
    		// objects already added stay in output.
    		throw;
    	}
    }

    private static void _LoadOne(EFObjectID id, int level, Reader reader, List<ObjectData> output)
    {
    	BuildingData data;
    	// Every object record starts with a two-byte position, read before any type-specific
    	// bytes.
    	int pos = reader.NextShort;
    	switch(id)
    	{
    		case EFObjectID.BID_BombTower:
    		{
    			BombTowerData d;
    			data = d = new BombTowerData();
    			d.resourceType = (Resource)reader.NextByte;
    			d.resourceNum = reader.NextInt;
    			break;
    		}
    		case EFObjectID.BID_GoldMine:
			case EFObjectID.BID_Farm:
			{
				ResourceCollectorData d;
				data = d = new ResourceCollectorData();
				d.lastClearTime = int.MaxValue;
				d.ambushType = reader.NextByte;
				d.ambushCount = reader.NextByte;
				break;
			}
			case EFObjectID.BID_EmpireCastle:
			{
				GuildCastleData d;
				data = d = new GuildCastleData();
				// A level of 0 marks the castle as not complete; then a count byte is followed by
				// three bytes per army entry: avatar, number and level.
				d.isComplete = level > 0;
				int m = reader.NextByte;
				for (int i = 0; i < m; i++)
				{
					d.militaryList.Add(new ArmyData
					{
						avatar_id = reader.NextByte,
						num = reader.NextByte,
						level = reader.NextByte,
					});
				}
				break;
			}
			case EFObjectID.BID_RallyPoint:
			{
				// Heroes go into the opponent's hero dictionary instead of output and return
				// early, so they skip the shared fields set at the end.
				var hd = XCPlayerManager.instance.Opponent.heroDict;
				var le = new List<Item>();
                int data0 = reader.NextByte;
                int hlvl = reader.NextByte;   // hero lvl
                // The low five bits of the first byte give the hero ID offset from 600, and bit
                // 128 says a star byte follows; e.g. 0x85 gives ID 605 and reads a star byte.
                EFObjectID hid = (EFObjectID)(600 + (data0 & 31));
                HeroData hero = new HeroData
                {
                    uniqueID = reader.UID,
                    objectID = (int)hid,
                    level = hlvl,
                    leftTopPos = pos,
                    slotIndex = reader.HeroSlotIndex,
                    hp = 100000,
                    defencePos = pos,
                    equipment_list = le,
                };
                
                ItemAssets ia = ItemAssets.Instance;
                // Seven equipment slots follow; each takes one byte when empty or five bytes when
                // filled.
                for (int i = 0; i < 7; i++) _LoadEqp(reader, ia, le);
                
                int hst = 10;
                if ((data0 & 128) > 0)
                {
                	hst = reader.NextByte;
                	hero.starValue = hst;
                }
                var bpd = EFUtility.GetHeroPreData().GetData(hid);
                // The hp placeholder of 100000 is replaced only when both the hero pre-data and
                // its upgrade data for this star value exist; without a star byte the lookup uses
                // 10.
                if (bpd != null)
                {
                	var upgd = EFUtility.GetHeroPreData().GetData(hid).GetUpgradeData(hst);
                	if (upgd != null)
                	{
                	    hero.hp = upgd.GetHP(hlvl);
                	}
                }
                hd.Add(hid, hero);
                return;
			}
			case EFObjectID.BID_TownCenter:
			{
				data = new BuildingData();
				var player = XCPlayerManager.instance.Opponent;
				// Soldier levels are reset first; then a count byte is followed by one level byte
				// per soldier type, assigned in ID order from UID_Soldier01.
				player.PreInitSoldierLevel();
				int m = reader.NextByte;
				for (int i = 0; i < m; i++) player.InitSoldierLevel(EFObjectID.UID_Soldier01 + i, reader.NextByte);
				break;
			}
			case EFObjectID.BID_Laboratory:
			{
				LaboratoryData d;
				data = d = new LaboratoryData();
				break;
			}
			case EFObjectID.BID_Hut:
			{
				HutData d;
				data = d = new HutData();
				break;
			}
			case EFObjectID.TID_Trapper:
			case EFObjectID.TID_Bomb:
			case EFObjectID.TID_BigBomb:
			case EFObjectID.TID_FireworkBomb:
			case EFObjectID.TID_GFireworkBomb:
			{
				TrapData d;
				data = d = new TrapData();
				d.effectEndTime = 1;
				break;
			}
			case EFObjectID.DID_Build01:
			case EFObjectID.DID_Build03:
			{
				SpcDecorationData d;
				data = d = new SpcDecorationData();
				break;
			}
			case EFObjectID.BID_GoldStorage:
			case EFObjectID.BID_Barn:
			case EFObjectID.BID_Barracks:
			case EFObjectID.BID_MilitaryCamp:
			case EFObjectID.BID_Shrine:
			case EFObjectID.BID_Wall:
			case EFObjectID.BID_ArcherTower:
			case EFObjectID.BID_FireBombard:
			case EFObjectID.BID_IceTower:
			case EFObjectID.BID_VulcanStatue:
			case EFObjectID.BID_JupiterStatue:
			case EFObjectID.BID_BallistaTower:
			case EFObjectID.BID_AntiAirTower:
			case EFObjectID.DID_Tree01:
			case EFObjectID.DID_Tree02:
			case EFObjectID.DID_Tree03:
			case EFObjectID.DID_FLAG01:
			case EFObjectID.DID_FLAG02:
			case EFObjectID.DID_FLAG03:
			case EFObjectID.DID_FLAG04:
			case EFObjectID.DID_FLAG05:
			case EFObjectID.DID_FLAG06:
			case EFObjectID.DID_FLAG07:
			case EFObjectID.DID_FLAG08:
			case EFObjectID.DID_FLAG09:
			case EFObjectID.DID_FLAG10:
			case EFObjectID.DID_FLAG11:
			case EFObjectID.DID_FLAG12:
			case EFObjectID.DID_Build02:
			case EFObjectID.DID_Build04:
			case EFObjectID.NID_CopperMineSmall:
			case EFObjectID.NID_CopperMineBig:
			case EFObjectID.NID_SilverMineSmall:
			case EFObjectID.NID_SilverMineBig:
			case EFObjectID.NID_GoldMineSmall:
			case EFObjectID.NID_GoldMineBig:
			case EFObjectID.NID_Bush1:
			case EFObjectID.NID_Bush2:
			case EFObjectID.NID_AppleTree:
			case EFObjectID.NID_OrangeTree:
			case EFObjectID.NID_PeachTree:
			case EFObjectID.NID_GoldAppleTree:
			{
				data = new BuildingData();
				break;
			}
    		// An unknown ID throws, which LoadMap passes on, so every ID placed in a map needs a
    		// case here.
    		default: throw new Exception("undefined:"+(int)id);
    	}
    	
    	data.level = level;
    	data.objectID = (int)id;
    	data.uniqueID = reader.UID;
    	data.buildingState = 1;
    	data.leftTopPos = data.leftTopEditOrgPos = pos;
    	output.Add(data);
    }

    private static void _LoadEqp(Reader reader, ItemAssets ia, List<Item> list)
    {
    	int ff = reader.NextByte;
        // The first byte is the equipment level; 0xff marks an empty slot and consumes only that
        // byte.
        if (ff == 0xff) return;
        StringBuilder sb;
        int i;
        byte data0 = reader.NextByte;
        // The first code byte is written without padding and the next three as two hex digits
        // each, e.g. bytes 1, 0x02, 0x0A, 0xFF give "1020AFF".
        sb = new StringBuilder(data0.ToString("X"), 7);
        for (i = 0; i < 3; i++)
        {
            data0 = reader.NextByte;
            sb.Append(data0.ToString("X2"));
        }
        string tmp = sb.ToString();
        EquipmentConfig et = ia.getItemConfig(tmp) as EquipmentConfig;
        list.Add(new Equipment
        {
        	item_guid = ((uint)et.GetHashCode()).ToString(),
        	item_code = tmp,
        	ItCf = et,
        	stack = 1,
        	place = (int)et.part,
        	level = ff,
        });
    }
    
    /// <summary>
    /// The low two bits hold the difficulty: stage 5 at HARD gives (5 &lt;&lt; 2) | 1 = 21, and
    /// Unpack(21) returns 5 with dif 1.
    /// </summary>
    public static int Pack(int idx, int dif) { return (idx << 2) | (dif & 3); }
    
    public static int Unpack(int idxdif, out int dif)
    {
        dif = idxdif & 3;
        return (idxdif >> 2);
    }
    
    internal static string GetName(int idx, int dif)
    {
    	if (idx < 0) return String.Empty;
    	// The name comes from the localization key "SSN_" plus the index, followed by the
    	// difficulty label; other difficulty values get the bare name.
    	string name = COCLocalization.L.GetString("SSN_" + idx);
		switch (dif)
		{
			case SinglePlayData.NORMAL: return name + " " + L.IBT_NORMAL;
			case SinglePlayData.HARD:   return name + " " + L.IBT_HARD;
		}
		return name;
    }
}
