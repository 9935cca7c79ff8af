// 陷阱数据：0 表示已触发待重置
public class TrapData : BuildingData
{
	public int effectEndTime;
}
