/// <summary>
/// 公会礼包状态（服务器state）：0可领取 1已领取 2已领完 3已过期
/// </summary>
public enum EF_EmpireGiftStatus
{
    OUTTIME = 3,
}
