// 建筑周围的攻击目标点
public class TargetPoint
{
	public MapPos pos;		// 目标点坐标（士兵格）
	public int weight;		// 权重，越小越优先
	public int num;			// 已被占用的次数（互斥）

	public TargetPoint(int x, int y)
	{
		pos = new MapPos(x, y);
	}
}
