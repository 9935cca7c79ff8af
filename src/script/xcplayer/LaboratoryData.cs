// 研究所数据
public class LaboratoryData : BuildingData
{
	public bool isResearch;
	public int researchID;			// EFObjectID
	public int researchEndTime;
}
