/*
 * Base record for an inventory item: identity, level, experience, location and stack count, plus
 * flags for integration and the current move or placement operation. The item's config is looked
 * up lazily from item_code through ItemAssets and then cached. Benefits turns an equipment
 * config's benefit rows into totals for this item's level. CopyProperties takes the data fields
 * from another item but leaves the cached config and both flags as they are.
 */
using System.Collections.Generic;

namespace ValvaTix{
/// <summary>
/// 道具
/// </summary>
public class Item{
	
	public class Benefit{
		public EConfig.Attrs att;//关联武艺中的属性类型
		public WorseFloat val = 0.0f;//总计
		public WorseFloat upgradeVal = 0.0f;//单次增加值
		public WorseFloat enhanceVal = 0.0f;//强化加值
	}
	
	///<summary>
	/// InTheBag，表示背包内
	/// InTheHero，表示门客内
	/// InTheBuild，表示建设内
	/// </summary>
	public const int InTheBag = 0;
	public const int InTheHero = 1;
	public const int InTheBuild = 2;
	public const int InTheBagAndLock = 8;
	public const int InTheHeroAndLock = 9;
	public const int InAllBags = 100;
	public const int InAllHeros = 101;

	
	public enum CType{None=0,Moved,Placed}; 
	
	//构造顺序也并不重要，在DeserializeItems中能保证赋值到正确的属性上
	public string item_guid;
	public string item_code;
	public WorseInt level = 0;
	public WorseInt exp = 0;
	public bool isNew;
	
	public WorseInt place = 0;
	public WorseInt position = 0;
	public WorseInt stack = 0;
	
	bool mIsIntegrate;
	
	public bool IsIntegrate{
		get{return mIsIntegrate;}
		set{mIsIntegrate=value;}
	}
	
	CType mType;
	
	public CType OpType{
		get{return mType;}
		set{mType=value;}
	}
	
	

	
	/// <summary>
	/// Copies eight fields, including item_guid, so both items then share one identity;
	/// IsIntegrate, OpType and the cached config are not copied.
	/// </summary>
	public void CopyProperties(Item cIt){
		item_code = cIt.item_code;
		item_guid = cIt.item_guid;
		level = cIt.level;
		position = cIt.position;
		place = cIt.place;
		stack = cIt.stack;
		isNew = cIt.isNew;
		exp = cIt.exp;
	}
	
	/// <summary>
	/// Builds a new list on every read, one Benefit per enhance_cfgs entry, so editing the returned
	/// list does not change the item.
	/// </summary>
	public List<Benefit> Benefits{
		get{
			Benefit benInfo = null;
			EquipmentConfig equipCfg = null;
			List<Benefit> tempList = null;
			float lValue = 0.0f, upgradeValue = 0.0f;
			int ilLevel = 0;
			
			tempList = new List<Benefit>();
			equipCfg = ItCf as EquipmentConfig;
			
			// Items whose config is not an EquipmentConfig, or is null, get an empty list rather
			// than null.
			if(equipCfg == null)
				return tempList;
			
			foreach(BenefitConfig benCfg in equipCfg.enhance_cfgs)
			{
				benInfo = new Benefit();

				lValue = (float)benCfg.val;
				upgradeValue = (float)benCfg.upgradeVal;
				ilLevel = (int)level;
				
				benInfo.att = benCfg.att;
				// The total grows linearly with level: val 10, upgradeVal 2 and level 3 give 10 +
				// 2 * 3 = 16.
				benInfo.val = lValue + upgradeValue * ilLevel;
				benInfo.enhanceVal = 0;
				
				// Only an Equipment whose rif is greater than EFGlobal.ServerTimeStamp gets a
				// bonus of upgradeVal times EnhanceLevelNum, for example 2 * 5 = 10. In every
				// other case enhanceVal stays 0.
				if(this is Equipment && (Equipment)this as Equipment != null && (int)((Equipment)this as Equipment).rif > EFGlobal.ServerTimeStamp)
				{
					benInfo.enhanceVal = upgradeValue * (int)GameSettingAssets.Instance.EnhanceLevelNum;
				}
				
				tempList.Add(benInfo);
			}

			return tempList;
		}
	}
	
	ItemConfig mItCf;
	
	public ItemConfig ItCf{
		get{
			// After the first lookup the config is kept, even if item_code changes later; assign
			// ItCf to replace it.
			if(mItCf == null)
				mItCf = ItemAssets.Instance.getItemConfig(item_code);
			return mItCf;
		}
		set{mItCf=value;}
	}
}
}
