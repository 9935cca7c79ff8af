/// <summary>
/// 活动排名奖励状态（DailyTaskPreData.status，服务器rank_status）：0可领取，1已领取
/// </summary>
public static class DailyTaskStatus
{
    public const int CAN_GET = 0;
}
