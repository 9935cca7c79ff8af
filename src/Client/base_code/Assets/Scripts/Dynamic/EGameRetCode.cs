/// <summary>
/// 请求的返回码：负数为失败（正数由EFGlobal统一重置游戏）
/// </summary>
public enum EGameRetCode
{
    Success = 0,
    Failed_AccountState = -1,       // 账号状态异常
    Failed_UsedGiftCode = -2,       // 礼品码已使用
    Failed_GetGiftCode = -3,        // 已领取过同类礼品
}
