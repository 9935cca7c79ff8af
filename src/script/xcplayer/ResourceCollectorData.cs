// 资源采集建筑（金矿、农场）数据
public class ResourceCollectorData : BuildingData
{
	public int lastClearTime;			// 上次收取时间
	public int plunderedResourceNum;	// 被掠夺的资源量
	public int ambushType;				// 伏兵兵种（EFObjectID）
	public int ambushCount;				// 伏兵数量
	public int ambOCount;				// 伏兵原始数量
}
