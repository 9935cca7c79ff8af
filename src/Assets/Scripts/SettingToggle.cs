/// <summary>
/// 服务器下发的开关位（api.getServerTS的st，GameSettingAssets.HasToggleS）
/// </summary>
public enum SettingToggle
{
    LogStackTrace = 1,  // 上报昵称被改动时的调用栈
}
