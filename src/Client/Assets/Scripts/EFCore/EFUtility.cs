using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using ValvaTix;

// 通用工具：时间、ID 转换、配置表读取、花费计算、地图坐标换算
public static class EFUtility
{
	#region 地图坐标
	// 建筑格边长（世界单位）与士兵格细分
	const float TILE_SIZE = 1.0f;
	const int MICRO_SCALE = 3;

	static int MapSize(ObjectType type)
	{
		return type == ObjectType.OT_Building ? (int)EFSystemConfig.MAPSIZE : (int)EFSystemConfig.MAPSIZE * MICRO_SCALE;
	}

	static float CellSize(ObjectType type)
	{
		return type == ObjectType.OT_Building ? TILE_SIZE : TILE_SIZE / MICRO_SCALE;
	}

	// 地图左上角的世界坐标（地图以世界原点为中心）
	static float HalfMap
	{
		get { return (int)EFSystemConfig.MAPSIZE * TILE_SIZE * 0.5f; }
	}

	public static int TwoDimenToOneDimen(MapPos pos, ObjectType type)
	{
		return pos.y * MapSize(type) + pos.x;
	}

	public static MapPos OneDimenToTwoDimen(int index, ObjectType type)
	{
		int size = MapSize(type);
		return new MapPos(index % size, index / size);
	}

	public static Vector3 MapPosToWorldPos(MapPos pos, ObjectType type)
	{
		float cell = CellSize(type);
		return new Vector3((pos.x + 0.5f) * cell - HalfMap, 0f, HalfMap - (pos.y + 0.5f) * cell);
	}

	public static MapPos WorldPosToMapPos(Vector3 pos, ObjectType type)
	{
		float cell = CellSize(type);
		return new MapPos(Mathf.FloorToInt((pos.x + HalfMap) / cell), Mathf.FloorToInt((HalfMap - pos.z) / cell));
	}

	public static Vector3 OneDimenToWorldPos(int index, ObjectType type)
	{
		return MapPosToWorldPos(OneDimenToTwoDimen(index, type), type);
	}

	// 建筑格偏移量换算为世界坐标偏移（y 已由调用者翻转）
	public static Vector3 DeltaMapPosToWorldPos(MapPos delta)
	{
		return new Vector3(delta.x * TILE_SIZE, 0f, delta.y * TILE_SIZE);
	}

	// 建筑矩形的中心世界坐标
	public static Vector3 LeftTopToBuildingPos(MapRect rect)
	{
		Vector3 pos = MapPosToWorldPos(rect.leftTop, ObjectType.OT_Building);
		pos.x += (rect.width - 1) * 0.5f * TILE_SIZE;
		pos.z -= (rect.height - 1) * 0.5f * TILE_SIZE;
		return pos;
	}

	public static MapPos ConvertMicroToMacro(MapPos micro)
	{
		return new MapPos(micro.x / MICRO_SCALE, micro.y / MICRO_SCALE);
	}

	public static List<MapPos> ConvertMacroToMicro(MapPos macro)
	{
		List<MapPos> list = new List<MapPos>(MICRO_SCALE * MICRO_SCALE);
		for (int y = 0; y < MICRO_SCALE; ++y)
		{
			for (int x = 0; x < MICRO_SCALE; ++x)
			{
				list.Add(new MapPos(macro.x * MICRO_SCALE + x, macro.y * MICRO_SCALE + y));
			}
		}
		return list;
	}

	// 顺时针旋转 90 度（y 轴向下）
	public static MapPos RotateCloclwise(MapPos pos)
	{
		return new MapPos(-pos.y, pos.x);
	}

	public static int Manhattan(MapPos from, MapPos to)
	{
		return (Mathf.Abs(from.x - to.x) + Mathf.Abs(from.y - to.y)) * 10;
	}

	// 距离的平方（只用于比较远近）
	public static float Distance(MapPos from, MapPos to)
	{
		int dx = from.x - to.x;
		int dy = from.y - to.y;
		return dx * dx + dy * dy;
	}

	// 地面上距离的平方（忽略高度）
	public static float Distance(Vector3 from, Vector3 to)
	{
		float dx = from.x - to.x;
		float dz = from.z - to.z;
		return dx * dx + dz * dz;
	}

	public static bool InAttackRange(Vector3 from, Vector3 to, float range)
	{
		return Distance(from, to) <= range * range;
	}

	// 两格之间直线经过的所有格子（含对角穿越时的两侧格子）
	public static List<MapPos> Bresenham_SuperCover(MapPos from, MapPos to)
	{
		List<MapPos> list = new List<MapPos>();
		int x = from.x, y = from.y;
		int dx = to.x - from.x, dy = to.y - from.y;
		int xstep = dx < 0 ? -1 : 1;
		int ystep = dy < 0 ? -1 : 1;
		dx = Mathf.Abs(dx);
		dy = Mathf.Abs(dy);
		int ddx = 2 * dx, ddy = 2 * dy;
		list.Add(new MapPos(x, y));
		if (ddx >= ddy)
		{
			int error = dx, errorprev = dx;
			for (int i = 0; i < dx; i++)
			{
				x += xstep;
				error += ddy;
				if (error > ddx)
				{
					y += ystep;
					error -= ddx;
					if (error + errorprev < ddx)
						list.Add(new MapPos(x, y - ystep));
					else if (error + errorprev > ddx)
						list.Add(new MapPos(x - xstep, y));
					else
					{
						list.Add(new MapPos(x, y - ystep));
						list.Add(new MapPos(x - xstep, y));
					}
				}
				list.Add(new MapPos(x, y));
				errorprev = error;
			}
		}
		else
		{
			int error = dy, errorprev = dy;
			for (int i = 0; i < dy; i++)
			{
				y += ystep;
				error += ddx;
				if (error > ddy)
				{
					x += xstep;
					error -= ddy;
					if (error + errorprev < ddy)
						list.Add(new MapPos(x - xstep, y));
					else if (error + errorprev > ddy)
						list.Add(new MapPos(x, y - ystep));
					else
					{
						list.Add(new MapPos(x - xstep, y));
						list.Add(new MapPos(x, y - ystep));
					}
				}
				list.Add(new MapPos(x, y));
				errorprev = error;
			}
		}
		return list;
	}

	public static void SetLayer(Transform root, int layer)
	{
		root.gameObject.layer = layer;
		for (int i = 0; i < root.childCount; ++i)
		{
			SetLayer(root.GetChild(i), layer);
		}
	}
	#endregion

	#region 时间
	static readonly DateTime sEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	// 本机当前 Unix 时间戳（秒）
	public static long UnixTimeStamp
	{
		get { return (long)(DateTime.UtcNow - sEpoch).TotalSeconds; }
	}

	public static int ConvertToSec(int day, int hour, int minute, int second = 0)
	{
		return ((day * 24 + hour) * 60 + minute) * 60 + second;
	}

	// 完整格式：1d 2h 3m 4s（省略为 0 的单位）
	public static string ConvertToString(int seconds)
	{
		if (seconds < 0)
			seconds = 0;
		int[] parts = SplitTime(seconds);
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < parts.Length; ++i)
		{
			if (parts[i] == 0)
				continue;
			if (sb.Length > 0)
				sb.Append(' ');
			sb.Append(parts[i]).Append(sTimeUnits[i]);
		}
		return sb.Length == 0 ? "0" + sTimeUnits[3] : sb.ToString();
	}

	public static string ConvertToString(int day, int hour, int minute, int second)
	{
		return ConvertToString(ConvertToSec(day, hour, minute, second));
	}

	// 简短格式：最大的两个单位，如 1d 2h、5m 3s
	public static string ConvertToStringShort(int seconds)
	{
		if (seconds < 0)
			seconds = 0;
		int[] parts = SplitTime(seconds);
		for (int i = 0; i < parts.Length - 1; ++i)
		{
			if (parts[i] > 0)
				return parts[i] + sTimeUnits[i] + " " + parts[i + 1] + sTimeUnits[i + 1];
		}
		return parts[3] + sTimeUnits[3];
	}

	// 时钟格式：hh:mm:ss
	public static string ConvertToStringShort2(int seconds)
	{
		if (seconds < 0)
			seconds = 0;
		return string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
	}

	static readonly string[] sTimeUnits = { "d", "h", "m", "s" };

	static int[] SplitTime(int seconds)
	{
		return new int[] { seconds / 86400, seconds / 3600 % 24, seconds / 60 % 60, seconds % 60 };
	}
	#endregion

	#region 花费
	// 剩余时间折算宝石（分段线性）
	public static int ConvertTimeToGem(int seconds)
	{
		return Piecewise(seconds, sTimeGemSteps);
	}

	// 训练/恢复时间折算宝石，按建造加速的一半
	public static int ConvertTrainTimeToGem(int seconds)
	{
		return seconds <= 0 ? 0 : Mathf.Max(1, Mathf.CeilToInt(ConvertTimeToGem(seconds) * 0.5f));
	}

	// 资源缺口折算宝石（分段线性）
	public static int ConvertResourceToGem(int count)
	{
		return Piecewise(count, sResourceGemSteps);
	}

	static readonly int[,] sTimeGemSteps = { { 0, 0 }, { 60, 1 }, { 3600, 20 }, { 86400, 260 }, { 604800, 1000 } };
	static readonly int[,] sResourceGemSteps = { { 0, 0 }, { 100, 1 }, { 1000, 5 }, { 10000, 25 }, { 100000, 125 }, { 1000000, 600 }, { 10000000, 3000 } };

	static int Piecewise(int value, int[,] steps)
	{
		if (value <= 0)
			return 0;
		int n = steps.GetLength(0);
		if (value <= steps[1, 0])
			return steps[1, 1];
		for (int i = 1; i < n - 1; ++i)
		{
			if (value <= steps[i + 1, 0] || i == n - 2)
			{
				float k = (float)(steps[i + 1, 1] - steps[i, 1]) / (steps[i + 1, 0] - steps[i, 0]);
				return Mathf.RoundToInt(steps[i, 1] + (value - steps[i, 0]) * k);
			}
		}
		return steps[n - 1, 1];
	}

	// 搜索对手花费的黄金，随主城等级递增
	public static int GetMatchCost(int townCenterLevel)
	{
		int level = Mathf.Max(1, townCenterLevel);
		return 10 * level * level + 40 * (level - 1);
	}

	// 宝石兑换资源时上报的消耗原因
	public static int EXR(Resource resource)
	{
		switch (resource)
		{
		case Resource.RESOURCE_Gold: return 1;
		case Resource.RESOURCE_Food: return 2;
		case Resource.RESOUECE_Red: return 3;
		default: return 0;
		}
	}

	// 建筑升级获得的玩家经验
	public static int BuildingUpgradeExp(int level, int upgradeCost)
	{
		return Mathf.Max(1, Mathf.FloorToInt(Mathf.Sqrt(Mathf.Max(0, upgradeCost)))) + level;
	}

	// 护甲减伤比例
	public static float DamageReduction(int armor)
	{
		return armor <= 0 ? 0f : armor / (armor + 100f);
	}

	// 战斗力
	public static int GetGSValue(float hp, float defense, float hit, float critDamage, float critRate, float dodgeRate)
	{
		return Mathf.RoundToInt(hp * 0.2f + defense * 2f + hit * 1f + critDamage * 0.5f + critRate * 3f + dodgeRate * 3f);
	}
	#endregion

	#region 等级与经验
	// 玩家经验 -> 等级；升到 L+1 级需 30 (L=1) 或 50*(L-1) 经验
	public static int PlayerExp2Level(int exp)
	{
		float ratio;
		return PlayerExp2Level(exp, out ratio);
	}

	public static int PlayerExp2Level(int exp, out float ratio)
	{
		int level = 1;
		int need = PlayerLevelExp(level);
		while (exp >= need)
		{
			exp -= need;
			level++;
			need = PlayerLevelExp(level);
		}
		ratio = (float)Mathf.Max(0, exp) / need;
		return level;
	}

	static int PlayerLevelExp(int level)
	{
		return level <= 1 ? 30 : 50 * (level - 1);
	}

	// 技能经验 -> 等级；升到 L+1 级需 10*L 经验
	public static int SkillExp2Level(int exp, out float ratio)
	{
		int level = 1;
		while (exp >= level * 10)
		{
			exp -= level * 10;
			level++;
		}
		ratio = (float)Mathf.Max(0, exp) / (level * 10);
		return level;
	}

	// 英雄从 level 升到下一级所需经验
	public static int CalcHeroExp(int level)
	{
		int lv = Mathf.Max(1, level);
		return 100 * lv + 20 * lv * lv;
	}
	#endregion

	#region ID 转换
	// 服务器兵种ID：士兵 0..127 = 客户端 AID_Farmer(200) 起的偏移；法术 128.. = 客户端 TMID_Begin(800) 起的偏移
	const int SERVER_MAGIC_BASE = 128;

	public static EFObjectID TID_S2C(int tid)
	{
		if (tid >= SERVER_MAGIC_BASE)
			return (EFObjectID)((int)EFObjectID.TMID_Begin + tid - SERVER_MAGIC_BASE);
		return (EFObjectID)((int)EFObjectID.AID_Farmer + tid);
	}

	public static int TID_C2S(EFObjectID id)
	{
		if (id >= EFObjectID.TMID_Begin)
			return (int)id - (int)EFObjectID.TMID_Begin + SERVER_MAGIC_BASE;
		return (int)id - (int)EFObjectID.AID_Farmer;
	}

	public static int TID_C2S(int id)
	{
		return TID_C2S((EFObjectID)id);
	}

	// 服务器势力ID（-1 无势力，0 起）-> 客户端 FCID_*
	public static EFObjectID ConvertServerForce(int power)
	{
		return (EFObjectID)((int)EFObjectID.FCID_BASE + power);
	}

	public static bool IsLetterDecoration(EFObjectID id)
	{
		return id >= EFObjectID.DID_CopperLetterA && id <= EFObjectID.DID_CopperLetterZ;
	}

	public static bool IsFavoriteType(FavoriteTarget favorite, EFObjectID target)
	{
		switch (favorite)
		{
		case FavoriteTarget.FTT_Any:
			return false;
		case FavoriteTarget.FTT_Resource:
			return target == EFObjectID.BID_GoldMine || target == EFObjectID.BID_Farm
				|| target == EFObjectID.BID_GoldStorage || target == EFObjectID.BID_Barn
				|| target == EFObjectID.BID_TownCenter;
		case FavoriteTarget.FTT_Defense:
			switch (target)
			{
			case EFObjectID.BID_ArcherTower:
			case EFObjectID.BID_FireBombard:
			case EFObjectID.BID_IceTower:
			case EFObjectID.BID_RocketDefence:
			case EFObjectID.BID_VulcanStatue:
			case EFObjectID.BID_JupiterStatue:
			case EFObjectID.BID_BallistaTower:
			case EFObjectID.BID_AntiAirTower:
			case EFObjectID.BID_BombTower:
				return true;
			}
			return false;
		case FavoriteTarget.FTT_Wall:
			return target == EFObjectID.BID_Wall;
		default:
			return target == EFObjectID.AID_Footman + (favorite - FavoriteTarget.FTT_Footman);
		}
	}
	#endregion

	#region 配置表
	static BuildingPredefinedData sBuildingPreData;
	static AvatarPredefinedData sAvatarPreData;
	static HeroPredefinedData sHeroPreData;
	static TemplePreData sTemplePreData;
	static NaturalPredefinedData sNaturalPreData;
	static DecorationPreData sDecorationPreData;
	static SkillPredefinedData sSkillPreData;
	static AvaterSkillPredefinedData sAvaterSkillPreData;
	static TownCenterLevelPreData sTownCenterLevelPreData;

	static T LoadTable<T>(ref T cache) where T : UnityEngine.Object
	{
		if (cache == null)
		{
			cache = GameDataLoader.Load<T>(typeof(T).Name);
		}
		return cache;
	}

	public static BuildingPredefinedData GetBuildingPredefinedData() { return LoadTable(ref sBuildingPreData); }
	public static AvatarPredefinedData GetAvatarPredefinedData() { return LoadTable(ref sAvatarPreData); }
	public static HeroPredefinedData GetHeroPreData() { return LoadTable(ref sHeroPreData); }
	public static TemplePreData GetTemplePreData() { return LoadTable(ref sTemplePreData); }
	public static NaturalPredefinedData GetNaturalPreData() { return LoadTable(ref sNaturalPreData); }
	public static DecorationPreData GetDecorationPreData() { return LoadTable(ref sDecorationPreData); }
	public static SkillPredefinedData GetSkillPreData() { return LoadTable(ref sSkillPreData); }
	public static AvaterSkillPredefinedData GetAvaterSkillPreData() { return LoadTable(ref sAvaterSkillPreData); }
	public static TownCenterLevelPreData GetTownCenterLevelPreData() { return LoadTable(ref sTownCenterLevelPreData); }

	// 兵种或法术占用的人口
	public static int GetAvaterHouseSpace(EFObjectID id)
	{
		if (id > EFObjectID.TMID_Begin && id < EFObjectID.TMID_End)
		{
			return GetTemplePreData().GetData(id).housingSpace;
		}
		AvatarBasePredefinedData data = GetAvatarPredefinedData().GetData(id);
		return data != null ? data.housingSpace : 0;
	}

	// 新建建筑的存储数据（按建筑类型）
	public static BuildingData GetBuildingData(EFObjectID objectID)
	{
		switch (objectID)
		{
		case EFObjectID.BID_GoldMine:
		case EFObjectID.BID_Farm:
			return new ResourceCollectorData();
		case EFObjectID.BID_EmpireCastle:
			return new GuildCastleData();
		case EFObjectID.BID_Laboratory:
			return new LaboratoryData();
		case EFObjectID.BID_Hut:
			return new HutData();
		case EFObjectID.BID_BombTower:
			return new BombTowerData();
		case EFObjectID.DID_Build01:
		case EFObjectID.DID_Build03:
			return new SpcDecorationData();
		}
		if (objectID > EFObjectID.TID_Begin && objectID < EFObjectID.TID_End)
		{
			return new TrapData();
		}
		return new BuildingData();
	}

	public static EmpireGiftConfigData GetEmpireGiftConfigData(EFObjectID shopID)
	{
		return FindGiftConfig(XCPlayerManager.instance.mEmpireGiftConfigData, shopID);
	}

	public static EmpireGiftConfigData GetEmpireGiftConfigWelData(EFObjectID shopID)
	{
		return FindGiftConfig(XCPlayerManager.instance.mEmpireGiftConfigWelData, shopID);
	}

	static EmpireGiftConfigData FindGiftConfig(List<EmpireGiftConfigData> list, EFObjectID shopID)
	{
		foreach (EmpireGiftConfigData data in list)
		{
			if (data.shopID == shopID)
				return data;
		}
		return null;
	}
	#endregion

	#region 英雄与道具
	static HeroUpStarConfig UpStarConfig
	{
		get { return GetHeroPreData().upStarConfig; }
	}

	static int StarIndex(int star, int length)
	{
		return Mathf.Clamp(star, 0, Mathf.Max(0, length - 1));
	}

	// 英雄星级对应的背景框：每十个星级一颗星
	public static string GetHeroColor(int star)
	{
		string[] bgs = UpStarConfig.starHeroBg;
		return bgs[StarIndex(star / 10, bgs.Length)];
	}

	// 英雄星级带来的属性加成：直到当前星级的每一级
	public static List<Item.Benefit> GetHeroStarBenefit(int star)
	{
		List<Item.Benefit> list = new List<Item.Benefit>();
		StarLevelBenefit[] benefits = UpStarConfig.starLevelBenefit;
		for (int i = 1; benefits != null && i <= star && i < benefits.Length; i++)
		{
			Item.Benefit benefit = new Item.Benefit();
			benefit.att = benefits[i].attrb;
			benefit.val = (int)benefits[i].value;
			list.Add(benefit);
		}
		return list;
	}

	// 英雄头像名：HeroIcon_<英雄名>，方形小图加 _s
	public static string GetHeroIconName(EFObjectID id, bool square = false)
	{
		return "HeroIcon_" + id.ToString().Replace("HID_", string.Empty) + (square ? "_s" : string.Empty);
	}

	public static bool CheckLockLogo(EFObjectID logoID)
	{
		return !XCPlayerManager.instance.Player.LogoUnlockFlag.Contains(logoID);
	}

	// 装备是否处于强化中
	public static bool CheckInEnhancement(Item item)
	{
		Equipment equip = item as Equipment;
		return equip != null && (int)equip.rif > EFGlobal.ServerTimeStamp;
	}

	// 装备是否可以强化：未在强化中且未达到品质上限
	public static bool CheckCanEnhancement(Item item)
	{
		if (!(item is Equipment) || CheckInEnhancement(item))
			return false;
		QualityConfig quality = ItemAssets.Instance.getQualityConfig(item.ItCf);
		return quality != null && (int)item.level < quality.max_level;
	}

	// 装备分解/融合可得的铁：基础值 + 已投入的强化铁 + 剩余经验
	public static int getIron(Item item, QualityConfig quality)
	{
		int level = (int)item.level;
		return quality.decompose_base + (int)quality.enhance_cfg.number * level * (level + 1) / 2 + (int)item.exp;
	}

	// NGUI 颜色码 RRGGBB
	public static string ColorToString(Color color)
	{
		Color32 c = color;
		return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
	}

	public static bool IsInteger(string text)
	{
		int value;
		return !string.IsNullOrEmpty(text) && int.TryParse(text, out value);
	}
	#endregion

	#region 势力与服务器
	public static string GetServerName(int serverID)
	{
		return string.Format(COCLocalization.L.FLT_SERVER, serverID);
	}

	public static string GetForceName(EFObjectID forceID)
	{
		if (forceID < EFObjectID.FCID_ONE || forceID > EFObjectID.FCID_NPC)
			return COCLocalization.L.CW_NotJoinForce;
		return COCLocalization.L.GetString("CW_" + forceID.ToString());
	}

	public static string GetForceDesp(EFObjectID forceID)
	{
		if (forceID < EFObjectID.FCID_ONE || forceID > EFObjectID.FCID_THREE)
			return string.Empty;
		return COCLocalization.L.GetString("CW_" + forceID.ToString() + "_Desp");
	}

	// 势力图标名：Force_<势力序号>，无势力为 Force_0
	public static string GetForceIcon(EFObjectID forceID)
	{
		int index = forceID < EFObjectID.FCID_ONE || forceID > EFObjectID.FCID_NPC ? 0 : forceID - EFObjectID.FCID_BASE;
		return "Force_" + index;
	}
	#endregion
}
