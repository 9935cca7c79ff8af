/// <summary>
/// 帝国任务目标：收集资源
/// </summary>
public enum TaskProductType
{
    TaskProductType_Gold_Collect = 0x300100,    // 累计收集金币
    TaskProductType_Food_Collect = 0x300200,    // 累计收集粮食
}
