/*
 * Runs a panel where the player picks one equipment item as the target, puts other bag items into
 * material slots, can add an extra counted amount, and sends the combination to the server to
 * raise the target's level. Update drives a small state machine. Init clears the widgets and
 * gathers the candidate items into mPlans, Loading builds one list entry per frame for the current
 * page, and Ready idles. Drops and clicks reach onIntegrateCellDrop for the target and
 * onRequireCellDrop for materials, and each change calls updateIntergrateInfo to recompute the
 * predicted level, the progress bar and the button states. sendIntegrateEvent pushes a message
 * through WorseAgent, and snsReceived applies the reply and resets the selection.
 */
using UnityEngine;
using System.Collections.Generic;
using ValvaTix;
using COCLocalization;
using System;

public class UIIntegrate : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so other code reads null whenever no panel exists.
    /// </summary>
    public static UIIntegrate sInstance = null;

    public UICheckboxEx ckIntegrate;

    public GameObject rootCells;
    public GameObject rootPlans;
    public GameObject rootBags;
    public GameObject rootDrag;
    public GameObject rootIntegrageUI;

    public UIEventListener btnIntegrage;
    public UIEventListener btnAutoFill;

    public Transform prefabFlagNew;

    /// <summary>
    /// integrateUICell is the drop target for the item being upgraded. integrateUICf displays the
    /// chosen target; a null itRef there means no target is chosen, and most handlers check that
    /// first.
    /// </summary>
    public UICell integrateUICell;
    public UIItemRef integrateUICf;

    /// <summary>
    /// RequirementsCell and uiRequirements are parallel by index. onRequireCellDrop takes the index
    /// from the first two characters of the cell's name, so the list order must match cell names
    /// beginning "01", "02", and so on.
    /// </summary>
    public List<UICell> RequirementsCell;
    public List<UIItemRef> uiRequirements;

    public UISlider intergtareProgess;

    public Animation integrateAnim;
    public Transform integrateAnimTran;

    internal UIItemEnums.EnumSk Status
    {
        get { return mStatus; }
    }

    /// <summary>
    /// mUseIrons is the extra amount set with the plus and minus buttons, kept between 0 and
    /// mTotleIrons; mTotleIrons is refreshed by UpdateIronNumber.
    /// </summary>
    private WorseInt mUseIrons;
    private WorseInt mTotleIrons;

    private XCItemDataManager mDataMgr;
    private List<UICell> mCells;
    private List<UIItemRef> mUIPlans;
    private List<Item> mPlans = new List<Item>();
    private UIItemEnums.EnumSk mStatus;

    /// <summary>
    /// Holds, at the same index as uiRequirements, the list entry that supplied each material slot,
    /// so its hammer marker can be cleared later. It is sized in Start.
    /// </summary>
    private UIItemRef[] mSelectedBagRef;

    /// <summary>
    /// The list entry that supplied the current target; progressRetrun reads its item name for the
    /// success message.
    /// </summary>
    private UIItemRef mIntegrateBagRef;
    private UIPageNavigator pageNavigator;


    /// <summary>
    /// mLoadedCount counts items processed so far in mPlans, including those skipped before the
    /// current page. mNumInPage equals the number of cells.
    /// </summary>
    private int mLoadedCount;
    private int mCurPage;
    private int mNumInPage;

    private TabSk mCurTab;
    enum TabSk
    {
        Plans = 0,
        Bags = 1,
    }

    public UILabel lblIronInfo;
    public ContinuesButton btnAddOne;
    public ContinuesButton btnAddTen;
    public ContinuesButton btnMinusOne;
    public ContinuesButton btnMinusTen;
    public UILabelEx mTxtLevelInfo;
    public UILabelEx mTxtProperties;

    private void Awake()
    {
        sInstance = this;
    }

    void OnDestroy()
    {
        btnAddOne.OnTrigger -= this.OnClickAddOne;
        btnAddTen.OnTrigger -= this.OnClickAddTen;
        btnMinusOne.OnTrigger -= this.OnClickMinusOne;
        btnMinusTen.OnTrigger -=this.OnClickMinusTen;
        detachCellEvents();
        // Listener removal is skipped when the singleton manager is not created.
        if (XCSingletonManager.IsCreated)
        {
            WorseAgent.RemoveListener(this);
        }
        sInstance = null;
    }


    void Start ()
    {
        // Must run first: it sets pageNavigator, which the next lines use, and mCells, which fixes
        // the page size.
        initPreloadData();
		

        // Allocated before CloseAlCells, which walks this array.
        mSelectedBagRef = new UIItemRef[uiRequirements.Count];
        // Init makes the next Update clear the panel and build the item list.
        mStatus = UIItemEnums.EnumSk.Init;
        CloseAlCells();
        pageNavigator.onPageChanged = onPageChanged;
        WorseAgent.AddListener(this, snsReceived);
        // Both buttons start disabled until updateIntergrateInfo finds a target.
        btnIntegrage.GetComponent<UIButton>().isEnabled = false;
        btnAutoFill.GetComponent<UIButton>().isEnabled = false;
        mTxtProperties.gameObject.SetActive(false);
        btnAddOne.OnTrigger += this.OnClickAddOne;
        btnAddTen.OnTrigger += this.OnClickAddTen;
        btnMinusOne.OnTrigger += this.OnClickMinusOne;
        btnMinusTen.OnTrigger += this.OnClickMinusTen;

    }

    /// <summary>
    /// Refuses when no target is chosen or the target has a RecallConfig, then adds 10 and clamps
    /// at the total. Example: total 25 and used 20 gives 30, which is clamped to 25.
    /// </summary>
    private void OnClickAddOne(bool trig)
    {
        if (integrateUICf.itRef == null)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_InterTargetTips);
            return;
        }
        if (integrateUICf.itRef.ItCf is RecallConfig)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_CompoundStoneTips);
            return;
        }
        mUseIrons = mUseIrons + 10;
        if (mUseIrons >= mTotleIrons)
        {
            mUseIrons = mTotleIrons;
        }
        UpdateIronNumber();
        this.updateIntergrateInfo();
    }

    /// <summary>
    /// Same guards; subtracts 10 and floors at 0. Example: 5 becomes -5 and then 0.
    /// </summary>
    private void OnClickMinusOne(bool trig)
    {
        if (integrateUICf.itRef == null)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_InterTargetTips);
            return;
        }
        if (integrateUICf.itRef.ItCf is RecallConfig)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_CompoundStoneTips);
            return;
        }
        mUseIrons = mUseIrons - 10;

        if (mUseIrons <= 0)
        {
            mUseIrons = 0;
        }
        UpdateIronNumber();
        this.updateIntergrateInfo();
    }

    /// <summary>
    /// Same guards as OnClickAddOne, but with a step of 100, clamped at the total.
    /// </summary>
    private void OnClickAddTen(bool trig)
    {
        if (integrateUICf.itRef == null)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_InterTargetTips);
            return;
        }
        if (integrateUICf.itRef.ItCf is RecallConfig)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_CompoundStoneTips);
            return;
        }
        mUseIrons = mUseIrons + 100;
        if (mUseIrons >= mTotleIrons)
        {
            mUseIrons = mTotleIrons;
        }
        UpdateIronNumber();
        this.updateIntergrateInfo();
    }

    /// <summary>
    /// Same guards; subtracts 100 and floors at 0.
    /// </summary>
    private void OnClickMinusTen(bool trig)
    {
        if (integrateUICf.itRef == null)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_InterTargetTips);
            return;
        }
        if (integrateUICf.itRef.ItCf is RecallConfig)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_CompoundStoneTips);
            return;
        }
        mUseIrons = mUseIrons - 100;

        if (mUseIrons <= 0)
        {
            mUseIrons = 0;
        }
        UpdateIronNumber();
        this.updateIntergrateInfo();
    }


    /// <summary>
    /// Builds the property text for a preview of targetLevel. For each enhance entry, the current
    /// value is val + upgradeVal × level and the change is |upgradeVal × (targetLevel − level)|.
    /// Example: val 10, upgradeVal 2, level 3 and target 5 give a current value of 16 and a green
    /// "+4". Entries with no change are skipped, and the label becomes visible only if at least one
    /// entry changes. Targets that are not equipment leave it hidden.
    /// </summary>
    private void initUpgrateProperties(Item itRef, int targetLevel)
    {
        mTxtProperties.gameObject.SetActive(false);
        EquipmentConfig cfg = null;
        float tempValue = 0f, raiseValue = 0f;
        string showString = null;
        cfg = itRef.ItCf as EquipmentConfig;
        if (cfg == null)
        {
            return;
        }

        mTxtProperties.text = string.Empty;

        foreach (BenefitConfig att in cfg.enhance_cfgs)
        {
            tempValue = att.val + (float)att.upgradeVal * itRef.level;
            // The label table is indexed by the numeric value of the attribute enum.
            showString = EConfig.sLblProperties[(int)att.att];
            raiseValue = (float)att.upgradeVal * (targetLevel - itRef.level);
            // The magnitude is shown, and the sign comes from the green add or red subtract prefix
            // chosen by the sign of upgradeVal.
            raiseValue = Mathf.Abs(raiseValue);
            if (raiseValue > 0)
            {
                mTxtProperties.gameObject.SetActive(true);
            }
            else
            {
                continue;
            }
            if (att.upgradeVal > 0f)
            {
                mTxtProperties.text += " " + string.Format(COCLocalization.L.ITEM_EnhanceInfo, showString, tempValue, "[00ff00](" + COCLocalization.L.ITEM_SignalAdd + raiseValue + ")[-]");
            }
            else if (att.upgradeVal < 0f)
            {
                mTxtProperties.text += " " + string.Format(COCLocalization.L.ITEM_EnhanceInfo, showString, tempValue, "[ff0000](" + COCLocalization.L.ITEM_SignalSubtract + raiseValue + ")[-]");
            }

        }
    }

    /// <summary>
    /// Empties and hides every material slot and the target, and clears the hammer markers on the
    /// list entries that supplied them. It does not refresh the level preview; ClearSelect and the
    /// other callers handle that.
    /// </summary>
    private void CloseAlCells()
    {
        for (int index = 0; index < uiRequirements.Count; index++)
        {
            uiRequirements[index].itRef = null;
            uiRequirements[index].refresh();
            uiRequirements[index].gameObject.SetActive(false);
        }
        integrateUICf.gameObject.SetActive(false);
        integrateUICf.itRef = null;
        for (int index = 0; index < mSelectedBagRef.Length; index++)
        {
            if (mSelectedBagRef[index] != null)
            {
                mSelectedBagRef[index].setHammer(false);
                mSelectedBagRef[index] = null;
            }
        }
        if (mIntegrateBagRef != null)
        {
            mIntegrateBagRef.setHammer(false);
        }
        mIntegrateBagRef = null;
    }

    void Update()
    {
        // Init and Loading each do work and then change state. Loading stays active over many
        // frames until loadPlansUI sets Ready.
        switch (mStatus)
        {
            case UIItemEnums.EnumSk.None:
                break;
            case UIItemEnums.EnumSk.Init:
                rootIntegrageUI.SetActive(true);
                mTxtProperties.gameObject.SetActive(false);
                // After a page change, clearUIs keeps the current selection; otherwise it resets
                // it.
                clearUIs();
                initPlansData();
                mStatus = UIItemEnums.EnumSk.Loading;
                break;
            case UIItemEnums.EnumSk.Loading:
                loadPlansUI();
                // A target requested by the shop creator is applied once, on the first Loading
                // frame. A bare UIItemRef wraps the item looked up by guid and goes through the
                // normal target path.
                if (UIBlacksmithshopCreator.sInstance.needSetTargetID)
                {
                    UIItemRef tempUIItem = new UIItemRef();
                    tempUIItem.itRef = XCItemDataManager.Instance.getItemByGuid(UIBlacksmithshopCreator.sInstance.targetID);
                    this.confirmIntegFrom(tempUIItem);
                    UIBlacksmithshopCreator.sInstance.needSetTargetID = false;
                }
                break;
            case UIItemEnums.EnumSk.Ready:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Each call handles one item. Example: 8 cells on page 2 give an offset of 16, so the first 16
    /// calls only count up; items 16 to 23 then fill cells 0 to 7, and the next call sets Ready.
    /// The list also ends early when mPlans runs out.
    /// </summary>
    private void loadPlansUI()
    {
        int offset = 0;
        UIItemRef newItRef = null;

        offset = mCurPage * mNumInPage;
        if (mLoadedCount < offset)
        {
            mLoadedCount++;
            return;
        }
        if (mLoadedCount >= mPlans.Count || (mLoadedCount - offset) >= mNumInPage)
        {
            mStatus = UIItemEnums.EnumSk.Ready;
            return;
        }
        newItRef = createUIPlans(mPlans[mLoadedCount]);
        newItRef.cell = mCells[mLoadedCount - offset];

        // Items already chosen as a material or as the target get the hammer marker, so a rebuilt
        // page matches the current selection.
        for (int i = 0; i < uiRequirements.Count; ++i)
        {
            if (uiRequirements[i].itRef != null
                && uiRequirements[i].itRef.item_guid == newItRef.itRef.item_guid)
            {
                newItRef.setHammer(true);
                break;
            }
        }

        if (integrateUICf.itRef != null
               && integrateUICf.itRef.item_guid == newItRef.itRef.item_guid)
        {
            newItRef.setHammer(true);
        }

        newItRef.refresh();
        mUIPlans.Add(newItRef);
        mLoadedCount++;
    }

    private UIItemRef createUIPlans(Item itRef)
    {
        UIItemRef itemRef = null;
        // The first parent depends on mCurTab; both branches pass rootPlans as the second.
        if (mCurTab == TabSk.Plans)
        {
            itemRef = mDataMgr.createUIItemRef(rootPlans, rootPlans, itRef);
        }
        else
        {
            itemRef = mDataMgr.createUIItemRef(rootBags, rootPlans, itRef);
        }
        itemRef.setDragParent(rootDrag);
        itemRef.SetEnhancement();

        // Clicks on list entries go to onPlansClick.
        itemRef.evtOnBagRefClick = onPlansClick;

        return itemRef;
    }

    /// <summary>
    /// Ignores entries that already fill a material slot. With no target, the click picks the
    /// target directly; otherwise a dialog lets the player choose between target and material.
    /// </summary>
    private void onPlansClick(UIItemRef uiRef)
    {
        for (int index = 0; index < mSelectedBagRef.Length; index++)
        {
            // 如果已经包含了，就不让操作
            if (uiRef == mSelectedBagRef[index])
            {
                return;
            }
        }

        if (integrateUICf.itRef == null)
        {
            confirmIntegFrom(uiRef);
        }
        else
        {
            confirmPlan(uiRef);
        }
    }

    private void initPreloadData()
    {
        pageNavigator = UIBlacksmithshopCreator.sInstance.pageNavigator;
        mDataMgr = XCItemDataManager.Instance;
        // The page size is taken from the number of sorted cells, so changing the cells under
        // rootCells changes how many items each page shows.
        mCells = mDataMgr.getSortUICells(rootCells, true);
        mLoadedCount = 0;
        mCurPage = 0;
        mNumInPage = mCells.Count;
        mUIPlans = new List<UIItemRef>();
        attachCellEvents();
    }

    /// <summary>
    /// Refreshes the total from the item count and shows "used/total". It does not clamp mUseIrons.
    /// </summary>
    void UpdateIronNumber()
    {
        mTotleIrons = XCItemDataManager.Instance.GetItemCount("3010001");
        lblIronInfo.text = mUseIrons.ToString() + "/" + mTotleIrons;
    }


    /// <summary>
    /// Gathers candidates into the reused mPlans list. Bag-category equipment qualifies only below
    /// the maximum level for its quality, and the other category qualifies if place is not 8 or if
    /// it is below that maximum. The quality enum minus one indexes qualityRates. Pages are rounded
    /// up: 17 items with 8 cells give 3 pages.
    /// </summary>
    private void initPlansData()
    {
        int planTotalPage = 0;
        List<Item> plans = mPlans;
        plans.Clear();
        List<Item> army = mDataMgr.getCategories<Equipment>(100);
        List<Item> inbag = mDataMgr.getCategories<Equipment>(101);
        List<QualityConfig> quilitys = ItemAssets.Instance.qualityRates;
        foreach (Item itRef in inbag)
        {
            if (itRef.level < quilitys[(int)itRef.ItCf.quality - 1].max_level)
            {
                plans.Add(itRef);
            }
        }
        foreach (Item itRef in army)
        {
            if (itRef.place != 8 || itRef.level < quilitys[(int)itRef.ItCf.quality - 1].max_level)
            {
                plans.Add(itRef);
            }
        }

        planTotalPage = Mathf.CeilToInt((float)plans.Count / (float)mNumInPage);
        pageNavigator.initPage(mCurPage, planTotalPage);
        UpdateIronNumber();
    }


    /// <summary>
    /// Needs mCells and pageNavigator already set. Drops on list cells go to onCellDrop, which has
    /// an empty body.
    /// </summary>
    private void attachCellEvents()
    {
        pageNavigator.onPageChanged = onPageChanged;

        foreach (UICell cell in mCells)
        {
            cell.evtOnCellDrop = onCellDrop;
        }

        integrateUICell.evtOnCellDrop = onIntegrateCellDrop;
        btnIntegrage.onClick = onIntegrateClick;
        btnAutoFill.onClick = onAutoFill;

        ckIntegrate.onStateChanged = onTabIntegrateChanged;

        foreach (UICell cell in RequirementsCell)
        {
            cell.evtOnCellDrop = onRequireCellDrop;
        }
    }

    void detachCellEvents()
    {
        if (pageNavigator != null)
        {
            pageNavigator.onPageChanged = null;
        }
        if (mCells != null)
        {
            foreach (UICell cell in mCells)
            {
                cell.evtOnCellDrop = null;
            }
        }

        integrateUICell.evtOnCellDrop = null;
        btnIntegrage.onClick = null;
        btnAutoFill.onClick = null;

        ckIntegrate.onStateChanged = null;

    }

    /// <summary>
    /// Destroys every list entry and resets mLoadedCount so loading restarts at item 0. A pending
    /// page-change flag is consumed here, which keeps the selection across pages.
    /// </summary>
    private void clearUIs()
    {
        foreach (UIItemRef itRef in mUIPlans)
        {
            Destroy(itRef.gameObject);
        }
        mUIPlans.Clear();
        mLoadedCount = 0;
        if (isPagechange)
        {
            isPagechange = false;
            return;
        }
        ClearSelect();

    }

    /// <summary>
    /// Resets the slots, the progress bar, the level label, the added amount and the property text.
    /// </summary>
    private void ClearSelect()
    {
        CloseAlCells();
        intergtareProgess.gameObject.SetActive(true);
        intergtareProgess.sliderValue = 0;
        mTxtLevelInfo.gameObject.SetActive(false);
        mUseIrons = 0;
        UpdateIronNumber();
        mTxtProperties.text = string.Empty;
    }

    private enum IT_Result
    {
        None = 0,
        Exist,
        Integrate,
        Unavailable,
    }

    /// <summary>
    /// Offers the item either as the new target through confirmIntegFrom or as a material through
    /// confirmIntegTo. Nothing happens when no dialog box instance exists.
    /// </summary>
    private void confirmPlan(UIItemRef uiRef)
    {
        IT_Result result = IT_Result.None;
        if (result != IT_Result.Integrate && null != UIItemDialogBox.sInstance)
        {
            UIItemDialogBox.sInstance.openDialogSmithyOperation(
                uiRef,
                this.confirmIntegFrom,
                L.ITEM_CompoundTarget,
                 this.confirmIntegTo,
                 L.ITEM_CompoundUsed
                );
        }
    }

    private void confirmIntegFrom(UIItemRef uiRef)
    {
        onIntegrateCellDrop(integrateUICell, uiRef);
    }

    /// <summary>
    /// Fills the first empty material slot in index order, and shows a tip when every slot is
    /// taken.
    /// </summary>
    private void confirmIntegTo(UIItemRef uiRef)
    {
        for (int index = 0; index < uiRequirements.Count; index++)
        {
            if (uiRequirements[index].itRef == null)
            {
                onRequireCellDrop(RequirementsCell[index], uiRef);
                return;
            }
        }
        EFGlobal.instance.popupTips.PushTip(L.ITEM_IntegrateItemFull);
    }

    /// <summary>
    /// Accepts only InBag references. A RecallConfig target resets the added amount, because the
    /// plus and minus buttons refuse such targets. Every material is released first, then any
    /// previous target, before the new one is shown.
    /// </summary>
    private void onIntegrateCellDrop(UICell dropCell, UIItemRef dragRef)
    {
        if (dragRef.type != UIItemRef.ItemRefType.InBag)
        {
            return;
        }
        if (dragRef == integrateUICf)
        {
            return;
        }
        if (dragRef.itRef.ItCf is RecallConfig)
        {
            mUseIrons = 0;
            UpdateIronNumber();
        }
        for (int index = 0; index < uiRequirements.Count; index++)
        {
            if (uiRequirements[index].itRef != null)
            {
                onUnRequireClick(uiRequirements[index]);
            }
        }

        if (integrateUICf.itRef != null)
        {
            integrateUICf.itRef = null;
            integrateUICf.refresh();
            integrateUICf.gameObject.SetActive(false);
            if (mIntegrateBagRef != null)
            {
                mIntegrateBagRef.setHammer(false);
            }
            mIntegrateBagRef = null;
        }
        mIntegrateBagRef = dragRef;
        if (mIntegrateBagRef != null)
        {
            mIntegrateBagRef.setHammer(true);
        }
        // The slot's item is built from the code, level and exp, and the guid is then set from the
        // source so that all duplicate checks match by guid.
        integrateUICf.itRef = mDataMgr.newDefaultItem(dragRef.itRef.item_code, (int)dragRef.itRef.level, (int)dragRef.itRef.exp);
        integrateUICf.itRef.item_guid = dragRef.itRef.item_guid;
        integrateUICf.useDrag = false;
        integrateUICf.useScale = false;
        integrateUICf.refresh();
        integrateUICf.gameObject.SetActive(true);
        integrateUICf.evtOnBagRefClick = onUnIntergrateClick;
        integrateUICf.evtOnBagRefDrop = null;
        updateIntergrateInfo();
    }

    /// <summary>
    /// Clearing the target leaves the material slots filled, then recomputes the preview, which
    /// disables Integrate.
    /// </summary>
    private void onUnIntergrateClick(UIItemRef uiRef)
    {
        UnArmItem(uiRef.itRef.item_guid);
        if (integrateUICf.itRef != null)
        {
            integrateUICf.itRef = null;
            integrateUICf.refresh();
            integrateUICf.gameObject.SetActive(false);
        }

        if (mIntegrateBagRef != null)
        {
            mIntegrateBagRef.setHammer(false);
        }
        mIntegrateBagRef = null;
        updateIntergrateInfo();
    }

    private void onCellDrop(UICell dropCell, UIItemRef dragRef)
    {
    }

    /// <summary>
    /// Runs a chain of checks, each ending the call with a tip or silently. The drag must be InBag
    /// and a target must exist; place 8 or 9 gets the lock tip, and any other nonzero place gets
    /// the equipped tip. A RecallConfig target accepts only RecallConfig materials and the reverse
    /// also holds. Non-recall materials need at least IntegrageNeedLevel. No duplicate of a slot,
    /// the target or a selected entry is allowed.
    /// </summary>
    private void onRequireCellDrop(UICell dropCell, UIItemRef dragRef)
    {
        int enhanceLevel = (int)GameSettingAssets.Instance.IntegrageNeedLevel;
        Debug.Log("Drop==>" + dropCell.name + ", bagRef==>" + dragRef.itRef.ItCf.name);
        bool isReCall = false;
        if (integrateUICf.itRef != null && integrateUICf.itRef.ItCf is RecallConfig)
        {
            isReCall = true;
        }
        if (dragRef.type != UIItemRef.ItemRefType.InBag)
        { return; }
        if (integrateUICf.itRef == null)
        {
            EFGlobal.instance.popupTips.PushTip(L.ITEM_InterTargetTips);
            return;
        }
        if (dragRef.itRef.place == 8 || dragRef.itRef.place == 9)
        {
            EFGlobal.instance.popupTips.PushTip(L.MSG_IntegrateLock);
            return;
        }
        if (dragRef.itRef.place != 0)
        {
            EFGlobal.instance.popupTips.PushTip(L.MSG_IntegrateEqpt);
            return;
        }
        if (isReCall)
        {
            if (!(dragRef.itRef.ItCf is RecallConfig))
            {
                EFGlobal.instance.popupTips.PushTip(L.ITEM_IntegrateRecallWarn);
                return;
            }

        }
        else
        {
            if (dragRef.itRef.ItCf is RecallConfig)
            {
                EFGlobal.instance.popupTips.PushTip(L.ITEM_IntegrateEquiptWarn);
                return;
            }
        }
        if (dragRef.itRef.level < enhanceLevel && !isReCall)
        {
            EFGlobal.instance.popupTips.PushTip(string.Format(L.MSG_IntegrateLevel, enhanceLevel));
            return;
        }

        for (int index = 0; index < uiRequirements.Count; index++)
        {
            if (uiRequirements[index].itRef != null && uiRequirements[index].itRef.item_guid == dragRef.itRef.item_guid)
            {
                Debug.LogError("uiRequirements dup");
                return;
            }
        }

        if (integrateUICf.itRef != null && integrateUICf.itRef.item_guid == dragRef.itRef.item_guid)
        { return; }

        for (int index = 0; index < mSelectedBagRef.Length; index++)
        {
            if (mSelectedBagRef[index] != null && mSelectedBagRef[index].itRef != null)
            {
                if (mSelectedBagRef[index].itRef.item_guid == dragRef.itRef.item_guid)
                {
                    return;
                }
            }
        }
        // The slot index comes from the first two characters of the cell name: "03…" gives 2. A
        // name without two leading digits makes Convert throw.
        int reqCellIndex = System.Convert.ToInt32(dropCell.name.Substring(0, 2)) - 1;
        uiRequirements[reqCellIndex].itRef = mDataMgr.newDefaultItem(dragRef.itRef.item_code, (int)dragRef.itRef.level, (int)dragRef.itRef.exp);
        uiRequirements[reqCellIndex].itRef.item_guid = dragRef.itRef.item_guid;
        uiRequirements[reqCellIndex].useDrag = false;
        uiRequirements[reqCellIndex].useScale = false;
        uiRequirements[reqCellIndex].refresh();
        uiRequirements[reqCellIndex].gameObject.SetActive(true);
        uiRequirements[reqCellIndex].evtOnBagRefClick = onUnRequireClick;
        uiRequirements[reqCellIndex].evtOnBagRefDrop = null;

        // The source entry is stored at the same index so that onUnRequireClick can clear its
        // marker.
        if (dragRef != null)
        {
            mSelectedBagRef[reqCellIndex] = dragRef;
            dragRef.setHammer(true);
        }
        updateIntergrateInfo();
    }

    /// <summary>
    /// Finds the slot by reference, empties it, releases its source entry's marker and recomputes
    /// the preview.
    /// </summary>
    private void onUnRequireClick(UIItemRef uiRef)
    {
        int reqCellIndex = 0;
        UnArmItem(uiRef.itRef.item_guid);
        for (int index = 0; index < uiRequirements.Count; index++)
        {
            if (uiRequirements[index] == uiRef)
            {
                uiRequirements[index].itRef = null;
                uiRequirements[index].refresh();
                uiRequirements[index].gameObject.SetActive(false);
                uiRequirements[index].evtOnBagRefClick = null;
                reqCellIndex = index;
                break;
            }
        }
        if (mSelectedBagRef[reqCellIndex] != null)
        {
            mSelectedBagRef[reqCellIndex].setHammer(false);
            mSelectedBagRef[reqCellIndex] = null;
        }
        updateIntergrateInfo();
    }

    /// <summary>
    /// Only entries on the current page are searched, so markers elsewhere are rebuilt by
    /// loadPlansUI on the next load.
    /// </summary>
    private void UnArmItem(string item_guid)
    {
        foreach (UIItemRef uiRef in mUIPlans)
        {
            if (uiRef.itRef.item_guid == item_guid)
            {
                uiRef.setHammer(false);
            }
        }
    }

    /// <summary>
    /// Asks for confirmation when any material has orange quality; the dialog passes its answer to
    /// SureIntegrate.
    /// </summary>
    private void onIntegrateClick(GameObject go)
    {
        if (integrateUICf.itRef == null)
        { return; }
        bool hasColorOrange = false;
        for (int i = 0; i < uiRequirements.Count; i++)
        {
            if (uiRequirements[i] != null && uiRequirements[i].itRef != null && uiRequirements[i].itRef.ItCf.quality == EConfig.QType.orange)
            {
                hasColorOrange = true;
            }
        }

        if (hasColorOrange)
        {
            EFGlobal.instance.dialogUI.InitComplex(this.SureIntegrate, L.ITEM_RareItemWarning);
        }
        else
        {
            this.SureIntegrate(true);
        }
    }

    /// <summary>
    /// Disabling the button blocks a second send while waiting. ProcessingMask stays shown until
    /// progressRetrun hides it.
    /// </summary>
    private void SureIntegrate(bool ret)
    {
        if (ret == true)
        {
            btnIntegrage.GetComponent<UIButton>().isEnabled = false;
            sendIntegrateEvent();
            ProcessingMask.Show(null);
        }
    }

    /// <summary>
    /// Asks the data manager for matching items: recall targets use level 0 and false, equipment
    /// uses IntegrageNeedLevel and true. After sorting, CompoundsConfig items come first and then
    /// quality rises. Each empty slot walks forward from count until it finds an item not already
    /// chosen. count is not advanced on success, so the next slot starts at that same item and
    /// skips it only once IsAlreadySelecctItem reports it.
    /// </summary>
    private void onAutoFill(GameObject go)
    {
        if (integrateUICf.itRef == null)
        {
            return;
        }
        List<Item> bagMaterails = null;
        if (integrateUICf.itRef.ItCf is RecallConfig)
        {
            bagMaterails = XCItemDataManager.Instance.getSameItemsByConfigType(integrateUICf.itRef.ItCf, 0, 20, 0, false);

        }
        else if (integrateUICf.itRef.ItCf is EquipmentConfig)
        {
            bagMaterails = XCItemDataManager.Instance.getSameItemsByConfigType(integrateUICf.itRef.ItCf, (int)GameSettingAssets.Instance.IntegrageNeedLevel, 20, 0, true);
        }
        if (bagMaterails.Count > 0)
        {
            bagMaterails.Sort(this.CompareQuality);
            int count = 0;
            for (int i = 0; i < uiRequirements.Count; i++)
            {
                if (uiRequirements[i].itRef == null)
                {
                    while (count < bagMaterails.Count)
                    {
                        // A visible list entry is reused so its hammer marker gets set; otherwise
                        // a bare reference wraps the item.
                        UIItemRef tempUIRef = this.GetUIItemRef(bagMaterails[count]);
                        if (tempUIRef == null)
                        {
                            tempUIRef = new UIItemRef();
                            tempUIRef.itRef = bagMaterails[count];
                        }

                        if (!IsAlreadySelecctItem(tempUIRef.itRef))
                        {
                            this.onRequireCellDrop(this.RequirementsCell[i], tempUIRef);
                            break;
                        }

                        count++;
                    }
                }
            }
        }
        else
        {
            EFGlobal.instance.popupTips.PushTip(L.ITEM_AutoFillNotFound, Color.red);
        }
    }

    /// <summary>
    /// Matches by guid against the material slots and the target only.
    /// </summary>
    private bool IsAlreadySelecctItem(Item item)
    {
        for (int i = 0; i < uiRequirements.Count; ++i)
        {
            if (uiRequirements[i].itRef != null && uiRequirements[i].itRef.item_guid == item.item_guid)
            {
                return true;
            }
        }

        if (integrateUICf.itRef != null && integrateUICf.itRef.item_guid == item.item_guid)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Searches only the entries built for the current page and returns null for items on other
    /// pages.
    /// </summary>
    internal UIItemRef GetUIItemRef(Item item)
    {
        foreach (UIItemRef reuIt in mUIPlans)
        {
            if (reuIt.itRef.item_guid == item.item_guid)
            {
                return reuIt;
            }
        }
        return null;
    }

    /// <summary>
    /// CompoundsConfig items sort first; other items sort by ascending quality.
    /// </summary>
    private int CompareQuality(Item a, Item b)
    {
        if (a.ItCf is CompoundsConfig)
        {
            return -1;
        }
        else if (b.ItCf is CompoundsConfig)
        {
            return 1;
        }
        return a.ItCf.quality.CompareTo(b.ItCf.quality);
    }

    /// <summary>
    /// Always hides the mask. Code 0 means success, and the message uses the targetLevel from the
    /// last preview. Any other code is shown in the failure message. Returns whether the call
    /// succeeded.
    /// </summary>
    private bool progressRetrun(int retCode)
    {
        ProcessingMask.Hide();
        if (retCode == 0)
        {
            if (null != UIItemDialogBox.sInstance)
            {
                EFGlobal.instance.dialogUI.InitSimple(string.Format(L.MSG_Integrate, L.GetString(mIntegrateBagRef.itRef.ItCf.sprite), targetLevel));
            }    
            return true;
        }
        else
        {
            EFGlobal.instance.dialogUI.InitSimple(string.Format(L.MSG_IntegrateFailure, retCode));
        }
        return false;
    }

    /// <summary>
    /// Sums EFUtility.getIron over the materials, adds the extra amount, scales by IntegragePercent
    /// and adds the target's exp. Example: materials 40 and 60 plus 20 extra at 0.5 give 60, and a
    /// target exp of 15 makes 75. That total is fed to getRequirements for the predicted level and
    /// the bar.
    /// </summary>
    private void updateIntergrateInfo()
    {
        QualityConfig qualityCfg = null;
        int index = 0;
        mTxtProperties.gameObject.SetActive(false);
        int integrateIron = 0;
        int useIrons = 0;
        foreach (UIItemRef reqUI in uiRequirements)
        {
            if (reqUI != null && reqUI.itRef != null)
            {
                qualityCfg = ItemAssets.Instance.getQualityConfig(reqUI.itRef.ItCf);
                index = EFUtility.getIron(reqUI.itRef, qualityCfg);
                useIrons = useIrons + index;
            }
        }
        if (mUseIrons > 0)
        {
            useIrons += mUseIrons;

        }
        // The cast to int truncates the scaled value.
        useIrons = (int)(useIrons * GameSettingAssets.Instance.IntegragePercent);
        if (integrateUICf.itRef != null)
        {
            integrateIron = useIrons + integrateUICf.itRef.exp;
        }

        if (integrateUICf.itRef != null && integrateIron > 0)
        {
            qualityCfg = ItemAssets.Instance.getQualityConfig(integrateUICf.itRef.ItCf);
            float per, max;
            targetLevel = getRequirements(integrateUICf.itRef, qualityCfg, integrateIron, out per, out max);
            // At or above the quality's maximum level, the level is capped and the bar is shown
            // full.
            if (targetLevel >= qualityCfg.max_level)
            {
                targetLevel = qualityCfg.max_level;
                intergtareProgess.sliderValue = 1f;
                mTxtLevelInfo.text = L.GetString(integrateUICf.itRef.ItCf.sprite) + " LV" + integrateUICf.itRef.level + " -> Max";
            }
            else
            {
                intergtareProgess.sliderValue = per / max;
                mTxtLevelInfo.text = L.GetString(integrateUICf.itRef.ItCf.sprite) + " LV" + integrateUICf.itRef.level + " -> LV" + targetLevel;

            }
            initUpgrateProperties(integrateUICf.itRef, targetLevel);
            mTxtLevelInfo.gameObject.SetActive(true);
            // Integrate is enabled only when materials or the extra amount contribute; the
            // target's own exp alone does not.
            if (useIrons > 0)
            {
                btnIntegrage.GetComponent<UIButton>().isEnabled = true;
            }
            else
            {
                btnIntegrage.GetComponent<UIButton>().isEnabled = false;
            }
            btnAutoFill.GetComponent<UIButton>().isEnabled = true;
        }
        else if (integrateUICf.itRef != null)
        {
            mTxtLevelInfo.gameObject.SetActive(true);
            mTxtLevelInfo.text = L.GetString(integrateUICf.itRef.ItCf.sprite) + " LV" + integrateUICf.itRef.level;

            intergtareProgess.gameObject.SetActive(true);
            intergtareProgess.sliderValue = 0;
            btnIntegrage.GetComponent<UIButton>().isEnabled = false;
            btnAutoFill.GetComponent<UIButton>().isEnabled = true;
        }
        else
        {
            mTxtLevelInfo.gameObject.SetActive(false);
            intergtareProgess.gameObject.SetActive(true);
            intergtareProgess.sliderValue = 0;
            btnIntegrage.GetComponent<UIButton>().isEnabled = false;
            btnAutoFill.GetComponent<UIButton>().isEnabled = false;
        }
    }

    /// <summary>
    /// Each step from level n costs number × (n + 1) and is subtracted until the remainder goes
    /// negative. Example: level 2, number 10 and 75 available: cost 30 leaves 45 (level 3), cost 40
    /// leaves 5 (level 4), cost 50 goes negative. The result is 4 with perNum 5 and maxNum 50, so
    /// the bar shows 0.1. The loop is capped at 1000 steps.
    /// </summary>
    private int getRequirements(Item itRef, QualityConfig qCfg, int ironNumber, out float perNum, out float maxNum)
    {
        int num = itRef.level;
        maxNum = 0;
        perNum = 0;
        for (int T = 0; T < 1000; T++)
        {
            float needIrin = qCfg.enhance_cfg.number * (num + 1);
            perNum = ironNumber;
            ironNumber -= (int)needIrin;
            maxNum = qCfg.enhance_cfg.number * (num + 1);
            if (ironNumber < 0)
            {
                break;
            }
            num++;
        }
        return num;
    }

    /// <summary>
    /// Returns the entry with a matching code; otherwise it appends a new entry with that code to
    /// srcArr and returns it.
    /// </summary>
    private BreakdownConfig getBreakdownConfigByItemCode(List<BreakdownConfig> srcArr, string itemCode)
    {
        BreakdownConfig bReturn = null;
        if (srcArr.Count > 0)
        {
            foreach (BreakdownConfig bItem in srcArr)
            {
                if (bItem.item_code == itemCode)
                {
                    bReturn = bItem;
                    break;
                }
            }
        }
        if (bReturn == null)
        {
            bReturn = new BreakdownConfig();
            bReturn.item_code = itemCode;
            srcArr.Add(bReturn);
        }
        return bReturn;
    }

    /// <summary>
    /// Applies the returned level and exp to the target, clears its hammer markers, then removes
    /// each consumed item from the data manager and from the list.
    /// </summary>
    private void setCompoundItemsAndRemovedItems(Item itCompounds, List<Item> usedItems)
    {
        itemLevelUp(itCompounds);
        UnArmItem(itCompounds.item_guid);
        foreach (Item itRef in usedItems)
        {
            mDataMgr.removeItemWithCheck(itRef);
            onItemRemoved(itRef);
        }
    }

    // 更新目标道具等级
    private void itemLevelUp(Item usedItems)
    {
        if (usedItems != null)
        {
            //更新本地
            mDataMgr.SelfData.getItemByGuid(usedItems.item_guid).level = usedItems.level;
            mDataMgr.SelfData.getItemByGuid(usedItems.item_guid).exp = usedItems.exp;

            // The list entry's item is updated too, so it shows the new level without a rebuild.
            if (mIntegrateBagRef != null)
            {
                mIntegrateBagRef.itRef.level = usedItems.level;
                mIntegrateBagRef.itRef.exp = usedItems.exp;
                mIntegrateBagRef.refresh();
            }
        }

    }
    /// <summary>
    /// A positive stack updates the matching entry's count; otherwise the entry is removed and
    /// destroyed.
    /// </summary>
    private void checkAndRemovedItem(Item itRef)
    {
        if (itRef.stack > 0)
        {
            foreach (UIItemRef uiPlans in mUIPlans)
            {
                if (itRef.item_guid == uiPlans.itRef.item_guid)
                {
                    uiPlans.itRef.stack = itRef.stack;
                    uiPlans.refresh();
                    return;
                }
            }

        }
        else
        {
            foreach (UIItemRef uiPlans in mUIPlans)
            {
                if (itRef.item_guid == uiPlans.itRef.item_guid)
                {
                    mUIPlans.Remove(uiPlans);
                    Destroy(uiPlans.gameObject);
                    break;
                }
            }
        }
    }


    /// <summary>
    /// Returns to the first page and rebuilds on the next Update. isPagechange is not set, so the
    /// selection is cleared.
    /// </summary>
    private void gotoTabBagAndRevealNew()
    {
        mCurPage = 0;
        mStatus = UIItemEnums.EnumSk.Init;
    }

    /// <summary>
    /// Decrements the passed item's stack and then updates or destroys the matching entry. The loop
    /// breaks right after removing, so the list is not walked further after the change.
    /// </summary>
    private void onItemRemoved(Item newRef)
    {
        foreach (UIItemRef uiPlans in mUIPlans)
        {
            if (newRef.item_guid == uiPlans.itRef.item_guid)
            {
                newRef.stack--;
                if (newRef.stack > 0)
                {
                    uiPlans.itRef.stack = newRef.stack;
                    uiPlans.refresh();
                }
                else
                {
                    mUIPlans.Remove(uiPlans);
                    Destroy(uiPlans.gameObject);
                }
                break;
            }
        }
    }
    private void onPlansTabChanged(UICheckboxEx ck)
    {
        if (!ck.IsChecked)
        {
            return;
        }
    }

    /// <summary>
    /// The flag tells clearUIs to keep the selection while the new page loads.
    /// </summary>
    private void onPageChanged(int page)
    {
        mCurPage = page;
        mStatus = UIItemEnums.EnumSk.Init;
        isPagechange = true;
    }

    bool isPagechange = false;

    /// <summary>
    /// Unchecking stops the reply listener. Checking registers it again, rewires the page callback,
    /// and rebuilds from the first page.
    /// </summary>
    private void onTabIntegrateChanged(UICheckboxEx ck)
    {
        if (!ck.IsChecked)
        {
            WorseAgent.RemoveListener(this);
            return;
        }

        WorseAgent.AddListener(this, snsReceived);
        pageNavigator.onPageChanged = onPageChanged;

        gotoTabBagAndRevealNew();
    }

    /// <summary>
    /// Written by updateIntergrateInfo and read by progressRetrun for the success message.
    /// </summary>
    private int targetLevel = 0;

    private void sendIntegrateEvent()
    {
        // Materials are collected in slot order; each is the slot's item, carrying the guid of its
        // source.
        List<Item> UsedComponent = new List<Item>();
        for (int i = 0; i < uiRequirements.Count; i++)
        {
            if (uiRequirements[i].itRef != null)
            {
                UsedComponent.Add(uiRequirements[i].itRef);
            }
        }
        EvtInvCompoundItem evt = null;
        evt = new EvtInvCompoundItem();
        evt.setEnhanceGuid(integrateUICf.itRef.item_guid, UsedComponent, mUseIrons);

        WorseAgent.PushMessage(evt);
    }

    // 服务器事件回复
    public bool snsReceived(WWWObject evt)
    {
        EvtInvCompoundItem evtComp = null;
        // Only compound replies are handled, and true is returned for every message. On success
        // the results are applied, the count is refreshed, and task and achievement progress is
        // updated for blue, purple and orange results.
        if (evt is EvtInvCompoundItem)
        {
            evtComp = evt as EvtInvCompoundItem;
            if (progressRetrun(evtComp.IsError) == true)
            {
                Item CompondItem = evtComp.CompoundItem;
                setCompoundItemsAndRemovedItems(CompondItem, evtComp.UsedItems);
                UpdateIronNumber();
                EmpireTaskExtraData.UpdateTask(6291968, 1);

                switch (CompondItem.ItCf.quality)
                {
                    case EConfig.QType.blue:
                        AchievementPreData.UpdateAchievementSpecial(15, 0, (int)CompondItem.level);
                        break;
                    case EConfig.QType.purple:
                        AchievementPreData.UpdateAchievementSpecial(15, 1, (int)CompondItem.level);
                        break;
                    case EConfig.QType.orange:
                        AchievementPreData.UpdateAchievementSpecial(15, 2, (int)CompondItem.level);
                        break;
                    default:
                        break;
                }
                RuntimeTask.OnItemUpgradeComplete();
            }
            // The selection is cleared after a failure as well, so the player must choose again.
            this.ClearSelect();
        }
        return true;
    }


}
