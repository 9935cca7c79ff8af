/// <summary>
/// 获得资源的来源（ChangeResource的原因参数）
/// </summary>
public static class HarvestResource
{
    public const int ES_Gem = -1;   // 用宝石换取的资源：宝石一方已按EFUtility.EXR上报，资源一方不计入收支
}
