/// <summary>
/// 请求的返回码：0成功，负数为各请求自己的错误（正数由EFGlobal统一重置游戏）
/// </summary>
public static class WWWManager
{
	public const int NO_ERROR = 0;

	public const int ERROR_DIAMOND = -1;			// 钻石不足
	public const int ERROR_POPULARITY = -2;			// 人气不足
	public const int ERROR_EF_NOEMPIRE = -3;		// 没有帝国
	public const int ERROR_TECH_DATA_INVALID = -4;	// 科技数据无效

	// 帝国任务
	public const int ERROR_ET_DISABLE = -11;
	public const int ERROR_ET_UNPURCHASED = -12;
	public const int ERROR_ET_INDEX = -13;
	public const int ERROR_ET_GEM_INVALID = -14;
	public const int ERROR_ET_CLAIMED = -15;
	public const int ERROR_ET_CHANGE = -16;
	public const int ERROR_ET_PURCHASED = -17;
	public const int ERROR_ET_PARENT = -18;
	public const int ERROR_ET_TYPE = -19;
	public const int ERROR_ET_NOJOB = -20;

	// 城战
	public const int ERROR_CW_Invalid_City = -31;
	public const int ERROR_CW_InvalidPath = -32;
	public const int ERROR_CW_WrongTime = -33;
	public const int ERROR_CW_NoEmpireInfo = -34;
	public const int ERROR_CW_LessArmy = -35;
	public const int ERROR_CW_UnknownError = -36;
	public const int ERROR_CW_InProtect = -37;
	public const int ERROR_CW_UnknownPlayer = -38;
	public const int ERROR_CW_NoAvaliableTime = -39;
}
