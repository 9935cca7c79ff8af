/// <summary>
/// 服务器返回码与客户端检查出的错误码
/// </summary>
public static class NetCodeHandler
{
    // 登录结果 "login"（0 = 正常登录）
    public enum definite
    {
        use_b = 1,          // 正在被攻击
        version_e = 2,      // 版本过旧
        digest_e = 3,       // 摘要校验失败
    }

    // 客户端数据校验错误
    public enum error
    {
        V_GEM_NOT_ENOUGH = 3001,
    }

    // 服务器拒绝的数据
    public enum error_raw
    {
        V_BUILD_DATA_PROLIFE = 3903,
    }
}
