/// <summary>
/// 配置表里共用的字符串常量
/// </summary>
public static class Strings
{
	public const string Empty = "";
}
