/// <summary>
/// 配置表条目（道具、品质、颜色、效果等）的共同标记，ItemReflector 与配表工具按此识别配置类型
/// </summary>
public interface IConfig
{
}
