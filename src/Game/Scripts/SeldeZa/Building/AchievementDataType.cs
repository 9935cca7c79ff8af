/// <summary>
/// 资源建筑相关的成就ID
/// </summary>
public static class AchievementDataType
{
    public const int AchievementType_CollectGold = 7;   // 收取金币
    public const int AchievementType_CollectFood = 8;   // 收取粮食
}
