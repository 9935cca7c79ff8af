/*
 * Item catalog ScriptableObject loaded on first use through Instance. It holds quality colors and
 * settings, item config lists per category, suit sets, bag capacity and gem costs, and category
 * weights. Every lookup is a linear scan over these lists. Quality helpers match a config's
 * quality against qualityColors or qualityRates and fall back to white, null or 0 when nothing
 * matches. CategoryWeight ranks configs by kind, and the suit helpers find a set by comparing
 * SuitItemConfig.ConvertName2Code of each member's name with an item code.
 */
using UnityEngine;
using System.Collections.Generic;
using ValvaTix;

public partial class ItemAssets : ScriptableObject
{
	private const int BaseRadix = 100;

	public const string RES_NAME = "ItemAssets";

	public List<ColorConfig> qualityColors;
	public List<QualityConfig> qualityRates;
	public List<ConsumableConfig> cnf_item_consumables;
	public List<EquipmentConfig> cnf_item_equipments;
	public List<DecompositionConfig> cnf_item_decompositions;
	public List<CompoundsConfig> cnf_item_compounds;
	public List<GiftConfig> cnf_item_gifts;
	public List<SuitConfig> cnf_item_Suit;
	public List<EFObjectID> cnf_item_Sendable;
	public List<RecallConfig> cnf_item_Recall;
	
	public List<SkillConfig> cnf_item_Skill;
    public float enhLvFactor;
    public float enhBsFactor;

    /// <summary>
    /// The weights are 10000 apart, so the +100 consumable offset in CategoryWeight (30100) stays
    /// below the next category's 40000.
    /// </summary>
    public int newWeight = 70000;
    public int giftWeight = 60000;
    public int equipmentWeight = 50000;
    public int compoundWeight = 40000;
    public int consumableWeight = 30000;
    public int decomposerWeight = 20000;
    public int lotteryWeight = 10000;

	// 动态升级默认的道具位置, 取当前等级所拥有的道具栏位
	public CWorseInt defaultCapacity = 5;

	// 道具背包最多可以有200个栏位
	public CWorseInt maxCapacity = 200;

	// 增加一个道具栏位所需的钻石
	public CWorseInt cellGem = 50;
	public CWorseInt firstGem = 1;
	public CWorseInt unlockCells = 5;

	private static ItemAssets _instance = null;
    public static ItemAssets Instance
    {
        get
        {
            if (null == _instance)
            {
                // There is no fallback here: a failed load returns null and the next call tries
                // again.
                _instance = GameDataLoader.Load<ItemAssets>(RES_NAME);
            }
            return _instance;
        }
    }

    /// <summary>
    /// Returns the color of the first qualityColors entry with the config's quality, or white when
    /// none matches.
    /// </summary>
    public Color getQualityColor(ItemConfig itCf)
    {
        foreach (ColorConfig cc in qualityColors)
        {
            if(itCf.quality == cc.quality)
            {
                return cc.color;
            }
        }

        return Color.white;
    }

    /// <summary>
    /// Same lookup, keyed directly by a quality value.
    /// </summary>
    public Color getQualityColor(EConfig.QType colorLevel)
    {
        foreach (ColorConfig cc in qualityColors)
        {
            if (colorLevel == cc.quality)
            {
                return cc.color;
            }
        }

        return Color.white;
    }

    /// <summary>
    /// Returns the decompose_cfg number of the first entry with this quality, or 0 when
    /// qualityRates has none.
    /// </summary>
    public int getQualityDecomposeNumber(EConfig.QType quality)
    {
        foreach (QualityConfig config in qualityRates)
        {
            if (config.quality == quality)
            {
                return config.decompose_cfg.number;
            }
        }
        return 0;
    }

    /// <summary>
    /// A null config gives null; otherwise this returns the first qualityRates entry with the same
    /// quality, or null.
    /// </summary>
    public QualityConfig getQualityConfig(ItemConfig itCf)
    {
        if (itCf == null)
        {
            return null;
        }

        foreach (QualityConfig config in qualityRates)
        {
            if (config.quality == itCf.quality)
            {
                return config;
            }
        }

        return null;
    }

    public QualityConfig getQualityConfig(string item_code)
    {
        // The config returned by getItemConfig goes straight to the overload above, which already
        // handles a null config.
        ItemConfig itCf = getItemConfig(item_code);
        return getQualityConfig(itCf);
    }

	/// <summary>
	/// isNew wins over category, so any new item weighs newWeight (70000 by default). Otherwise the
	/// type checks run in order, and ConsumableConfig also catches SkillConfig, while
	/// EquipmentConfig catches RecallConfig. For example, a consumable whose code starts with "7"
	/// gets 30000 + 100 = 30100, and an unrecognized type gets 0.
	/// </summary>
	public int CategoryWeight(ItemConfig itCf, bool isNew)
	{
        if (isNew)
        {
            return newWeight;
        }
        else
        {
            if (itCf is ConsumableConfig)
            {
                // Substring(0, 1) needs a non-empty item_code; an empty code throws
                // ArgumentOutOfRangeException.
                if (itCf.item_code.Substring(0, 1) == "7")
                {
                    return consumableWeight + 100;
                }
                else
                {
                    return consumableWeight;
                }
            }
            else if (itCf is EquipmentConfig)
            {
                return equipmentWeight;
            }
            else if (itCf is DecompositionConfig)
            {
                return decomposerWeight;
            }
            else if (itCf is CompoundsConfig)
            {
                return compoundWeight;
            }
            else if (itCf is GiftConfig)
            {
                return giftWeight;
            }
            else
            {
                return 0;
            }
        }
	}

	private QualityConfig getQualityConfig(EConfig.QType type)
    {
        // The lookup is by position: white (1) reads qualityRates[0] and orange (5) reads
        // qualityRates[4], so the list is expected in QType order starting at white.
        return qualityRates[(int)type - 1];
    }

    /// <summary>
    /// Counts every member, across all suits, whose converted name equals itemCode. Exactly one
    /// match returns that suit; no match returns null, and so does more than one, even two within
    /// the same suit.
    /// </summary>
    public SuitConfig GetSuitByCode(string itemCode)
    {
        SuitConfig cnf = null;

        int sameCount = 0;
        foreach (var suitCnf in cnf_item_Suit)
        {
            for (int i = 0; i < suitCnf.target_items.Count; i++)
            {
                if (SuitItemConfig.ConvertName2Code(suitCnf.target_items[i].name) == itemCode)
                {
                    cnf = suitCnf;
                    sameCount ++;
                }
            }
        }
        if (sameCount > 1)
        {
            return null;
        }
        return cnf;
    }

    /// <summary>
    /// Returns the last suit with this ID that has at least one member; break leaves only the inner
    /// loop, so the scan continues through later suits.
    /// </summary>
    public SuitConfig GetSuitByID(EFObjectID id)
    {
        SuitConfig cnf = null;

        foreach (var suitCnf in cnf_item_Suit)
        {
            for (int i = 0; i < suitCnf.target_items.Count; i++)
            {
                if (suitCnf.ID == id)
                {
                    cnf = suitCnf;
                    break;
                }
            }
        }
        return cnf;
    }

    /// <summary>
    /// Finds the last suit that contains itemCode, then counts its members whose codes appear in
    /// heroItemCodeList, each member counted at most once. A suit with 3 member codes present in
    /// the list gives 3, and no suit gives 0.
    /// </summary>
    public int GetSuitMatchNumber(string itemCode, List<string> heroItemCodeList)
    {
        int count = 0;

        SuitConfig set = null;
        foreach (var suitCnf in cnf_item_Suit)
        {
            for (int i = 0; i < suitCnf.target_items.Count; i++)
            {
                if (SuitItemConfig.ConvertName2Code(suitCnf.target_items[i].name) == itemCode)
                {
                    set = suitCnf;
                    break;
                }
            }
        }

        if (set != null)
        {
            for (int i = 0; i < set.target_items.Count; i++)
            {
                for (int j = 0; j < heroItemCodeList.Count; j++)
                {
                    if (SuitItemConfig.ConvertName2Code(set.target_items[i].name) == heroItemCodeList[j])
                    {
                        count++;
                        break;
                    }
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Matches any ItemConfig subtype whose item_code equals code.
    /// </summary>
    private struct _FindConfig
    {
        public string code;

        public bool Finding<T>(T cnf) where T : ItemConfig
        {
            return cnf.item_code == code;
        }
    }

	/// <summary>
	/// Returns the first gift config whose item_code equals code, or null.
	/// </summary>
	public GiftConfig GetGiftByCode(string code)
	{
		for(int i=0;i<cnf_item_gifts.Count;i++)
		{
			if(code==cnf_item_gifts[i].item_code)
			{
				return cnf_item_gifts[i];
			}
		}
		return null;
	}
}
