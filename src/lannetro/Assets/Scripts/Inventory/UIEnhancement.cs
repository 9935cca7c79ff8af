/*
 * Drives an equipment enhancement panel: it lists the player's enhanceable weapons and armor page
 * by page, lets the player pick items (directly or from a hero's gear) into a selection tray,
 * shows the iron cost, and sends an enhance request. A small state machine in Update rebuilds the
 * page, going from Init to Loading, where one bag item is created per frame, and then to Ready.
 * Page changes, tab changes and server replies reset it to Init. Selection lives in two lists kept
 * in step: the chosen item guids and the tray icons. The hammer mark on bag icons mirrors that
 * selection.
 */
using System.Collections;
using System.Collections.Generic;
using ValvaTix;
using UnityEngine;
using Text = COCLocalization.L;

public class UIEnhancement : MonoBehaviour
{
    public static UIEnhancement sInstance = null;
    public GameObject rootCells;
    public GameObject rootDrag;
    public Transform prefabHammer;

    public UICheckboxEx ckEnhancement;
    public GameObject rootItems;
    public UIRequiredRef uiRequirements;
    public UIButton btnEnhance;

    /// <summary>
    /// Cap on tray entries, checked against the tray icon count in AddSelectList.
    /// </summary>
    private const int MAXSELECTEDCOUNT = 32;

    private enum EnhanceStatus
    {
        None,
        Enhancing,
        Finish
    }

    private List<Item> mEquipments;

    private List<UICell> mCells;
    /// <summary>
    /// Guids of selected items; each guid has a matching tray icon in mSelectRefs.
    /// </summary>
    private List<string> mSelectItemGuids = new List<string>();
    private List<UIItemRef> mSelectRefs = new List<UIItemRef>();
    /// <summary>
    /// Bag icons for the current page only; cleared and rebuilt on each Init.
    /// </summary>
    private List<UIItemRef> mUIBagRefs;
    private UIItemEnums.EnumSk mStatus;
    /// <summary>
    /// Number of bag icons created so far for the current page; loadingUIs advances it by one per
    /// frame.
    /// </summary>
    private int loadedCount;


    private int mCurPlace;
    private int mCurPage;
    private XCItemDataManager mDataMgr;
    private UIPageNavigator pageNavigator;
    private int needIrons;
    public UICenterGrid gridRoot;

    void Awake()
    {
        UIEnhancement.sInstance = this;
        mDataMgr = XCItemDataManager.Instance;
    }

    void OnDestroy()
    {
        UIEnhancement.sInstance = null;
        // The listener is removed only while the singleton manager still exists.
        if (XCSingletonManager.IsCreated)
        {
            WorseAgent.RemoveListener(this);
        }
    }

    // Use this for initialization
    private void Start()
    {
        // This must run before the next line, because initPreloadData is what assigns
        // pageNavigator.
        initPreloadData();
        mStatus = UIItemEnums.EnumSk.Init;
        pageNavigator.onPageChanged = onPageChanged;
        WorseAgent.AddListener(this, snsReceived, false);
    }

    // Update is called once per frame
    private void Update()
    {
        switch (mStatus)
        {
            case UIItemEnums.EnumSk.None:
                break;
            case UIItemEnums.EnumSk.Init:
                initBagAndItem();
                if (0 == mCurPlace) //only bag, need init the Items array;
                    initShowRefs();
                mStatus = UIItemEnums.EnumSk.Loading;
                break;
            case UIItemEnums.EnumSk.Loading:
                loadingUIs();
                break;
            case UIItemEnums.EnumSk.Ready:
                break;
            default:
                break;
        }



    }
    public HeroEnhanceSlot mHeroPrefab;
    public UICenterGrid HeroGrid;
    List<HeroEnhanceSlot> mHeroInfoList = new List<HeroEnhanceSlot>();

    private void initPreloadData()
    {
        // Requires the blacksmith shop creator to have set its singleton before this Start runs.
        pageNavigator = UIBlacksmithshopCreator.sInstance.pageNavigator;
        mCells = mDataMgr.getSortUICells(rootCells, true);
        mCurPage = 0;
        foreach (UICell cell in mCells)
        {
            cell.IsLocked = false;
            cell.evtOnCellDrop = onUICellDrop;
        }
    }

    /// <summary>
    /// Destroys the previous bag icons and hero slots, then creates a slot for each owned hero
    /// whose id lies from SR_601_HeroID up to, but not including, EndHeroID.
    /// </summary>
    private void initBagAndItem()
    {
        clearUIs();
        if (mUIBagRefs == null)
            mUIBagRefs = new List<UIItemRef>();
        for (int i = mHeroInfoList.Count - 1; i >= 0; i--)
        {
            Destroy(mHeroInfoList[i].gameObject);
        }
        mHeroInfoList.Clear();
        for (int i = (int)EFObjectID.SR_601_HeroID; i < (int)GameSettingAssets.Instance.EndHeroID; i++)
        {
            var id = (EFObjectID)i;
            if (XCPlayerManager.instance.Player.heroDict.ContainsKey(id))
            {
                var heroInfo =
                    Instantiate(mHeroPrefab, Vector3.zero, Quaternion.identity) as HeroEnhanceSlot;
                heroInfo.Init(id);
                heroInfo.transform.parent = HeroGrid.transform;
                heroInfo.transform.localPosition = Vector3.zero;
                heroInfo.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
                mHeroInfoList.Add(heroInfo);
            }
        }
        DisplayNeedIrons();
        StartCoroutine(NextFrameHero());
    }

    /// <summary>
    /// Loops for as long as the coroutine runs and asks the hero grid to lay itself out again after
    /// each frame.
    /// </summary>
    IEnumerator NextFrameHero()
    {
        while (true)
        {
            yield return null;
            HeroGrid.repositionNow = true;
        }
    }

    /// <summary>
    /// Adds every enhanceable, not yet selected equipment piece of the hero to the tray. The hero
    /// is skipped if it is not owned. Once the cap is reached, AddSelectList fails for each
    /// remaining piece, so those pieces are skipped.
    /// </summary>
    public void SelectHeroEquipment(EFObjectID heroID)
    {
        if (XCPlayerManager.instance.Player.heroDict.ContainsKey(heroID))
        {
            var hero = XCPlayerManager.instance.Player.heroDict[heroID];
            foreach (var item in hero.equipment_list)
            {
                if (!EFUtility.CheckCanEnhancement(item) ||
                       mSelectItemGuids.Contains(item.item_guid) || !AddSelectList(item.item_guid))
                    continue;
                // Only bag icons on the current page get the hammer; items on other pages pick it
                // up later in loadingUIs.
                foreach (var uiRef in mUIBagRefs)
                {
                    if (uiRef.itRef.item_guid == item.item_guid)
                    {
                        uiRef.setHammer(true);
                    }
                }
                UIItemRef tmp = mDataMgr.createTemporaryUIItemRef(item, gridRoot.gameObject, 0.6f, null);
                tmp.evtOnBagRefClick = onItemRefClick;
                mSelectRefs.Add(tmp);
            }
            StartCoroutine(NextFrame());
            DisplayNeedIrons();
        }
    }

    /// <summary>
    /// Armor is added before weapons, and anything failing CheckCanEnhancement is dropped.
    /// </summary>
    private void initShowRefs()
    {
        int maxPage = 0;
        List<Item> weaponItems = new List<Item>();
        List<Item> armorItems = new List<Item>();
        mEquipments = new List<Item>();

        weaponItems = mDataMgr.getEquipmentCategories((int)ValvaTix.EFItemConfigure.ItemType.WEAPON);
        armorItems = mDataMgr.getEquipmentCategories((int)ValvaTix.EFItemConfigure.ItemType.ARMOR);
        foreach (Item item in armorItems)
        {
            if (EFUtility.CheckCanEnhancement(item))
                mEquipments.Add(item);
        }
        foreach (Item item in weaponItems)
        {
            if (EFUtility.CheckCanEnhancement(item))
                mEquipments.Add(item);
        }
        // Integer division plus one, for example 20 items over 16 cells gives 20/16+1 = 2 pages.
        maxPage = mEquipments.Count / mCells.Count + 1;
        pageNavigator.initPage(mCurPage, maxPage);
    }

    private void clearUIs()
    {
        loadedCount = 0;
        if (mUIBagRefs == null)
            return;
        for (int i = 0; i < mUIBagRefs.Count; i++)
        {
            // Handlers are detached before the objects are destroyed.
            mUIBagRefs[i].evtOnBagRefDrop = null;
            mUIBagRefs[i].evtOnBagRefClick = null;
            Destroy(mUIBagRefs[i].gameObject);
        }
        mUIBagRefs.Clear();
    }

    /// <summary>
    /// Creates at most one bag icon per call and switches to Ready once the page's cells are filled
    /// or the list runs out. For example, with page 1 and 16 cells, start is 16, so items 16 to 31
    /// are loaded.
    /// </summary>
    private void loadingUIs()
    {
        UIItemRef uiRef = null;
        int start = 0;

        if (0 == mCurPlace)
            start = mCurPage * mCells.Count;

        if (loadedCount >= mCells.Count || loadedCount + start >= mEquipments.Count)
        {
            mStatus = UIItemEnums.EnumSk.Ready;
            return;
        }

        uiRef = mDataMgr.createUIItemRef(rootItems, rootDrag, mEquipments[loadedCount + start]);
        uiRef.evtOnBagRefClick = onUIBagRefClick;
        uiRef.cell = mCells[loadedCount];
        uiRef.SetEnhancement();
        // Items already in the tray get the hammer when their page is rebuilt.
        for (int i = mSelectRefs.Count - 1; i >= 0; i--)
        {
            if (mSelectRefs[i].itRef.item_guid == uiRef.itRef.item_guid)
            {
                uiRef.setHammer(true);
                break;
            }
        }
        mUIBagRefs.Add(uiRef);
        uiRef.refresh(false);
        loadedCount++;
    }


    /// <summary>
    /// Recomputes the cost, stores it for the confirmation text, and enables the enhance button
    /// only when the player holds enough of the required item code.
    /// </summary>
    private void DisplayNeedIrons()
    {
        RequiredConfig requiredConfig = new RequiredConfig();
        requiredConfig.item_code = "3010001";
        requiredConfig.number = calcNeedIrons();
        needIrons = requiredConfig.number;
        uiRequirements.setRequiredConfig(string.Empty, requiredConfig);
        uiRequirements.refreshUI();
        btnEnhance.isEnabled = uiRequirements.HasEnough;
    }

    /// <summary>
    /// Sums one rounded cost per tray item: level times the quality's enhance number (truncated to
    /// int) times enhLvFactor, plus decompose_base times enhBsFactor. For example, level 5, number
    /// 2, lvFactor 1.5, base 10, bsFactor 0.5 gives 15 + 5 = 20. Quality values are treated as
    /// starting at 1, because the index is quality minus 1.
    /// </summary>
    private int calcNeedIrons()
    {
        int irons = 0;
        ItemAssets assets = ItemAssets.Instance;
        float lvFactor = assets.enhLvFactor;
        float bsFactor = assets.enhBsFactor;
        foreach (UIItemRef uiRef in mSelectRefs)
        {
            Item item = uiRef.itRef;
            int lv = (int)item.level;
            QualityConfig qualityConfig = assets.qualityRates[((int)item.ItCf.quality) - 1];
            irons += Mathf.RoundToInt(lv * (int)qualityConfig.enhance_cfg.number * lvFactor + qualityConfig.decompose_base * bsFactor);
        }
        return irons;
    }

    /// <summary>
    /// Walks backwards because onItemRefClick removes entries from mSelectRefs during the loop.
    /// </summary>
    private void OnClickClearSelect()
    {
        for (int i = mSelectRefs.Count - 1; i >= 0; i--)
        {
            onItemRefClick(mSelectRefs[i]);
        }
    }

    private UIItemRef getUIBagRefFromList(List<UIItemRef> srcList, Item searchRef)
    {
        foreach (UIItemRef uiRef in srcList)
        {
            if (searchRef == uiRef.itRef)
                return uiRef;
        }
        return null;
    }

    /// <summary>
    /// Toggles a bag item in or out of the selection. Removal destroys its tray icon, while adding
    /// creates one at 0.6 scale. The cost is refreshed in either case.
    /// </summary>
    private void onUIBagRefClick(UIItemRef uiRef)
    {
        if (mSelectItemGuids.Contains(uiRef.itRef.item_guid))
        {
            if (RemoveSelectList(uiRef.itRef.item_guid))
            {
                uiRef.setHammer(false);//remove uiItemRef
                for (int i = mSelectRefs.Count - 1; i >= 0; i--)
                {
                    if (mSelectRefs[i].itRef.item_guid == uiRef.itRef.item_guid)
                    {
                        Destroy(mSelectRefs[i].gameObject);
                        mSelectRefs.RemoveAt(i);
                    }
                }
                StartCoroutine(NextFrame());
            }
        }
        else
        {
            if (AddSelectList(uiRef.itRef.item_guid))//add
            {
                uiRef.setHammer(true);
                UIItemRef tmp = mDataMgr.createTemporaryUIItemRef(uiRef.itRef, gridRoot.gameObject, 0.6f, null);
                tmp.evtOnBagRefClick = onItemRefClick;
                mSelectRefs.Add(tmp);
                StartCoroutine(NextFrame());
            }
        }
        DisplayNeedIrons();//update;
    }

    /// <summary>
    /// Like NextFrameHero, but for the tray grid; each call starts another such coroutine.
    /// </summary>
    IEnumerator NextFrame()
    {
        while (true)
        {
            yield return null;
            gridRoot.repositionNow = true;
        }
    }


    /// <summary>
    /// Tray click: clears the hammer on the matching bag icon, then drops the guid and the tray
    /// icon.
    /// </summary>
    private void onItemRefClick(UIItemRef uiRef)
    {
        foreach (UIItemRef OriUiRef in mUIBagRefs)
        {
            if (OriUiRef.itRef.item_guid == uiRef.itRef.item_guid)
            {
                OriUiRef.setHammer(false);
            }
        }

        for (int i = mSelectRefs.Count - 1; i >= 0; i--)
        {
            if (mSelectRefs[i].itRef.item_guid == uiRef.itRef.item_guid)
            {
                RemoveSelectList(mSelectRefs[i].itRef.item_guid);
                Destroy(mSelectRefs[i].gameObject);
                mSelectRefs.RemoveAt(i);
            }
        }
        gridRoot.repositionNow = true;
        DisplayNeedIrons(); //update
    }

    /// <summary>
    /// A drop onto a cell already held by any bag icon is ignored.
    /// </summary>
    private void onUICellDrop(UICell dropCell, UIItemRef uiRef)
    {
        if (isCellOccupied(dropCell))
            return;
        uiRef.cell = dropCell;
        uiRef.refresh(false);
    }

    /// <summary>
    /// Asks for confirmation, showing the cost last computed by DisplayNeedIrons.
    /// </summary>
    private void onEnhanceClick()
    {
        EFGlobal.instance.dialogUI.InitComplex(OnEnhanceClickHandle, string.Format(Text.MSG_EnhanceTips, needIrons));
    }

    private void OnEnhanceClickHandle(bool ret)
    {
        if (ret)
        {
            EvtInvEnhanceItem evtItemInfo = null;
            evtItemInfo = new EvtInvEnhanceItem();
            // The request carries the tray icons; the mask stays up until snsReceived gets the
            // reply.
            evtItemInfo.setEnhanceGuid(mSelectRefs);
            WorseAgent.PushMessage(evtItemInfo);
            ProcessingMask.Show(null);
        }
    }

    private bool isCellOccupied(UICell cell)
    {
        foreach (UIItemRef uiRef in mUIBagRefs)
        {
            if (cell == uiRef.cell)
                return true;
        }
        return false;
    }

    private void onPageChanged(int page)
    {
        mCurPage = page;
        mStatus = UIItemEnums.EnumSk.Init;
    }

    /// <summary>
    /// Only the newly checked box acts; its first display object becomes the parent for bag icons,
    /// and the view restarts at page 0.
    /// </summary>
    private void onCheckChanged(UICheckboxEx ck)
    {
        if (!ck.IsChecked)
            return;
        rootItems = ck.goDisplays[0];
        mCurPage = 0;
        mCurPlace = 0;
        mStatus = UIItemEnums.EnumSk.Init;
    }

    private void onTabEnhancementChanged(UICheckboxEx ck)
    {

    }

    /// <summary>
    /// Removes consumed items, refreshes the enhanced ones, then empties the tray and triggers a
    /// rebuild. DisplayNeedIrons here still counts the old tray, and OnClickClearSelect
    /// recalculates the cost once the tray is emptied.
    /// </summary>
    private void setEnhanceItemsAndRemovedItems(List<Item> items, List<Item> usedItems)
    {
        foreach (Item it in usedItems)
        {
            mDataMgr.removeItemWithCheck(it);
        }
        DisplayNeedIrons();
        foreach (Item it in items)
        {
            mDataMgr.updateItemEnhanceInfo(it);
        }
        OnClickClearSelect();
        mStatus = UIItemEnums.EnumSk.Init;
    }

    /// <summary>
    /// Only enhance replies are handled; true is returned for every event.
    /// </summary>
    public bool snsReceived(WWWObject evt)
    {
        EvtInvEnhanceItem evtEnhance = null;

        if (evt is EvtInvEnhanceItem)
        {
            ProcessingMask.Hide();
            evtEnhance = evt as EvtInvEnhanceItem;
            if (!evtEnhance.IsError)
            {
                setEnhanceItemsAndRemovedItems(evtEnhance.EnhanceItems, evtEnhance.UseItems);
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_EnhanceSucceeded, Color.green);
            }
            else
            {
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_EnhanceFailed, Color.red);
            }
        }
        return true;
    }

    /// <summary>
    /// Returns false, with a tip, when the tray is full. It also returns false, without a tip, when
    /// the guid is already selected.
    /// </summary>
    private bool AddSelectList(string uid)
    {
        if (mSelectRefs.Count >= MAXSELECTEDCOUNT)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_EnhanceCountTips);
            return false;
        }
        if (!mSelectItemGuids.Contains(uid))
        {
            mSelectItemGuids.Add(uid);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns whether the guid was present, so callers only touch icons when the selection really
    /// changed.
    /// </summary>
    private bool RemoveSelectList(string uid)
    {
        if (mSelectItemGuids.Contains(uid))
        {
            mSelectItemGuids.Remove(uid);
            return true;
        }
        return false;
    }
}
