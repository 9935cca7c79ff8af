// 特殊装饰物数据：剩余可用资源
public class SpcDecorationData : BuildingData
{
	public int leftResource;
}
