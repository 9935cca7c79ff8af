using System.Collections.Generic;

// 帝国城堡数据：援军列表与容量
public class GuildCastleData : BuildingData
{
	public List<ArmyData> militaryList = new List<ArmyData>();
	public int totalStorage;
	public int currentStorage;
	public int lastRequestTime;
	public bool isComplete;
}
