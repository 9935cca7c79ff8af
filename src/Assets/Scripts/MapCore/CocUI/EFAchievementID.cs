namespace ValvaTix.Event
{
    /// <summary>
    /// 成就ID（AchievementPreData，L.AM_NAME_*）
    /// </summary>
    public enum EFAchievementID
    {
        HERO_LEVEL = 16,    // 将任意英雄升到{0}级
    }
}
