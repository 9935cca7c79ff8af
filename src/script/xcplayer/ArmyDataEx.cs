using System;

// 训练队列中的一格：带槽位ID，数量用完后关闭
public class ArmyDataEx : ArmyData
{
	public Guid slotID = Guid.NewGuid();
	public bool isClose;

	public ArmyDataEx(EFObjectID id, int level, int num)
	{
		avatar_id = (int)id;
		this.level = level;
		this.num = num;
	}
}
