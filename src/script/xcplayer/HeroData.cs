using System.Collections.Generic;
using ValvaTix;

// 英雄数据
public class HeroData : AvatarData
{
	public WorseInt starValue = 0;			// 星级
	public WorseInt hp = 0;					// 当前生命
	public WorseInt exp = 0;				// 当前经验
	public WorseInt recoverStartTime = 0;	// 开始恢复的时间
	public int slotIndex;					// 防守槽位
	public int slotAttackIndex;				// 进攻槽位
	public int defencePos = -1;				// 防守集结点位置（一维坐标）
	public int PvPPos = -1;					// 竞技场站位，-1 未上阵
	public int PvPFormID;					// 竞技场阵型
	public List<Item> equipment_list = new List<Item>();
	public int defenceEditPos = -1;			// 阵型编辑中的防守位置
	public bool IsDirty;					// 需要同步到服务器

	WorseInt mSavedHp = -1;

	// 试炼战斗：暂时补满生命，结束后恢复
	public void HpFillTempStart()
	{
		mSavedHp = hp;
		HeroUpgradePredefinedData data = EFUtility.GetHeroPreData().GetData((EFObjectID)objectID).GetUpgradeData((int)starValue);
		hp = data.GetHP(level);
	}

	public void HpFillTempEnd()
	{
		if (mSavedHp >= 0)
		{
			hp = mSavedHp;
			mSavedHp = -1;
		}
	}
}
