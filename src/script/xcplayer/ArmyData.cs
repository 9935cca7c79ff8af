// 部队数据：兵种、等级、数量
public class ArmyData
{
	public int avatar_id;			// EFObjectID
	public int level;
	public int num;

	public ArmyData()
	{
	}

	public ArmyData(ArmyData other)
	{
		avatar_id = other.avatar_id;
		level = other.level;
		num = other.num;
	}
}
