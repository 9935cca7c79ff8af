using System;
using ValvaTix;

/// <summary>
/// 一次使用同一道具的多个（最多count个，不超过堆叠数）
/// </summary>
public class EvtInvUseItems : EvtInvUseItem
{
    public void setTargetAndGuid(ToWhat to, Item itRef, int count)
    {
        setTargetAndGuid(to, 0, itRef.item_guid);
        AddData("num", Math.Min(count, (int)itRef.stack));
    }
}
