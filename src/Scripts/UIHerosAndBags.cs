#define SCRIPT_DEBUGGER
using UnityEngine;
using System.Collections.Generic;

public class UIHerosAndBags : MonoBehaviour
{
	static public UIHerosAndBags sInstance = null;

    // 道具所在位置(Item.place)
    public static class BagIndex
    {
        public const int Armor = ValvaTix.Item.InTheBag;
        public const int Warship = ValvaTix.Item.InTheBagAndLock;
        public const int Package1 = ValvaTix.Item.InTheHero;
        public const int Package2 = ValvaTix.Item.InTheHeroAndLock;
    }

    internal HB_SK Status { get { return mStatus; } }

    public HeroUI rootHeroUI;               // 3D挂的对象
    public UIRotateObject rotateTarget;     // 英雄旋转的链接对象
    public GameObject rootHeroCells;        //装备的父节点
    public GameObject rootHeroEquipments;   //穿着装备的游戏对象的父节点
    public GameObject rootBagCells;         //包格的父节点
    public GameObject rootBagItems;         //包内物品的父节点
    public GameObject rootDragging;         //拖动游戏对象的父节点

    public UIEventListener goPrePage;       // 向上向左翻页按钮
    public UIEventListener goNextPage;      // 向右翻页按钮
    public UILabel txtPage;                 // 翻页显示

    public GameObject itemRefSpcPrefab;     // 快速升级的模版
    public UIGrid gridHeroLevelUp;          // 物品放置的地方
    public GameObject quickLevelUpRoot;     // 快速升级的根节点

    #region "self private fields"
    private XCItemDataManager mDataMgr;
    
    private BagItemData mBagItemData;
    private int mCurHero;
    private int mCurPage;
    private int mNumberInPage;
    private int mMaxPage;

    private List<UICell> mEquipmentCells;
    private List<UIItemRef> mUiEquipments;

    private List<UICell> mItemCells;
    private List<UIItemRef> mUiItems;
    private List<ItemRefSpc> quickUpList = new List<ItemRefSpc>();

    private HB_SK mStatus;
    private HeroData mCurHeroData;

    #endregion
    public UIItemRef mSelectedItem;
    private UIItemRef tmpSelectedItem;

    private ValvaTix.Item mItRef;
    private string mTempName;


    private void Awake()
    {
        sInstance = this;
        mUiEquipments = new List<UIItemRef>();
        mUiItems = new List<UIItemRef>();
        mDataMgr = XCItemDataManager.Instance;
        if (null != mDataMgr) {
            mBagItemData = mDataMgr.SelfData;
        }

        this.quickLevelUpRoot.SetActive(false);
    }

    /// <summary>
    /// 析构，GameObject被销毁时，MonoBehaviour也会被销毁
    /// </summary>
    void OnDestroy()
    {
        sInstance = null;
    }
    private void Start()
    {
        if (null == mDataMgr)
        {
            mDataMgr = XCItemDataManager.Instance;
            mBagItemData = mDataMgr.SelfData;
        }

        if (null != rootHeroUI) {
			rootHeroUI.evtHeroTabClick = onHeroTabClick;
		}
        initCells();

        initItemCellEvents();
        initHeroCellEvents();
        initButtonEvents();

        refreshPageUI();

        mStatus = HB_SK.None;
    }

    // 检查英雄达到最大等级
    public bool CheckMaxLevel()
    {
        int maxLevel = 0;   // 最大等级
        maxLevel = EFUtility.GetHeroPreData().GetMaxLevel((EFObjectID)mCurHeroData.objectID);
        if ((int)mCurHeroData.level >= maxLevel)
        {
            return true;
        }
        return false;
    }

    private void Update()
    {
        switch (mStatus) {
            case HB_SK.None:
                mStatus = HB_SK.Init;
                break;
            case HB_SK.Init:
                mBagItemData = mDataMgr.SelfData;
                initHeroEquipments();
                GameInvSort.Instance.sortBagRefs(mBagItemData);
                initBagItems();
                mStatus = HB_SK.Ready;
                break;
            case HB_SK.InitHero:
				initHeroEquipments();
                rootHeroUI.ReinitHero((EFObjectID)mBagItemData.heros[mCurHero].objectID);    
				mStatus = HB_SK.Ready;
				break;
			case HB_SK.InitBag:
				initBagItems();
				mStatus = HB_SK.Ready;
                break;
            case HB_SK.Ready:
                break;
            default:
                break;
        }
    }

    // 装上物品
    public void itemArmed(UIItemRef uiRef)
    {
        UICell aCell = null;
        UIItemRef aRef = null;

        if (0 != uiRef.itRef.place && 8 != uiRef.itRef.place) {
            return;
        }

        // 已经带上的尝试互换
        aRef = getArmedUIItemRef(uiRef);
        if (null != aRef) {
            onHeroRefDrop(aRef, uiRef);
            return;
        }

        // 空的就直接安上
        aCell = getEquipmentCell(uiRef);
        if (null != aCell) {
            onHeroCellDrop(aCell, uiRef);
        }
    }

    // 摘下物品
    public void itemUnarmed(UIItemRef uiRef)
    {
        int aPosition = -1;
        UICell aCell = null;

        if (1 != uiRef.itRef.place && 9 != uiRef.itRef.place) {
            return;
        }

        aPosition = mDataMgr.getEmptyCell();
        if (aPosition < 0) {
            EFGlobal.instance.popupTips.PushTipAlone(COCLocalization.L.ITEM_BagFullHint);
            return;
        }
        uiRef.itRef.position = aPosition;
        aCell = getUICellByPosition(aPosition);
        setUIBagRefToBag(uiRef, aCell);

		uploadEquipItems(null, uiRef.itRef);
		// 更新装备以后的属性
		rootHeroUI.infoUI.UpdateAppendAttri();
	}
	
	public void itemUsed(UIItemRef uiRef)
	{
        Debug.Log("itemUsed" + uiRef.itRef.item_code);
        if (uiRef.itRef.stack > 1) {
			uiRef.itRef.stack -= 1;
            uiRef.refresh();
		} else {
			mDataMgr.removeItem(uiRef.itRef);
			mUiItems.Remove(uiRef);
			uiRef.evtOnBagRefDrop = null;
			uiRef.evtOnBagRefClick = null;
            GameObject.Destroy(uiRef.gameObject);
		}
    }

    // 刷新选中的UIItemRef，如果由于被合成等原因数量不足则销毁
    public void UpdateSelectItem(UIItemRef uiRef)
    {
        if (uiRef.itRef.stack > 0)
        {
            uiRef.refresh();
        }
        else
        {
            mDataMgr.removeItem(uiRef.itRef);
            mUiItems.Remove(uiRef);
            GameObject.Destroy(uiRef.gameObject);
        }
    }

    public void RefreshSelectItem(int place)
    {
        if (this.mSelectedItem != null)
        {
            this.mSelectedItem.mPlace = place;
            this.mSelectedItem.itRef.place = place;
            this.mSelectedItem.refresh();
        }
    }

    // 英雄身上，被替换的UIItemRef
    private UIItemRef getArmedUIItemRef(UIItemRef willItRef)
    {//查询装备
		if (mUiEquipments != null) {
			foreach (UIItemRef aItRef in mUiEquipments) {
	            if (isSamePart(aItRef, willItRef)) {
			        return aItRef;
				}
			}
		}
        return null;
    }

    public ValvaTix.Item getArmedUIItem(ValvaTix.Item willIt)
    { // 内部解决的方法
		if (mUiEquipments != null) {
	        foreach (UIItemRef aItRef in mUiEquipments) {
	            if (isSamePart((willIt.ItCf as EquipmentConfig), (aItRef.itRef.ItCf as EquipmentConfig))) {
	                return aItRef.itRef;
				}
			}
		}
        return null;
    }

    public UIItemRef getConsumeItemInBag(string itemCode)
    {
		if (mUiItems != null) {
			foreach (UIItemRef aItRef in mUiItems) {
				if (aItRef.itRef.item_code == itemCode) {
					return aItRef;
				}
			}
		}
        return null;
    }

    // 重新加载
    public void reload(int page)
    {
        if (page >= 0) {
            mCurPage = page;
        }
        refreshPageUI();
        mStatus = HB_SK.Init;
    }


    public void setHeroById(EFObjectID id)
    {
        int i = 0;
        int tID = (int)id;
        for (i = 0; i < mBagItemData.heros.Count; ++i)
        {
            if (tID == mBagItemData.heros[i].objectID)
            {
                mCurHero = i;
                this.mCurHeroData = mBagItemData.heros[i];
            }
        }
    }

    /// <summary>
    /// 初始化英雄身上的装备
    /// </summary>
    private void initHeroEquipments()
    {
        UIItemRef aUiEquipment = null;

        mCurHeroData = mBagItemData.heros[mCurHero];
        clearUIBagRefs(mUiEquipments);
        foreach (ValvaTix.Item aItRef in mCurHeroData.equipment_list) {
            aUiEquipment = createHeroRef(aItRef);
            if (null == aUiEquipment) {
                continue;
            } else {
                mUiEquipments.Add(aUiEquipment);
            }
        }
    }

    /// <summary>
    /// 初始化背包里的物品
    /// </summary>
    private void initBagItems()
    {
        UIItemRef aUiItem = null;
        ValvaTix.Item aItRef = null;
        int i = 0;

        clearUIBagRefs(mUiItems);
        checkBagCapacity();
        for (i = 0; i < mBagItemData.items.Count; ++i) {
            aItRef = mBagItemData.items[i];
            aUiItem = createItemRef(aItRef);
            if (null == aUiItem) {
                continue;
            }
            mUiItems.Add(aUiItem);
        }
    }

    /// <summary>
    /// 查看背包容量
    /// </summary>
    private void checkBagCapacity()
    {
        int begin = 0;
        int i = 0;
        begin = mCurPage * mNumberInPage;
        for (i=0; i<mItemCells.Count; ++i)
        {
            if (i + begin < mBagItemData.capacity)
            {
                mItemCells[i].IsLocked = false;
            }
            else
            {
                mItemCells[i].IsLocked = true;
            }
        }
    }

    /// <summary>
    /// 清空uiRefs
    /// </summary>
    /// <param name="uiRefs"></param>
    private void clearUIBagRefs(List<UIItemRef> uiRefs)
    {
        int i = 0;
        for (i = 0; i < uiRefs.Count; ++i) {
            uiRefs[i].evtOnBagRefClick = null;
            uiRefs[i].evtOnBagRefDrop = null;
            GameObject.Destroy(uiRefs[i].gameObject);
            uiRefs[i] = null;
        }
        uiRefs.Clear();
    }

    private UICell getEquipmentCell(UIItemRef uiRef)
    {
        EquipmentConfig aItCf = null;
        ValvaTix.Item aItRef = uiRef.itRef;
        ItemConfig aBoxCf = aItRef.ItCf;

        aItCf = aBoxCf as EquipmentConfig;

        if (aItCf == null) {
            System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
            #if SCRIPT_DEBUGGER
            ScriptDebugger.SendLog(aItRef.item_code + "\n" + stackTrace.ToString() + "\n" + Config.Version);
            #endif
        }

        int i = 0;
        foreach (UICell aCell in mEquipmentCells) {
            if (aCell.mParts == aItCf.part) {
                return aCell;
            }
            ++i;
        }
        return null;
    }

    /// <summary>
    /// 创建英雄装备对象所需资源
    /// </summary>
    /// <param name="itRef">物品引用</param>
    /// <returns></returns>
    private UIItemRef createHeroRef(ValvaTix.Item itRef)
    {
        UIItemRef aUiEquipment = null;

        if (1 != itRef.place && 9 != itRef.place) {
            return null;
        }

        aUiEquipment = mDataMgr.createUIItemRef(rootHeroEquipments, rootDragging, itRef);
        aUiEquipment.cell = getEquipmentCell(aUiEquipment);
        if (aUiEquipment.cell.mParts == EConfig.Parts.recall || aUiEquipment.cell.mParts == EConfig.Parts.skill) {
            aUiEquipment.mTargetZoom = 0.75f;
        } else {
            aUiEquipment.mTargetZoom = 1.0f;
        }
        
		aUiEquipment.evtOnBagRefClick = onBagRefClick;	

        aUiEquipment.evtOnBagRefDrop = onHeroRefDrop;
        aUiEquipment.refresh();

        return aUiEquipment;
    }

    /// <summary>
    /// 创建背包里物品对象所需资源
    /// </summary>
    /// <param name="itRef">物品引用</param>
    /// <returns></returns>
    private UIItemRef createItemRef(ValvaTix.Item itRef)
    {
        UICell aCell = null;
        UIItemRef aUiItem = null;

        if (0 != itRef.place && 8 != itRef.place) {
            return null;
        }
        aCell = getUICellByPosition((int)itRef.position);
        if (null == aCell) {
            return null;
        }

        aUiItem = mDataMgr.createUIItemRef(rootBagItems, rootDragging, itRef);
        aUiItem.cell = aCell;
        aUiItem.evtOnBagRefClick = onBagRefClick;
        aUiItem.evtOnBagRefDrop = onBagRefDrop;
        aUiItem.refresh();

        return aUiItem;
    }

    private void initCells()
    {
        int maxPage = 0;
        mItemCells = mDataMgr.getSortUICells(rootBagCells, true);
        mCurPage = 0;
        mNumberInPage = mItemCells.Count;

        mMaxPage = mBagItemData.capacity / mNumberInPage + 1;
        maxPage = (int)ItemAssets.Instance.maxCapacity;
        maxPage /= mNumberInPage;
        if (mMaxPage > maxPage) {
            mMaxPage = maxPage;
        }

        mEquipmentCells = mDataMgr.getSortUICells(rootHeroCells);
    }
    private void initItemCellEvents()
    {
        foreach (UICell aCell in mItemCells) {
			aCell.evtOnCellClick = onCellClick;
            aCell.evtOnCellDrop = onCellDrop;
        }
    }
    private void initHeroCellEvents()
    {
        foreach (UICell aCell in mEquipmentCells) {
            aCell.evtOnCellDrop = onHeroCellDrop;
        }
    }

    private void initButtonEvents()
    {
        goPrePage.onClick = onPageClick;
        goNextPage.onClick = onPageClick;
    }

    private int getCellPosition(UICell cell)
    {
        int rt = 0;
        rt = mItemCells.IndexOf(cell);
        rt = rt + mCurPage * mNumberInPage;

		return rt;
    }
    private void refreshPageUI()
    {
        txtPage.text = (mCurPage + 1) + "/" + mMaxPage;
    }

    private int RequiredGem
    {
        get
        {
            int value = 0;
            int capacity = (int)XCItemDataManager.Instance.SelfData.capacity;
            int cellGem = (int)ItemAssets.Instance.cellGem;
            if (capacity < cellGem)
            {
                value = 10;
            }
            else
            {
                int temp = (capacity - cellGem) / cellGem;
                value = ((temp + 1) * 50);
            }
            return value;
        }
    }
    
    private void onCellClick(UICell cell)
    {
        if (cell.IsLocked)
        {
            UIItemPromptBox.sInstance.Open(new System.Action<int>(OnConfirmUnlockCells), 
                    COCLocalization.L.ITEM_BuyBagCapacity, RequiredGem);
        }
    }

    /// <summary>
    /// 确认是否解锁格子
    /// </summary>
    /// <param name="result"></param>
    private void OnConfirmUnlockCells(int result)
    {
        if (result <= 0)
        {
            return;
        }
        if (XCPlayerManager.instance.Player.GetGem() < RequiredGem)
        {
            BrareVioManager.instance.gemPrompUI.EnterGemShop();   //显示钻石不足提示
        }
        else
        {
            // 发送解锁格子的操作
            XCItemDataManager.Instance.buyBagCapacity();
        }
    }

    /// <summary>
    /// 刷新背包可用格子数量
    /// </summary>
    /// <param name="capacity"></param>
    public void refreshBagCapacity(int capacity)
    {
        int maxPage = 0;

        mBagItemData.capacity = capacity;
        mMaxPage = mBagItemData.capacity / mNumberInPage + 1;
        maxPage = (int)ItemAssets.Instance.maxCapacity;

        maxPage /= mNumberInPage;
        if (mMaxPage > maxPage) {
            mMaxPage = maxPage;
        }
        checkBagCapacity();
        refreshPageUI();
    }

    private void onCellDrop(UICell dropCell, UIItemRef dragRef)
    {
        bool isBagDownEquip = false;

        // 格子上了锁,物品返回移动前的原位置
        if (dropCell.IsLocked == true)
        {
            dragRef.refresh();
            return;
        }

        if (0 == dragRef.itRef.place || 8 == dragRef.itRef.place) {
            // 来自背包，包内移动，属于系统排序需要
            dragRef.itRef.OpType = ValvaTix.Item.CType.Moved;
        } else if (1 == dragRef.itRef.place || 9 == dragRef.itRef.place) {
            // 来自英雄身上的目标，需要上传
            isBagDownEquip = true;
        }
        setUIBagRefToBag(dragRef, dropCell);

        if (isBagDownEquip) {
            uploadEquipItems(null, dragRef.itRef);
			// 更新装备以后的属性
			rootHeroUI.infoUI.UpdateAppendAttri();
        }
    }

    private void onHeroCellDrop(UICell dropCell, UIItemRef dragRef)
    {

        if (1 == dragRef.itRef.place || 9 == dragRef.itRef.place) {
            return;
        }
        EquipmentConfig dragPart = dragRef.itRef.ItCf as EquipmentConfig;

        if (!(dragRef.itRef.ItCf is SkillConfig) && dropCell.mParts == EConfig.Parts.skill) {
            /*Error ID 2225检查英雄是否穿戴技能*/
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_WarningNotSkill);
        } else if (!(dragRef.itRef.ItCf is RecallConfig) && dropCell.mParts == EConfig.Parts.recall) {
            /*Error ID 65225检查英雄是否穿戴召唤师*/
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_WarningNotRecall);
        } else if (!(dragRef.itRef.ItCf is EquipmentConfig)) {
            /*Error ID 4225检查英雄是否穿戴装备*/
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_WarningNotEquipment);
        } else if (dropCell.mParts == EConfig.Parts.all_equip) {
            itemArmed(dragRef);
        } else if (dropCell.mParts != dragPart.part) {
            /*Error ID 75225检查拖动到的格子和装备类型是否一致*/
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_WarningDifferentParts);
        }
        // 检查英雄职业是否满足
        else if (!CheckMatchHero(dragPart))
        {
            /*Error ID 3225检查英雄职业是否符合要求*/
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_WarningDifferentHero);
        }
        else if (XCPlayerManager.instance.Player.GetLevel() < dragPart.PlayerLevelRequirement)
        {
            /*Error ID 2925检查角色等级是否满足*/
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_WarningRequiredLv);
        }
        else if (mCurHeroData.level < dragPart.HeroLevelRequirement)
        {
            /*Error ID 4925检查英雄等级是否满足*/
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_WarningRequiredHeroLv);
        }
        else
        {
            setUIBagRefToHero(dragRef, dropCell);

            // 装备后刷新一下英雄3D
            uploadEquipItems(dragRef.itRef, null);
            // 更新装备以后的属性
            rootHeroUI.infoUI.UpdateAppendAttri(dropCell);
            // 装备后发任务事件
            RuntimeTask.OnEquipHero();
        }
    }

    // 检查能否装备主人
    private bool CheckMatchHero(EquipmentConfig eCf)
    {
        bool ret = false;
        string heroClassName = ((EFObjectID)mCurHeroData.objectID).ToString().Substring(4);

        foreach (EConfig.HeroClass hClass in eCf.occupation_requirements)
        {
            if( hClass == EConfig.HeroClass.All || heroClassName.Equals(hClass.ToString()))
            {
                ret = true;
                break;
            }
        }
        return ret;
    }
    
    /// <summary>
    /// 物品与物品之间的拖拽，通知MediaManager
    /// </summary>
    /// <param name="dropRef"></param>
    /// <param name="dragRef"></param>
    private void onBagRefDrop(UIItemRef dropRef, UIItemRef dragRef)
    {
        UICell aCell = null;
        EquipmentConfig dropItCf = null;

		if (1 == dragRef.itRef.place || 9 == dragRef.itRef.place) {// hero => bag
			/*Error ID 8225检查目标格子和装备的类型是否一致*/
			if (!isSamePart(dropRef, dragRef)) {
				EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_WarningDifferentParts);
				return;
			}
			
			dropItCf = dropRef.itRef.ItCf as EquipmentConfig;
			
			/*Error ID 9250找到已装备的物品的配置文件,检查英雄职业是否符合要求*/
			if (!CheckMatchHero(dropItCf))
			{
				EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_WarningDifferentHero);
				return;
			}
			
			if (XCPlayerManager.instance.Player.GetLevel() < dropItCf.PlayerLevelRequirement)
			{
				/*Error ID 1751检查角色等级是否满足*/
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_WarningRequiredLv);
				return;
			}
			
			if (mCurHeroData.level < dropItCf.HeroLevelRequirement)
			{
				/*Error ID 2751检查英雄等级是否满足*/
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_WarningRequiredHeroLv);
				return;
			}
			
            setUIBagRefToBag(dragRef, dropRef.cell);
			setUIBagRefToHero(dropRef, getEquipmentCell(dropRef));
			uploadEquipItems(dropRef.itRef, dragRef.itRef);
		} else {// bag <=> bag
			aCell = dragRef.cell;
			setUIBagRefToBag(dragRef, dropRef.cell);
            setUIBagRefToBag(dropRef, aCell);
            dragRef.itRef.OpType = ValvaTix.Item.CType.Moved;
            dropRef.itRef.OpType = ValvaTix.Item.CType.Moved;
		}

		// 更新装备以后的属性
		rootHeroUI.infoUI.UpdateAppendAttri();
    }

    private bool stackSameItems(UIItemRef one, UIItemRef two)
    {
        ItemConfig itCf = null;
        int addNumber = 0;

        if (one.itRef.item_code != two.itRef.item_code) {
            return false;
        }
        itCf = one.itRef.ItCf;
        if (itCf.max_stack <= 1) {
            return false;
        }
        if (one.itRef.stack >= itCf.max_stack) {
            return true;
        }

        addNumber = itCf.max_stack - one.itRef.stack;
        if (addNumber >= two.itRef.stack) {
            addNumber = (int)two.itRef.stack;
            one.itRef.stack += addNumber;
            one.refresh();
            mDataMgr.removeItem(two.itRef);
            mUiItems.Remove(two);
            two.evtOnBagRefClick = null;
            two.evtOnBagRefDrop = null;
            GameObject.Destroy(two.gameObject);
        } else {
            one.itRef.stack += addNumber;
            two.itRef.stack -= addNumber;
            one.refresh();
            two.refresh();
        }

        return true;
    }

    private void onHeroRefDrop(UIItemRef dropRef, UIItemRef dragRef)
    {
        UICell aCell = null;
        EquipmentConfig dragItCf = null;
        if (0 != dragRef.itRef.place && 8 != dragRef.itRef.place) {
            return;
        }

		/*Error ID 5225检查目标格子和装备的类型是否一致*/
		if (!isSamePart(dropRef, dragRef)) {
			EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_WarningDifferentParts);
			return;
		}

        dragItCf = dragRef.itRef.ItCf as EquipmentConfig;

        /*Error ID 6250找到已装备的物品的配置文件,检查英雄职业是否符合要求*/
        if (!CheckMatchHero(dragItCf))
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_WarningDifferentHero);
            return;
        }

        if (XCPlayerManager.instance.Player.GetLevel() < dragItCf.PlayerLevelRequirement)
        {
            /*Error ID 6751检查角色等级是否满足*/
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_WarningRequiredLv);
            return;
        }

        if (mCurHeroData.level < dragItCf.HeroLevelRequirement)
        {
            /*Error ID 7751检查英雄等级是否满足*/
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_WarningRequiredHeroLv);
            return;
        }

        aCell = dragRef.cell;

        setUIBagRefToBag(dropRef, aCell);
        setUIBagRefToHero(dragRef, getEquipmentCell(dragRef));

        uploadEquipItems(dragRef.itRef, dropRef.itRef);
		
		// 更新装备以后的属性
		rootHeroUI.infoUI.UpdateAppendAttri(getEquipmentCell(dragRef));
    }

    /// <summary>
    /// 判断是否为相同部位的装备
    /// </summary>
    /// <param name="one"></param>
    /// <param name="two"></param>
    /// <returns></returns>
    private bool isSamePart(UIItemRef one, UIItemRef two)
    {
        EquipmentConfig oneItCf = null;
        EquipmentConfig twoItCf = null;

        oneItCf = one.itRef.ItCf as EquipmentConfig;
        twoItCf = two.itRef.ItCf as EquipmentConfig;
        if (oneItCf == null || twoItCf == null) {
            return false;
        }
        if (oneItCf.part == twoItCf.part) {
            return true;
        }
        return false;
    }

    //
    // 判断是否为相同部位的装备
    //
    private bool isSamePart(EquipmentConfig oneCf, EquipmentConfig twoCf)
    {
        if (oneCf == null || twoCf == null) {
            return false;
        }
        if (oneCf.part == twoCf.part) {
            return true;
        }
        return false;
    }

    private void setUIBagRefToBag(UIItemRef uiRef, UICell cell)
    {
        int position = 0;

        if (0 != uiRef.itRef.place && 8 != uiRef.itRef.place) {
            mCurHeroData.equipment_list.Remove(uiRef.itRef);
            mUiEquipments.Remove(uiRef);
            uiRef.evtOnBagRefDrop = onBagRefDrop;
            if (null != cell) {
                mUiItems.Add(uiRef);
            }
            if (GameSettingAssets.Instance.hasItemSystem)
            {
                if (mDataMgr.onEquipmentChanged != null)
                {
                    mDataMgr.onEquipmentChanged(cell);
                }
            }
        }
        if (uiRef.itRef.place == 9 || uiRef.itRef.place == 8)
        {
            uiRef.itRef.place = 8;
        }
        else
        {
            uiRef.itRef.place = 0;
        }

        if (null != cell) {
            uiRef.setParent(rootBagItems, false);
            position = getCellPosition(cell);
            uiRef.itRef.position = position;
            uiRef.cell = cell;
            uiRef.mTargetZoom = 1.0f;
            uiRef.refresh();
        } else {
            uiRef.evtOnBagRefDrop = null;
            uiRef.evtOnBagRefClick = null;
            GameObject.Destroy(uiRef.gameObject);
        }
    }

    private void setUIBagRefToHero(UIItemRef uiRef, UICell cell)
    {

        if (1 != uiRef.itRef.place && 9 != uiRef.itRef.place) {
            mUiItems.Remove(uiRef);
            mCurHeroData.equipment_list.Add(uiRef.itRef);
            uiRef.evtOnBagRefDrop = onHeroRefDrop;
            mUiEquipments.Add(uiRef);
            if (GameSettingAssets.Instance.hasItemSystem)
            {
                if (mDataMgr.onEquipmentChanged != null)
                {
                    mDataMgr.onEquipmentChanged(cell);
                }
            }
        }
        uiRef.setParent(rootHeroEquipments, false);
        if (8 == uiRef.itRef.place) {
            uiRef.itRef.place = 9;
        } else {              
            uiRef.itRef.place = 1;
        }
        uiRef.cell = getEquipmentCell(uiRef);
        if (cell.mParts == EConfig.Parts.skill || cell.mParts == EConfig.Parts.recall) {
            uiRef.mTargetZoom = 0.75f;
        } else {
            uiRef.mTargetZoom = 1.0f;
        }
        uiRef.refresh();
    }

    /// <summary>
    /// 添加物品（战斗胜利会用到）
    /// </summary>
    /// <param name="itCf"></param>
    public void addItemToBag(ItemConfig itCf)
    {
        ValvaTix.Item aItRef = null;
        UIItemRef aUiRef = null;

        aItRef = mDataMgr.addItemToBag(itCf);
        if (aItRef == null) {
            return;
        }

        aUiRef = getUIBagRef(aItRef);
        if (null != aUiRef) {
            aUiRef.refresh();
        }
        else
        {
            aUiRef = createItemRef(aItRef);
            if (null != aUiRef) { // 在本界面创建了物品指示
                mUiItems.Add(aUiRef);
            }
		}
    }

    /// <summary>
    /// 获取背包里指向物品的Ui指示引用
    /// </summary>
    /// <param name="itRef"></param>
    /// <returns></returns>
    private UIItemRef getUIBagRef(ValvaTix.Item itRef)
    {
        foreach (UIItemRef aUiRef in mUiItems) {
            if (itRef == aUiRef.itRef) {
                return aUiRef;
            }
        }
        return null;
    }

    internal UIItemRef GetUIItemRef(ValvaTix.Item it)
    {
        return getUIBagRef(it);
    }

    /// <summary>
    /// 通过位置获取包格
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    private UICell getUICellByPosition(int pos)
    {
        int begin = 0;
        begin = mCurPage * mNumberInPage;
        if (pos >= begin && pos < begin + mNumberInPage) {
            return mItemCells[pos - begin];
        }
        return null;
    }

    private void onBagRefClick(UIItemRef uiRef)
    {
		UIItemDialogBox aDlg = UIItemDialogBox.sInstance;
        if (null == aDlg) {
            return;
        }

        mSelectedItem = uiRef;
        ValvaTix.Item item = uiRef.itRef;

        ItemConfig iCfg = item.ItCf;
        if (iCfg is EquipmentConfig)
        {
            int place = (int)uiRef.itRef.place;
            if (place == 0 || place == 8)
            {
                //准备装备

                UIItemRef armedItem = getArmedUIItemRef(uiRef);

                if (null != armedItem)
                {
                    aDlg.OpenDialogArmed(item, armedItem.itRef, () => { onEquipmentClick(); }, () => { onItemDestroy(); });
                }
                else
                {
                    aDlg.OpenDialogArmed(item, null, () => { onEquipmentClick(); }, () => { onItemDestroy(); });
                }
            }
            else if (place == 1 || place == 9)
            {
                //卸载装备
                aDlg.OpenDialogUnArmed(uiRef.itRef, () => { onEquipmentClick(); }, () => { onEnhanceSelectClick(); });
            }
        }
        else if (iCfg is ConsumableConfig)
        {
            aDlg.OpenDialogUsed(item, () => { onConsumeClick(); }, () => { onItemDestroy(); });
        }
        else if (iCfg is GiftConfig)
        {
            aDlg.OpenDialogUsed(item, () => { onConsumeClick(); }, () => { onItemDestroy(); });
        }
        else
        {
            aDlg.OpenDialogWithItem(item, () => { onItemDestroy(); });
        }
    }


    #region UI按钮回调函数
    private void onEnhanceClick()
    {
        OpenBlacksmithshop();
    }

    private void onEnhanceSelectClick()
    {
        OpenBlacksmithshop(true);
    }
    
    private void onEquipmentClick()
    {
        UIItemRef aSelectedItem = mSelectedItem;

        if (null == aSelectedItem) {
            return;
        }
        ValvaTix.Item item = aSelectedItem.itRef;
		
        if (!(item.ItCf is EquipmentConfig)) {
            return;
        }

        int place = (int)item.place;
        if (place == 0 || place == 8) {
            //预备装备
            itemArmed(aSelectedItem);
        } else if (place == 1 || place == 9) {
            //卸载装备
            itemUnarmed(aSelectedItem);
        }
        mSelectedItem = null;
    }

    private void onConsumeClick()
    {
		int maxLevel = 0;
		if (null == mSelectedItem) {
			return;
		}
		if (mSelectedItem.itRef.ItCf is ConsumableConfig)
		{
			maxLevel = EFUtility.GetHeroPreData().GetMaxLevel((EFObjectID)mCurHeroData.objectID);
			if (mCurHeroData.level >= maxLevel)
			{
				foreach (ValvaTix.Item.Benefit benefit in mSelectedItem.itRef.Benefits)
				{
					//增加经验，主界面+号点击
					if (benefit.att == EConfig.Attrs.exp)
					{
                        /*Error ID 10751主页背包吃经验药水时判断等级*/
                        EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_HeroMaxLv);
                        return;
					}
				}
			}
			
            int oilAdded = 0;
            int goldAdded = 0;
            int ironAdded = 0;
            bool cantSendChat = false;
            bool noGuildChat = false;
            bool freeChat = false;
            bool needShortenBuildTime = false;
			bool heroBlood = false;
			bool warBlood = false;
            bool itemLantern = false;
			
			ConsumableConfig consume = mSelectedItem.itRef.ItCf as ConsumableConfig;
			foreach(BenefitConfig item in consume.effects)
			{
				if (item.att == EConfig.Attrs.gold)
				{
					goldAdded += (int)((float)item.val);
				}
				else if (item.att == EConfig.Attrs.oil)
				{
					oilAdded += (int)((float)item.val);
				}
				else if (item.att == EConfig.Attrs.iron)
				{
					ironAdded += (int)((float)item.val);
				}
				//邀请聊天
				else if (item.att == EConfig.Attrs.chat_invite)
				{
					noGuildChat = true;
				}
				//求助聊天
				else if (item.att == EConfig.Attrs.chat_ask)
				{
					cantSendChat = true;
				}
				//自由聊天
				else if (item.att == EConfig.Attrs.chat_free)
				{
					freeChat = true;
				}
                /*建造缩短时间*/
                else if (item.att == EConfig.Attrs.build_time)
                {
                    needShortenBuildTime = true;
                }
				/*英雄活力值*/
				else if (item.att == EConfig.Attrs.hero_blood)
				{
					heroBlood = true;
				}
				/*战斗活力值*/
				else if (item.att == EConfig.Attrs.war_blood)
				{
					warBlood = true;
				}
                else if (item.att == EConfig.Attrs.lantern)
                {
                    itemLantern = true;
                }
            }
			
			if (goldAdded > 0)
			{
                int GoldMax = XCPlayerManager.instance.Player.GetGoldMax();
                int goldPou = XCPlayerManager.instance.Player.GetGold() + goldAdded - GoldMax;///获得金币超出仓库的总金额
				if (goldPou > 0)
				{
					EFGlobal.instance.dialogUI.InitComplex(new DialogUI.deResult(onResouceFullCallback), 
                            string.Format(COCLocalization.L.MSG_GoldFullTips, goldPou), COCLocalization.L.SBM_WARNING);
					return;
				}
			}
			
			if (oilAdded > 0)
			{
                int FoodMax = XCPlayerManager.instance.Player.GetFoodMax();
                int foodPou = XCPlayerManager.instance.Player.GetFood() + oilAdded - FoodMax;
				if (foodPou > 0)
				{
					EFGlobal.instance.dialogUI.InitComplex(new DialogUI.deResult(onResouceFullCallback), 
                            string.Format(COCLocalization.L.MSG_FoodFullTips, foodPou), COCLocalization.L.SBM_WARNING);
					return;
				}
			}
			
			if (ironAdded > 0)
			{
				if (mDataMgr.IsFull)
				{
					/*Error ID 12751背包满时使用铁需要弹出提示*/
					EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_BagFullHint);
				}
				else
				{
					EFGlobal.instance.dialogUI.InitComplex(new DialogUI.deResult(onResouceFullCallback), 
							COCLocalization.L.MSG_GetIronTips);
				}
				return;
			}
			
			if (noGuildChat)
			{
				if (XCPlayerManager.instance.Player.GuildInfo.HasGuild)
				{
					EFGlobal.instance.dialogUI.InitComplex(new DialogUI.deResult(onGlobalChatInviteCallback), 
							COCLocalization.L.ITEM_ChatInviteUseTips);
				}
				else
				{
					EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.CT_NoGuild);
				}
				return;
			}
			
			if (cantSendChat)
			{
				if (XCPlayerManager.instance.Player.GuildInfo.HasGuild)
				{
					EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.CT_HasGuild);
				}
				else
				{
					EFGlobal.instance.dialogUI.InitComplex(new DialogUI.deResult(onGlobalChatAskCallback), 
							COCLocalization.L.ITEM_ChatAskUseTips);
				}
				return;
			}
			
			if (freeChat)
			{
				EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.ITEM_ChatFreeTips);
				return;
			}
			
			if (needShortenBuildTime)
			{
				EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.ITEM_BuildSpeedUpTips);
				return;
			}
			
			if (heroBlood)
			{
				EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.ITEM_HeroBloodTips);
				return;
			}
			
			if (warBlood)
			{
				EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.ITEM_WarBloodTips);
				return;
			}
            if (itemLantern)
            {
                if (XCItemDataManager.Instance.IsFull)
                {
					/*Error ID 14751背包满时打开灯笼需要弹出提示*/
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_BagFullHint);
                    return;
                }
                else
                {
                    EFGlobal.instance.dialogUI.InitComplex(new DialogUI.deResult(LanternCallBackHandle),
                            COCLocalization.L.IET_LanternOpenTips);
                    return;
                }
            }
		} 
		else if (mSelectedItem.itRef.ItCf is GiftConfig)
		{
			if (mDataMgr.IsFull)
			{
				/*Error ID 15751背包满时打开钱箱需要弹出提示*/
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_BagFullHint);
                return;
            }
        }
		
		onConsumeUsed(mSelectedItem);//使用物品回调下

        mSelectedItem = null;
    }

    private void LanternCallBackHandle(bool ret)
    {
        if (ret)
        {
            onConsumeUsed(mSelectedItem);
            mSelectedItem = null;
        }
    }

    //邀请聊天
    private void onGlobalChatInviteCallback(bool ret)
    {
        if (ret)
        {
            onConsumeUsed(mSelectedItem);
            mSelectedItem = null;
        }
    }
    //求助聊天
    private void onGlobalChatAskCallback(bool ret)
    {
        if (ret)
        {
            onConsumeUsed(mSelectedItem);
            mSelectedItem = null;
        }
    }
    private void onResouceFullCallback(bool ret)
    {
        if (ret)
        {
            onConsumeUsed(mSelectedItem);
            mSelectedItem = null;
        }
    }

    public void onConsumeUsed(UIItemRef selectItem)
    {
        if (selectItem.itRef.ItCf is ConsumableConfig && CheckMaxLevel())
        {   
            int itemID = System.Convert.ToInt32((selectItem.itRef.ItCf as ConsumableConfig).item_code);

            if (itemID >= 2010001 && itemID <= 2011006)
            {
                /*Error ID 10225万能选择英雄吃药水时,判断英雄等级*/
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_HeroMaxLv);
                ProcessingMask.Hide();
                return;
            }
        }

        sendUseItemEvent(selectItem.itRef, mCurHeroData, selectItem);
    }

    /// <summary>
    /// 销毁物品
    /// </summary>
    private void onItemDestroy()
    {
        ItemConfig aItemCf = null;
        string aStr = null;
        aItemCf = mSelectedItem.itRef.ItCf;

        // 丢弃前需要二次确认
        aStr = string.Format(COCLocalization.L.ITEM_DiscardHint, COCLocalization.L.GetString(aItemCf.sprite));
		
        EFGlobal.instance.dialogUI.InitComplex(confirmDiscard, aStr);
    }

    // 确认丢弃
    private void confirmDiscard(bool bDiscard)
    {
        if (!bDiscard) {
            return;
        }

        sendSmashItemEvent(mSelectedItem.itRef);
        mDataMgr.removeItem(mSelectedItem.itRef);
        mUiItems.Remove(mSelectedItem);

        GameObject.Destroy(mSelectedItem.gameObject);
    }


    /// <summary>
    /// 包的翻页
    /// </summary>
    /// <param name="go"></param>
    private void onPageClick(GameObject go)
    {
        if (go == goPrePage.gameObject) {
            --mCurPage;
            if (mCurPage < 0) {
                mCurPage = mMaxPage - 1;
            }
            refreshPageUI();
            mStatus = HB_SK.InitBag;
        }
        if (go == goNextPage.gameObject) {
            ++mCurPage;
            if (mCurPage >= mMaxPage) {
                mCurPage = 0;
            }
            refreshPageUI();
            mStatus = HB_SK.InitBag;
        }
    }

    private void onHeroPreClick()
    {
        --mCurHero;
        if (mCurHero < 0) {
            mCurHero = mBagItemData.heros.Count - 1;
        }
		mStatus = HB_SK.InitHero;
    }

    private void onHeroNextClick()
    {
        ++mCurHero;
        if (mCurHero >= mBagItemData.heros.Count) {
            mCurHero = 0;
        }
		mStatus = HB_SK.InitHero;
    }

    private void onBagSortClick(GameObject go)
    {
        UIFortune.instance.ShowFortune();
    }

    /// <summary>
    /// 选择装备页
    /// </summary>
    /// <param name="tab"></param>
    private void onHeroTabClick(int tab)
    {
        if(tab == 0)
        {
            rootHeroCells.SetActive(true);
            rootHeroEquipments.SetActive(true);
        }
        else
        {
            rootHeroCells.SetActive(false);
            rootHeroEquipments.SetActive(false);
        }
    }

    private void onSaveClick(GameObject go)
    {
        mDataMgr.saveData();
    }

    private void OpenBlacksmithshop()
    {
        OpenBlacksmithshop(false);
    }
    private void OpenBlacksmithshop(bool needSelect)
    {
        HeroUI.instance.SendMessage("OnCloseImmediately", SendMessageOptions.DontRequireReceiver);
        if (null == UIBlacksmithshopCreator.sInstance)
        {
            UIBlacksmithshopCreator.create();
        }
        else
        {
            UIBlacksmithshopCreator.sInstance.Open();
        }
        if (needSelect)
        {
            UIBlacksmithshopCreator.sInstance.SetIntegrateTargetID(mSelectedItem.itRef.item_guid);
        }

    }
    #endregion
    /// <summary>
    /// 上传移动位置的物品
    /// </summary>
    public void uploadMovedItems()
    {
        EvtInvMoveItems evt = null;
        List<ValvaTix.Item> items = mDataMgr.MovedItems;

        if (items == null || items.Count <= 0) {
            return;
        }
        evt = new EvtInvMoveItems();
        evt.setMovedItems(mDataMgr.MovedItems);
        WorseAgent.PushMessage(evt);
    }

    /// <summary>
    /// 发送使用物品事件
    /// </summary>
    /// <param name="itRef"></param>
    /// <param name="hero"></param>
    public bool sendUseItemEvent(ValvaTix.Item itRef, HeroData hero, UIItemRef selectItem)
    {
        EvtInvUseItem evt = null;
		mItRef = itRef;

		tmpSelectedItem = selectItem;

        if (itRef.ItCf is ConsumableConfig) {

			evt = new EvtInvUseItem();
            int itemID = System.Convert.ToInt32((itRef.ItCf as ConsumableConfig).item_code);

            if (itemID >= 2020001 && itemID <= 2030003)
            {
                evt.setTargetAndGuid(EvtInvUseItem.ToWhat.Rseource, 0, itRef.item_guid, selectItem);
                WorseAgent.PushMessage(evt);
            }
            // 聊天药剂 2040001 - 2040002
            else if (itemID >= 2040001 && itemID <= 2040002)
            {
				evt.setTargetAndGuid(EvtInvUseItem.ToWhat.Chat, 0, itRef.item_guid, selectItem);
                WorseAgent.PushMessage(evt);
            }
            // 铁矿开采药剂 2050001 - 2050003
            else if (itemID >= 2050001 && itemID <= 2050003)
            {
                EvtInvUseItems multiEvt = new EvtInvUseItems();
                multiEvt.setTargetAndGuid(EvtInvUseItem.ToWhat.Iron, itRef, int.MaxValue);

                WorseAgent.PushMessage(multiEvt);
            }
            // 更名卡
            else if (itemID == 2060001)
            {
                EFGlobal.instance.dialogUI.InitComplex(new DialogUI.deResult(ChangeNameTips), COCLocalization.L.ITEM_ChangeNameConfirm);
                return false;
            }
            // 使用技能卡 6010001-6010005
            else if (itemID >= 6010001 && itemID <= 6010005)
            {
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_UseSkillTips);
                return false;
            }
            // 免费传言 2040004
            else if (itemID == 2040004)
            {
                EFGlobal.instance.dialogUI.InitComplex(new DialogUI.deResult(FreeNotifTips), COCLocalization.L.ITEM_FNotifConfirm);
                return false;
            }
            // 返还士兵药水 7010001-7010010
            else if (itemID >= 7010001 && itemID <= 7010010)
            {
                XCBuildSceneManager xCBuildScene = EFCamera.instance.activeSceneManager as XCBuildSceneManager;
                if(xCBuildScene != null)
                {
                    int tclevel = (int)((ConsumableConfig)(itRef.ItCf)).tclevel;
                    int curLevel = xCBuildScene.townCenter.level;
                    if(curLevel < tclevel)
                    {
                        EFGlobal.instance.dialogUI.InitSimple(string.Format(COCLocalization.L.IST_LEVELLIMIT, tclevel));
                        return false;
                    }

                    evt.setTargetAndGuid(EvtInvUseItem.ToWhat.SoldierReturn, 0, itRef.item_guid, selectItem);
                    WorseAgent.PushMessage(evt);
                }
                else
                {
                    EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.ITEM_NotGoodTime);
                    return false;
                }
            }
            else if (itemID == 2040005)
            {
                evt.setTargetAndGuid(EvtInvUseItem.ToWhat.Lantern, itRef.item_guid, selectItem);
                WorseAgent.PushMessage(evt);
            }
            // 给英雄用的
            else
            {
                evt.setTargetAndGuid(EvtInvUseItem.ToWhat.Hero, hero.objectID, itRef.item_guid, selectItem);
                WorseAgent.PushMessage(evt);
            }
        }
        else if (itRef.ItCf is GiftConfig)
        {
            rootHeroUI.OnCloseClick();
            uploadMovedItems();
            UIFortune.instance.ShowLottery(itRef.ItCf.item_code);
        }
        return true;
    }

    private void FreeNotifTips(bool ret)
    {
        if (ret)
        {
            EFGlobal.instance.dialogUI.InitInput(FreeNotifCallbackHandle, COCLocalization.L.ITEM_FNotifTips, 20);
        }
    }
    bool FreeNotifCallbackHandle(string input)
    {
        string str = input.Trim();
        if (!string.IsNullOrEmpty(str))
        {
            XCSocketMessageCenter.instance.SendFNotifMessage(EFGlobal.instance.CheckBanString(input));

            EvtInvUseItem evt = new EvtInvUseItem();
            evt.setTargetAndGuid(EvtInvUseItem.ToWhat.FreeChat, 0, mItRef.item_guid, tmpSelectedItem);
            WorseAgent.PushMessage(evt);
            return true;
        }
        return false;
    }

    private void ChangeNameTips(bool ret)
    {
        if (ret)
        {
            InputNameUI.instance.Display(true, ChangeNameCallbackHandle);
        }
    }
    bool ChangeNameCallbackHandle(string input)
    {
        string str = input.Trim();
        if (!string.IsNullOrEmpty(str))
        {
            mTempName = str;
            string banStr = EFGlobal.instance.FindBanString(str);

            if (banStr != string.Empty)
            {
                EFGlobal.instance.dialogUI.InitComplex(OnCheckNickName, 
                        string.Format(COCLocalization.L.WM_BANUSERNAME, banStr));
                return false;
            }
            DynamicStrokeFont font = EFGlobal.instance.dialogUI.m_Message.font.dynamicFont;
            for (int i = 0; i != mTempName.Length; ++i)
            {
                if (!font.HasCharacter(mTempName[i]))
                {
                    return false;
                }
            }
            OnCheckNickName(true);
            return true;
        }
        return false;
    }
    private void OnCheckNickName(bool ret)
    {
        if (ret)
        {
            EvtInvUseItem evt = new EvtInvUseItem();
            evt.setTargetAndGuid(EvtInvUseItem.ToWhat.ChangeName, 0, mItRef.item_guid, tmpSelectedItem,
                                    new object[] { EFGlobal.instance.CheckBanString(mTempName) });
            WorseAgent.PushMessage(evt);

            InputNameUI.instance.Hide();
        }
    }
    /// <summary>
    /// 发送砸碎物品事件
    /// </summary>
    /// <param name="itRef"></param>
    public void sendSmashItemEvent(ValvaTix.Item itRef)
    {
        EvtInvSmashItem evt = null;

        evt = new EvtInvSmashItem();
        evt.setSmashGuid(itRef.item_guid);
        WorseAgent.PushMessage(evt);
    }

    /// <summary>
    /// 发送移动装备事件
    /// </summary>
    /// <param name="armIt"></param>
    /// <param name="unArmIt"></param>
    public void uploadEquipItems(ValvaTix.Item armIt, ValvaTix.Item unArmIt)
    {
        EvtInvMoveEquipItem evt = null;
        List<ValvaTix.Item> items = null;

        uploadMovedItems();

        items = new List<ValvaTix.Item>();
        if (armIt != null && unArmIt != null) {
            items.Add(unArmIt);
            items.Add(armIt);
        } else {
            if (armIt != null) {
                items.Add(armIt);
            }
            if (unArmIt != null) {
                items.Add(unArmIt);
            }
        }
        if (armIt != null) {
            armIt.position = (int)(armIt.ItCf as EquipmentConfig).part;
        }

        evt = new EvtInvMoveEquipItem();
        if (mCurHeroData != null) {
            evt.setTargetAndItems(mCurHeroData.objectID, items);
        } else {
            evt.setTargetAndItems(601, items);
        }
        WorseAgent.PushMessage(evt);
    }
    #region 英雄界面快捷升级部分
    // 点击星级升星
    private void OnClickStarLevelUp()
    {
        HeroUI.instance.GotoStarUp();
    }

    // 快捷升级的按钮
    private void OnClickQuickLevelUp()
    {
        // 1. 放置的地方先清零
        foreach (ItemRefSpc itemRefSpc in quickUpList)
        {
            GameObject.Destroy(itemRefSpc.gameObject);
        }
        quickUpList.Clear();

        // 2. 拿道具的纯数据， 显示需要的
        foreach (ConsumableConfig consumCfg in ItemAssets.Instance.cnf_item_consumables)
        {
            if (consumCfg.effects[0].att == EConfig.Attrs.exp &&
                XCItemDataManager.Instance.GetItemCount(consumCfg.item_code) > 0)
            {
                // 3. 计算并放置
                GameObject goItemRefSpc = GameObject.Instantiate(this.itemRefSpcPrefab) as GameObject;
                goItemRefSpc.transform.parent = gridHeroLevelUp.transform;
                goItemRefSpc.transform.localScale = Vector3.one;
                goItemRefSpc.transform.localPosition = Vector3.zero;
                ItemRefSpc spc = goItemRefSpc.GetComponent<ItemRefSpc>();
                spc.Init(consumCfg.item_code, this);
                quickUpList.Add(spc);
            }
        }

        // 4. 如果需要，整理一下位置
        gridHeroLevelUp.repositionNow = true;

        this.quickLevelUpRoot.SetActive(true);
    }

    // 快捷升级的关闭按钮
    private void OnClickCloseQuickLevelUp()
    {
        this.quickLevelUpRoot.SetActive(false);
    }

    // 通知刷新当前选中道具的数量
    public void UpdateSpeedLevelUpItemStatus()
    {
        foreach (ItemRefSpc spc in quickUpList)
        {
            spc.UpdateLeftNumbers();
        }
    }

    #endregion
    internal enum HB_SK
    {
        None = 0,
        Init,
        InitHero, // 页面不修改，只修改英雄相关的数据
        InitBag,  // 页面不修改，只修改背包相关的数据
        Ready,
    } 
}
