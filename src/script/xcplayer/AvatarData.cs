// 士兵数据
public class AvatarData : ObjectData
{
	public bool friend;				// 是否己方

	public AvatarData()
	{
	}

	public AvatarData(EFObjectID objectID, int level, MapPos pos, bool friend)
	{
		this.objectID = (int)objectID;
		this.level = level;
		leftTopPos = EFUtility.TwoDimenToOneDimen(pos, ObjectType.OT_Avatar);
		leftTopEditOrgPos = leftTopPos;
		this.friend = friend;
	}
}
