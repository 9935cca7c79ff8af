/// <summary>
/// 帝国任务配表中 m_CompleteValue 的特殊取值：完成值不是固定数，而是按主堂等级或荣誉计算
/// </summary>
public enum SpecialCompleteValue
{
	GoldYield_1h = -1,		// 金矿1小时产量
	GoldYield_5m = -2,		// 金矿5分钟产量
	UnSimulatedWar = -3,	// 非模拟战斗，按荣誉计算
	SimulatedWar = -4,		// 模拟战斗，按荣誉计算
}
