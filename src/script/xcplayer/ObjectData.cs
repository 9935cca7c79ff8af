// 地图对象的存储数据（建筑、士兵的同步数据基类）
public class ObjectData
{
	public int uniqueID;			// 唯一ID
	public int objectID;			// EFObjectID
	public int leftTopPos = -1;		// 左上角位置（一维坐标）
	public int leftTopEditOrgPos = -1;	// 编辑前的原始位置
	public int level;				// 等级
}
