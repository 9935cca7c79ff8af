using System.Collections.Generic;
using ValvaTix;

/// <summary>
/// 背包整理：新道具、类别、品质、等级依次决定排列顺序
/// </summary>
public class GameInvSort
{
    private const int QualityRadix = 100;

    private static GameInvSort sInstance = null;
    public static GameInvSort Instance
    {
        get
        {
            if (null == sInstance)
            {
                sInstance = new GameInvSort();
            }
            return sInstance;
        }
    }

    /// <summary>
    /// 背包内的道具按权重从大到小重新占位，位置变化的道具标记为Moved，等待上传
    /// </summary>
    public void sortBagRefs(BagItemData bagData)
    {
        List<Item> bagItems = new List<Item>();
        foreach (Item it in bagData.items)
        {
            if (Item.InTheBag == it.place || Item.InTheBagAndLock == it.place)
            {
                bagItems.Add(it);
            }
        }

        bagItems.Sort(compareItem);
        for (int i = 0; i < bagItems.Count; ++i)
        {
            if (bagItems[i].position != i)
            {
                bagItems[i].position = i;
                bagItems[i].OpType = Item.CType.Moved;
            }
        }
    }

    private static int weight(Item it)
    {
        return ItemAssets.Instance.CategoryWeight(it.ItCf, it.isNew) + (int)it.ItCf.quality * QualityRadix + it.level;
    }

    private static int compareItem(Item one, Item two)
    {
        int ret = weight(two) - weight(one);
        if (ret == 0)
        {
            ret = string.CompareOrdinal(one.item_code, two.item_code);
        }
        if (ret == 0)
        {
            ret = string.CompareOrdinal(one.item_guid, two.item_guid);
        }
        return ret;
    }
}
