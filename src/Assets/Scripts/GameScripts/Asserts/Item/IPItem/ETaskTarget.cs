/// <summary>
/// 帝国任务的目标ID（任务ID & 0x7FF0FFFF），与L.ETD_*文本对应
/// </summary>
public enum ETaskTarget
{
	BoxOpen = 6292480,	// 累计任意祈祷{0}次
}
