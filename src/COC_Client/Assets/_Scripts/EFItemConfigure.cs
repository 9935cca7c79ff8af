namespace ValvaTix
{
    /// <summary>
    /// 道具位置(Item.place)的分类
    /// </summary>
    public static class EFItemConfigure
    {
        public enum COC_ITEM_MAX
        {
            BODY = Item.InTheBag,           // 背包里
            EPO = Item.InTheBagAndLock,     // 背包里，已锁定
            PET = Item.InTheHeroAndLock,    // 英雄身上，已锁定
        }

        /// <summary>
        /// 按位置取装备(XCItemDataManager.getEquipmentCategories)
        /// </summary>
        public enum ItemType
        {
            WEAPON = Item.InAllBags,        // 背包里的全部装备
            ARMOR = Item.InAllHeros,        // 英雄身上的全部装备
        }
    }
}
