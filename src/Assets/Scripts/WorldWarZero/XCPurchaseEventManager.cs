/// <summary>
/// 资源收支来源（ChangeResource的原因参数）
/// </summary>
public static class XCPurchaseEventManager
{
    public enum PurchaseSource
    {
        CONST_PURCHASE_SOURCE_MINEFIELDRECOVE = 9,  // 城池修复失败退还金币
    }
}
