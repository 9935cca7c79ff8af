/// <summary>
/// 折扣方式（DiscntEventData.discountType）：0为固定价格，其余为按百分比
/// </summary>
public static class DiscountType
{
    public const int ABSOLUTE = 0;
}
