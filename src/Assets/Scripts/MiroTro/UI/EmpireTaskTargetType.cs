/// <summary>
/// 帝国任务目标（任务ID去掉难度位后的值: 类别&lt;&lt;20 | 种类&lt;&lt;8 | 子项）
/// </summary>
public enum EmpireTaskTargetType
{
    // 联机战斗
    Task3_LandCount3 = 0x100100,        // 完成任意联机战斗
    Task3_WorFightCount = 0x100200,     // 联机战斗胜利
    Task3_WorStarCount2 = 0x100302,     // 联机战斗至少2星胜利
    Task3_WorStarCount3 = 0x100303,     // 联机战斗3星胜利
    Rss_Count1 = 0x100400,              // 攻击获得荣誉
    Rss_Count3 = 0x100500,              // 掠夺金币
    Rss_Count4 = 0x100600,              // 掠夺粮食

    // 反击
    Task5_LandCount3 = 0x100700,        // 进行反击
    Task5_WorFightCount = 0x100800,     // 反击胜利
    Task5_WorStarCount2 = 0x100902,     // 反击至少2星胜利
    Task5_WorStarCount3 = 0x100903,     // 反击3星胜利

    // 单机战斗
    PrTask_LandCount3 = 0x200100,       // 完成任意单机战斗
    PrTask_WorFightCount = 0x200200,    // 单机战斗胜利
    PrTask_WorStarCount2 = 0x200302,    // 单机战斗至少2星胜利
    PrTask_WorStarCount3 = 0x200303,    // 单机战斗3星胜利
    PrTask_Rss_Count1 = 0x200700,       // 单机战斗掠夺金币
    PrTask_Rss_Count2 = 0x200800,       // 单机战斗掠夺粮食

    // 收集
    Task7_CollectCount = 0x700100,      // 战斗中获得收集物品
}
