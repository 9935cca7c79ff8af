// 建筑存储数据
public class BuildingData : ObjectData
{
	public int buildingState;		// EFStateID
	public long updateEndTime;		// 建造/升级结束时间

	public BuildingData()
	{
	}

	public BuildingData(int objectID, int level, int leftTopPos, EFStateID state)
	{
		this.objectID = objectID;
		this.level = level;
		this.leftTopPos = leftTopPos;
		leftTopEditOrgPos = leftTopPos;
		buildingState = (int)state;
	}

	public BuildingData(EFObjectID objectID, int level, MapPos leftTop, EFStateID state)
		: this((int)objectID, level, EFUtility.TwoDimenToOneDimen(leftTop, ObjectType.OT_Building), state)
	{
	}
}
