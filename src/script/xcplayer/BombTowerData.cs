// 炸弹塔数据：装填的资源
public class BombTowerData : BuildingData
{
	public Resource resourceType = Resource.RESOURCE_None;
	public int resourceNum;
}
