// 村民小屋数据：正在工作的建筑
public class HutData : BuildingData
{
	public int upgradeBuildingID;
}
