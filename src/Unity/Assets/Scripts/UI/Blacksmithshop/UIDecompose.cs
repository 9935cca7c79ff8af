/*
 * Runs the decomposition tab: bag equipment is listed page by page, the player moves pieces into
 * decomposition slots by click or drag, the iron yield is previewed, and a decompose request is
 * sent. Update drives a small state machine: Init rebuilds the page data, Loading creates one bag
 * item view per frame until the page is full, then Ready waits. mUIDecompositions holds the slot
 * views and mUIEquipmentsAndDecompositions the bag page views; both point at the same
 * ValvaTix.Item objects, which is how a slot is matched to its bag view. The server reply arrives
 * in snsReceived, which removes used items and returns to Init.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIDecompose : MonoBehaviour {
    /// <summary>
    /// Result of addToDecompositionViews: Add placed, Exist already in a slot, Occupancy target
    /// slot taken, Full no free slot; None is only the starting value.
    /// </summary>
    private enum DP_Result {
        None,
        Add,
        Exist,
        Occupancy,
        Full,
    }
    
    public GameObject                rootUIBagCells;
    public GameObject                rootUIEquipments;
    public GameObject				 rootUIDrag;
    public GameObject                rootUIDecompositions;
    /// <summary>
    /// Decomposition slots, searched in list order for a free one.
    /// </summary>
    public List<UICell>              dropUICells;
    public UIBrokenRef               uiBrokendown;
    public UIEventListener           btnDecomposed;
    public UICheckboxEx              ckDecomposition;

    List<UICell>                     mBagCells;
    XCItemDataManager                mDataMgr;
    List<ValvaTix.Item>           mLoadedBagRefs;
    List<UIItemRef>                  mUIEquipmentsAndDecompositions;
    List<UIItemRef>                  mUIDecompositions;
    /// <summary>
    /// Starting at Init makes the first Update build the page.
    /// </summary>
    UIItemEnums.EnumSk               mStatus = UIItemEnums.EnumSk.Init;

    UIPageNavigator                  pageNavigator;

    /// <summary>
    /// Zero-based page index set by the page navigator.
    /// </summary>
    int                              mCurPage;
    /// <summary>
    /// Items per page, equal to the number of bag cells.
    /// </summary>
    int                              mNumOfPage;
    /// <summary>
    /// Number of item views created so far for the current page.
    /// </summary>
    int                              mLoadCount;

    /// <summary>
    /// Predicted iron from the slots, also shown in the success dialog.
    /// </summary>
    int                              ironNum;


    void Start() {
        // UIBlacksmithshopCreator.sInstance must already exist, since the page navigator is taken
        // from it.
        initPreloadData();

        mStatus = UIItemEnums.EnumSk.Init;

        pageNavigator.onPageChanged = this.onPageChanged;

        // Registers snsReceived for server events; OnDestroy removes it only while
        // XCSingletonManager is still created.
        WorseAgent.AddListener(this, snsReceived);
    }

    void OnDestroy() {
        detachUIEvents();
        if (XCSingletonManager.IsCreated)
        {
            WorseAgent.RemoveListener(this);
        } 
    }

    void Update() {
        switch (mStatus) {
        case UIItemEnums.EnumSk.None:
            break;
        case UIItemEnums.EnumSk.Init:
            initDatas();
            mStatus = UIItemEnums.EnumSk.Loading;
            // The button check runs after the data rebuild, against the current slots.
            CheckDecomposedButton();
            break;
        case UIItemEnums.EnumSk.RearrangeItems:

            rearrangeDatas();
            mStatus = UIItemEnums.EnumSk.Loading;
            break;
        case UIItemEnums.EnumSk.Loading:
            // Called every frame while Loading, creating at most one view per call.
            loadEquipments();
            break;
        case UIItemEnums.EnumSk.Ready:
            break;
        case UIItemEnums.EnumSk.Done:
            break;
        }
    }


    /// <summary>
    /// Enables the button only when at least one slot holds an EquipmentConfig item.
    /// </summary>
    void CheckDecomposedButton()
    {
        bool isEquipment = false;
        foreach(var ui in mUIDecompositions)
        {
            if(ui.itRef != null && (ui.itRef.ItCf as EquipmentConfig) != null)
            {
                isEquipment = true;
                break;
            }
        }

        if(isEquipment )
        {
            btnDecomposed.GetComponent<UIButton>().isEnabled = true;
        }else
        {
            btnDecomposed.GetComponent<UIButton>().isEnabled = false;
        }
    }
    // Equipments for bags--------------------------------------------
    void loadEquipments() {
        int                 loadIdx = 0;
        UIItemRef           uiRef = null;

        // Example: 12 cells on page 2 gives loadIdx 24, so bag items 24 to 35 fill cells 0 to 11.
        loadIdx = mCurPage * mNumOfPage;

        // Loading stops at the end of the bag list or a full page; with 30 items, 12 cells and
        // page 2, items 24 to 29 load and mLoadCount stops at 6.
        if (mLoadCount + loadIdx >= mLoadedBagRefs.Count || mLoadCount >= mNumOfPage) {
            mStatus = UIItemEnums.EnumSk.Ready;
            return;
        }

        uiRef = createUIEquipment(rootUIEquipments, mLoadedBagRefs[mLoadCount + loadIdx]);
        // Cells come from the sorted mBagCells, so the n-th loaded item sits in the n-th sorted
        // cell.
        uiRef.cell = mBagCells[mLoadCount];
        uiRef.refresh();

        mLoadCount ++;
        mUIEquipmentsAndDecompositions.Add(uiRef);
    }

    UIItemRef createUIEquipment(GameObject rootGo, ValvaTix.Item itRef) {
        UIItemRef           uiRef = null;

        uiRef = mDataMgr.createUIItemRef(rootGo, rootUIDrag, itRef);
        // Every view made here routes clicks to onEquipmentClick; addToDecompositionViews replaces
        // the handler for slot views.
        uiRef.evtOnBagRefClick = new System.Action<UIItemRef>(onEquipmentClick);

        return uiRef;
    }

     void clearUIs(List<UIItemRef> uiLst) {
        foreach (var uiRef in uiLst) {
            uiRef.evtOnBagRefClick = null;
            Destroy(uiRef.gameObject);
        }
        uiLst.Clear();
    }

    void initPreloadData() {
        pageNavigator = UIBlacksmithshopCreator.sInstance.pageNavigator;
        mDataMgr = XCItemDataManager.Instance;
        mUIEquipmentsAndDecompositions = new List<UIItemRef>();
        mUIDecompositions = new List<UIItemRef>();
        // At least one bag cell is needed, because rearrangeDatas divides the item count by
        // mNumOfPage.
        mBagCells = mDataMgr.getSortUICells(rootUIBagCells);
        mNumOfPage = mBagCells.Count;
        attachUIEvents();
    }

    void initDatas() {
        rearrangeDatas();
        hideUIBrokenRefs();
    }

    void rearrangeDatas() {
        int                     count = 0;

        // The bag equipment is fetched again and mLoadCount is reset, so Loading restarts at the
        // first cell.
        mLoadedBagRefs = mDataMgr.getEquipmentCategories(ValvaTix.Item.InTheBag);
        mLoadCount = 0;

        // Existing page views are destroyed before the page is rebuilt.
        clearUIs(mUIEquipmentsAndDecompositions);

        // Page count is items divided by cells, plus one; 25 items with 12 cells gives 3 pages,
        // and 24 items also gives 3.
        count = mLoadedBagRefs.Count / mNumOfPage + 1;
        pageNavigator.initPage(mCurPage, count);
    }

    void attachUIEvents() {
        foreach(var cell in dropUICells) {
            cell.evtOnCellDrop = this.onCellDrop;
        }
        ckDecomposition.onStateChanged = this.onTabDecomposeChanged;
        btnDecomposed.onClick = this.onDecomposedClick;
    }

    void detachUIEvents() {
        if (pageNavigator != null) {
            pageNavigator.onPageChanged = null;
        }

        foreach(var cell in dropUICells) {
            cell.evtOnCellDrop = null;
        }
        ckDecomposition.onStateChanged = null;
        btnDecomposed.onClick = null;
    }
   

    void brokenEquipments() {
        foreach (var uiRef in mUIDecompositions) {
            brokenAnEquipments(uiRef);
            uiRef.evtOnBagRefClick = null;
            uiRef.evtOnBagRefDrop = null;
            Destroy(uiRef.gameObject);
        }

        mUIDecompositions.Clear();
        refreshBrokenClipUis();
    }

    void brokenAnEquipments(UIItemRef uiRef) {
        ValvaTix.Item        addRef = null;
        UIItemRef               originUIRef = null;
        UIItemRef               addUI = null;
        UICell                  emptyCell = null;
        string                  quality_code = null;
        int                     item_count   = 0;

        mDataMgr.removeItem(uiRef.itRef);
        originUIRef = getUIBagRefFromList(mUIEquipmentsAndDecompositions, uiRef.itRef);
        if (null != originUIRef) {
            mUIEquipmentsAndDecompositions.Remove(originUIRef);
            // 销毁之前声明的该 handler
            originUIRef.evtOnBagRefClick = null;
            originUIRef.evtOnBagRefDrop = null;
            Destroy(originUIRef.gameObject);
        }

        var qcf = ItemAssets.Instance.getQualityConfig(uiRef.itRef.ItCf);

        quality_code = qcf.decompose_cfg.item_code;
        item_count   = qcf.decompose_base;

        
        for (;item_count > 0; item_count--) {
            addRef = mDataMgr.addItemToBagByCode(quality_code);
            if (addRef == null) break;   //旧的机制是 对分解中未找到的材料自动生成放到背包 现在直接抛弃
            addBrokenItem(quality_code);
            addUI = getUIBagRefFromList(mUIEquipmentsAndDecompositions, addRef);
            if (null != addUI) {
                addUI.refresh();
            } else {
                emptyCell = getEmptyEquipmentUICell();
                if (null != emptyCell) {
                    addUI = createUIEquipment(rootUIEquipments, addRef);
                    addUI.cell = emptyCell;
                    addUI.refresh();
                    mUIEquipmentsAndDecompositions.Add(addUI);
                }
            }
        }
    }

    void addBrokenItem(string item_code) {
        uiBrokendown.addBrokenChip(item_code);
    }

    void refreshBrokenClipUis() {
        uiBrokendown.refresh();
    }

    /// <summary>
    /// Sums EFUtility.getIron for every equipment in the slots, skipping non-equipment, then scales
    /// by IntegragePercent.
    /// </summary>
    void initUIBrokenRefs() {
        ironNum = 0;
        foreach (var it in mUIDecompositions)
        {
            EquipmentConfig cf = it.itRef.ItCf as EquipmentConfig;
            if (cf == null)
            {
                continue;
            }
            QualityConfig qualityCF = ItemAssets.Instance.getQualityConfig(cf);
            ironNum += EFUtility.getIron(it.itRef, qualityCF);
        }
        // The cast truncates, so 15 iron at 0.5 yields 7.
        ironNum = (int)(ironNum * GameSettingAssets.Instance.IntegragePercent);

        if (ironNum  > 0)
        {
            // setVisible(true) zeroes the count, so setNumber has to come after it.
            uiBrokendown.setVisible(true);
            // The preview always shows the item with this fixed code.
            uiBrokendown.uiRef.itRef = mDataMgr.newDefaultItem("3010001");
            uiBrokendown.setNumber(ironNum);
            uiBrokendown.refresh();
        }
        else
        {
            uiBrokendown.setVisible(false);
        }
    }

    BreakdownConfig getBreakdownConfigByItemCode(List<BreakdownConfig> srcArr, string itemCode) {
        BreakdownConfig             brkCf = null;
        if (srcArr.Count > 0) {
            foreach (var config in srcArr) {
                if (config.item_code == itemCode) {
                    brkCf = config;
                    break;
                }
            }
        }

        if (brkCf == null) {
            brkCf = new BreakdownConfig();
            brkCf.item_code = itemCode;
            srcArr.Add(brkCf);
        }

        return brkCf;
    }

    void hideUIBrokenRefs() {
        uiBrokendown.setVisible(false);
    }

    DP_Result addToDecompositionViews(UIItemRef uiRef, UICell dstCell) {
        UIItemRef       addUI = null;

        // Slots are matched by reference to the same Item, so one piece can occupy only one slot.
        addUI = getUIBagRefByRef(uiRef.itRef);
        if (null != addUI) return DP_Result.Exist;    //物品在分解栏里

        // A click passes no cell, so the first free slot is used; a drop onto a taken slot is
        // refused as Occupancy.
        if (null == dstCell) {
            dstCell = getEmptyDecomposedUICell();   //获取一个空热分解框格子
        } else if (isOccupancyUICell(mUIDecompositions, dstCell)) {
            dstCell = null;
            return DP_Result.Occupancy;
        }

        if (null == dstCell) return DP_Result.Full;

        // Marks the bag view so it shows the piece as queued.
        uiRef.setHammer(true);

        // The slot gets its own view sharing the Item, with dragging and scaling turned off.
        addUI = createUIEquipment(rootUIDecompositions, uiRef.itRef);
        addUI.useDrag = false;
        addUI.useScale = false;
        addUI.cell = dstCell;
        addUI.evtOnBagRefClick = onDecopositionClick;
        addUI.refresh();
        mUIDecompositions.Add(addUI);
        // The preview is hidden and rebuilt so the iron count matches the new slot set.
        hideUIBrokenRefs();
        initUIBrokenRefs();

        return DP_Result.Add;
    }

    void removeFromDecompositonViews(UIItemRef uiRef) {
        UIItemRef           originUIRef = null;

        // The bag view is unmarked only if it is on the loaded page; otherwise nothing in the bag
        // changes.
        originUIRef = getUIBagRefFromList(mUIEquipmentsAndDecompositions, uiRef.itRef);
        if (null != originUIRef) {
            originUIRef.setHammer(false);
        }
        mUIDecompositions.Remove(uiRef);
        uiRef.evtOnBagRefClick = null;
        Destroy(uiRef.gameObject);

        hideUIBrokenRefs();
        initUIBrokenRefs();
    }

    UIItemRef getUIBagRefFromList(List<UIItemRef> srcList, ValvaTix.Item searchRef) {
        foreach (var uiRef in srcList) {
            if (searchRef == uiRef.itRef) return uiRef;
        }
        return null;
    }

    UIItemRef getUIBagRefByRef(ValvaTix.Item itRef) {
        foreach (var uiRef in mUIDecompositions) {
            if (itRef == uiRef.itRef) return uiRef;
        }
        return null;
    }

    /// <summary>
    /// Returns the first cell in searchCells that no view in srcUIRefs occupies, or null when all
    /// are taken.
    /// </summary>
    UICell getEmptyUICell(List<UIItemRef> srcUIRefs, List<UICell> searchCells) {
        foreach (var tCell in searchCells) {
            if (isOccupancyUICell(srcUIRefs, tCell)) continue;
            return tCell;
        }
        return null;
    }

    bool isOccupancyUICell(List<UIItemRef> srcUIRefs, UICell tCell) {
        foreach (var uiRef in srcUIRefs) {
            if (tCell == uiRef.cell) return true;
        }
        return false;
    }

    UICell getEmptyDecomposedUICell() {
        return getEmptyUICell(mUIDecompositions, dropUICells);
    }

    UICell getEmptyEquipmentUICell() {
        return getEmptyUICell(mUIEquipmentsAndDecompositions, mBagCells);
    }

    void onCellDrop(UICell dropCell, UIItemRef dragRef) {
        if (dragRef.itRef.ItCf is EquipmentConfig)
        {
            addToDecompositionViews(dragRef, dropCell);
            // The button is enabled without checking whether the piece was actually added.
            btnDecomposed.GetComponent<UIButton>().isEnabled = true;
        }
    }


    void onEquipmentClick(UIItemRef uiRef) {
        DP_Result           result = DP_Result.None;


        if (uiRef.itRef.ItCf is EquipmentConfig)
        {
            result = addToDecompositionViews(uiRef, null);
            // Any result other than Add opens the item dialog; clicking a piece already in a slot
            // shows its details.
            if (result != DP_Result.Add && null != UIItemDialogBox.sInstance )
            {
                UIItemDialogBox.sInstance.OpenDialogWithItem(uiRef.itRef);
            }
        } else if (null != UIItemDialogBox.sInstance) {
            UIItemDialogBox.sInstance.OpenDialogWithItem(uiRef.itRef);
        }

        CheckDecomposedButton();
    }

    void onDecopositionClick(UIItemRef uiRef) {
        removeFromDecompositonViews(uiRef);

        CheckDecomposedButton();
    }

    void clearUIDecompositons() {
        foreach (var uiRef in mUIDecompositions) {
            uiRef.evtOnBagRefClick = null;
            uiRef.evtOnBagRefDrop = null;
            Destroy(uiRef.gameObject);
        }
        mUIDecompositions.Clear();

        // The button is disabled here, since no slots remain.
        CheckDecomposedButton();
    }

    void removedUsedItems(List<ValvaTix.Item> usedItems) {
        int                     i = 0;

        for (i = 0; i < usedItems.Count; i ++) {
            // Each item the server used is dropped from the local data.
            mDataMgr.removeItemWithCheck(usedItems[i]);
        }
    }

    void refreshBrokendowns(List<EvtInvDecomposedItems.CodeInfo> codes) {
        int codeNum = 0;
        // A hidden preview is left unchanged.
        if (!uiBrokendown.IsVisible) {
            return;
        }
        // A code missing from the reply counts as 0, which refresh shows as ???.
        codeNum = getCodeNumber(codes, uiBrokendown.uiRef.itRef.item_code);
        uiBrokendown.setNumber(codeNum);
        uiBrokendown.refresh();
    }

    int getCodeNumber(List<EvtInvDecomposedItems.CodeInfo> codes, string item_code) {
        foreach (var info in codes) {
            if (item_code == info.item_code) return info.num;
        }
        return 0;
    }

    /// 分解
    void onDecomposedClick(GameObject go) {
        // With no slots filled, only a tip is shown.
        if (mUIDecompositions.Count <= 0) {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_NoItem);
            return;
        }
        //检查放进分解列表的装备品质
        bool isQualityWarning = false;
        for (int i = 0; i < mUIDecompositions.Count; i++)
        {
            // Any piece with a quality value of 3 or more asks for confirmation, and the dialog's
            // answer is passed to CheckQuailtyWarning.
            if ((int)mUIDecompositions[i].itRef.ItCf.quality >= 3)
            {
                isQualityWarning = true;
                break;
            }
        }
        if (isQualityWarning)
        {
            EFGlobal.instance.dialogUI.InitComplex(CheckQuailtyWarning, COCLocalization.L.ITEM_DecomposeWarning);
        }else
        {
            CheckQuailtyWarning(true);
        }
    }

    void CheckQuailtyWarning(bool ret)
    {
        // A declined confirmation does nothing and keeps the slots.
        if (ret)
        {
            // Items are collected in slot order and sent as one request; the reply is handled by
            // snsReceived.
            List<ValvaTix.Item> items = new List<ValvaTix.Item>();
            foreach (UIItemRef rf in mUIDecompositions)
            {
                items.Add(rf.itRef);
            }
            sendDecomposedItemsEvent(items);
        }
    }

    void sendDecomposedItemsEvent(List<ValvaTix.Item> items) {
        EvtInvDecomposedItems       evt = null;

        evt = new EvtInvDecomposedItems();
        evt.setDecomposedItems(items);
        WorseAgent.PushMessage(evt);
    }

    //修改成由click改为翻页直接触发充铸（原功能会在消息过来之前修改）
    void onPageChanged(int page) {
        mCurPage = page;
        // The next Update rebuilds and reloads the chosen page.
        mStatus = UIItemEnums.EnumSk.Init;
    }

    void onTabDecomposeChanged(UICheckboxEx ck) {
        // Unchecking the tab empties the slots and the preview; checking it reattaches the page
        // handler and rebuilds.
        if (!ck.IsChecked) {
            clearUIDecompositons();
            hideUIBrokenRefs();
            return;
        }

        pageNavigator.onPageChanged = onPageChanged;
        mStatus = UIItemEnums.EnumSk.Init;
    }

    public bool snsReceived(WWWObject evt) {
        EvtInvDecomposedItems     dpEvt = null;

        // Only successful EvtInvDecomposedItems replies are handled, and true is returned for
        // every event.
        if (evt is EvtInvDecomposedItems) {
            dpEvt = evt as EvtInvDecomposedItems;
            if (!dpEvt.IsError) {
                // The dialog shows ironNum, the preview figure computed before the request, not a
                // value from the reply.
                EFGlobal.instance.dialogUI.InitSimple(string.Format(COCLocalization.L.ITEM_DecomposeSucceeded, ironNum));
                // Used items are removed and loot collected before the slots are cleared and the
                // preview updated.
                removedUsedItems(dpEvt.UsedItems);

                XCItemDataManager.CollectLoots(dpEvt);
                clearUIDecompositons();
                hideUIBrokenRefs();
                refreshBrokendowns(dpEvt.Codes);

                // Reports one achievement step and the decomposed item count to task tracking,
                // using fixed ids.
                AchievementPreData.UpdateAchievement(13, 1);
                EmpireTaskExtraData.UpdateTask(6291712, (int)dpEvt.mDecomposedItemCount);

                // Returning to Init rebuilds the page without the removed items.
                mStatus = UIItemEnums.EnumSk.Init;
            }
        }

        return true;
    }
}
