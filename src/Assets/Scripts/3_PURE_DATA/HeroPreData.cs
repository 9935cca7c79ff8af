/*
 * Describes a hero's static configuration: combat parameters, display ratings, unlock costs and
 * per-star stat tables whose values grow linearly with level. GetUpgradeData picks a stat table
 * from a star value, and that table's getters turn a level into final stats. Unlock checks read a
 * per-star soul count array and compare it with how many of the unlock item the player owns, as
 * reported by XCItemDataManager.
 */
using System;
using UnityEngine;

[System.Serializable]
public class HeroUpgradePredefinedData
{
	public CWorseInt hitPoints;
	public CWorseFloat upHitPoints;
	public CWorseInt attackValue;
	public CWorseFloat upAttackValue;
	public CWorseInt armorValue;
	public CWorseFloat upArmorValue;
	public CWorseInt skillValue;
	public CWorseFloat upSkillValue;
	
	public CWorseInt hitRate;
	public CWorseFloat upHitRate;
	public CWorseInt dodgeRate;
	public CWorseFloat upDodgeRate;
	public CWorseInt crtRate;
	public CWorseFloat upCrtRate;
	public CWorseInt crtDPercent;
	public CWorseFloat upCrtDPercent;
	public CWorseFloat recoverPercent;
	public CWorseFloat upRecoverPercent;
	
	static int GetUpgradeValue(CWorseInt b,CWorseFloat up, int lv)
	{
		// Adds (lv-1) steps of the float increment to the base and truncates the sum. For example,
		// base 100, up 12.5 and lv 3 give 100 + 25 = 125. Level 1 yields the base value.
		return (int)((int)b + (lv-1) * (float)up);
	}
	
	public int GetHP(int lv){ return GetUpgradeValue(hitPoints, upHitPoints, lv);  }
	public int GetAttack(int lv){ return GetUpgradeValue(attackValue, upAttackValue, lv);  }
	public int GetArmor(int lv){ return GetUpgradeValue(armorValue, upArmorValue, lv);  }
	public int GetSkillAddDamage(int lv){ return GetUpgradeValue(skillValue, upSkillValue, lv);  }
	public int GetHitRate(int lv){ return GetUpgradeValue(hitRate, upHitRate, lv);  }
	public int GetDodgeRate(int lv){ return GetUpgradeValue(dodgeRate, upDodgeRate, lv);  }
	public int GetCriticalRate(int lv){ return GetUpgradeValue(crtRate, upCrtRate, lv);  }
	public int GetCriticalDamage(int lv){ return GetUpgradeValue(crtDPercent, upCrtDPercent, lv);  }
	/// <summary>
	/// Recovery stays a float, so fractional increments are kept rather than truncated.
	/// </summary>
	public float GetRecover(int lv){ return (float)recoverPercent + (lv-1) * (float)upRecoverPercent;  }
}

[Serializable]
public class HeroDisplayInfo
{
    //攻防、速射、生存
    public int attackInfo;
    public int defenceInfo;
    public int skillInfo;
    public int dexInfo;
}

[Serializable]
public class HeroUnlockAndUpStar
{
    public string itemCode;         // from sheet
    public int[] unlockSoul;        // from sheet -- 1*3*5*7
}



[System.Serializable]
public class HeroBasePredefinedData
{
    public int id; //英雄id
    public string name;

	public float uiYOffset;
	public HeroUnlockAndUpStar unlockAndUpInfo;
	public float movementSpeed;
	public float attackRange;
	public float attackInterval;
	public float attackTriggerTime;
	public FavoriteTarget favoriteTarget;
	public int additionalEffect;
	public ArmyType armyType;
	public Targets targets;
	public DamageType damageType;
	public float areaAttackRange;
	public float flightHeight;
	public bool shakeCamera;
	public EFSkillID skillID;
	public HeroDisplayInfo heroInfo;
	public HeroUpgradePredefinedData[] upgradeData;
	
	public CWorseInt heroMaxLevel;
	
	public HeroUpgradePredefinedData GetUpgradeData(int star)
	{
		// Turns a star value in tens into a table index: 20 becomes 1 and 30 becomes 2. Index 0,
		// values below 20 and any index past the array all fall back to the first table.
		star = star / 10 - 1;
		return star > 0 && star < upgradeData.Length ? upgradeData[star] : upgradeData[0];
	}
    public int GetUnlockData(int starValue)
    {
        // starValue indexes unlockSoul directly, so it must lie within the array's bounds.
        return unlockAndUpInfo.unlockSoul[starValue];
    }

    public int GetUnlockNeedFood(int starValue)
    {
        // The food cost grows linearly, so a star value of 3 needs 60000.
        return starValue * 20000;
    }

    public bool GetRequireShrineLevel(int starValue, int shrineLevel)
    {
        // Returns true when this star's requirement is at least the player's current count of the
        // unlock item.
        int requireLevel = unlockAndUpInfo.unlockSoul[starValue];

        int unlockValue = XCItemDataManager.Instance.GetItemCount(unlockAndUpInfo.itemCode);
        if (requireLevel >= unlockValue)
            return true;
        return false;
    }
}
