/// <summary>
/// 资源支出的去向（ChangeResource的原因参数，25~49为支出）
/// </summary>
public enum eResourceAwardType
{
    RE_DIRECT_TO_COFFER = 30,   // 直接付给帝国金库（金币解锁帝国任务）
}
