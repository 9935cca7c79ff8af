/// <summary>
/// 成就ID
/// </summary>
public static class AchievementType
{
    public const int Win_One = 1;   // 赢得联机战斗胜利
}
