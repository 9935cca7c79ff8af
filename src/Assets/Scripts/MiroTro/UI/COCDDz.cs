/// <summary>
/// 资源变化的来源（ChangeResource/InitGold/InitFood的原因参数）
/// </summary>
public static class COCDDz
{
    public static class MethodType
    {
        public const int TechnologyReward = 21;     // 帝国科技的掠夺加成
        public const int TournamentReward = 22;     // 锦标赛奖励
        public const int LocalGame = 13;            // 单机战斗结算(不计入收支统计)
    }
}
