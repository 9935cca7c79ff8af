// 兵营：解锁可训练的兵种，按等级区分（兵种的barrackLevel）
public class Barracks : EFBuilding
{
}
