/*
 * Drives the hero screen, which switches between a main roster view, a single-hero detail view
 * with a 3D model and bag, and a star-up panel. The static Init entry point opens the singleton,
 * binds it to the scene's shrine and picks the main or detail view. Hire, fire and defence actions
 * go through the shrine, which later calls HireComplete and FireComplete while the main view is
 * showing. backButtonCallback and mCurObjectID carry the navigation state between views. The hero
 * model in mHeroTrans must be destroyed through ClearHeroTrans before leaving a view, so that bag
 * changes are uploaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ValvaTix;
using ValvaTix.Event;
using COCLocalization;
using System;


public class HeroUI : CocUIBase
{

    public delegate void BackButtonCallback();
    private static HeroUI _instance = null;
    public static HeroUI instance
    {
        get
        {
            // After OnCloseComplete destroys the object, Unity's overloaded equality makes
            // _instance compare equal to null, so the next access builds a new UI. It returns null
            // only while TutWidgetReference has no instance.
            if (null == _instance)
            {
                if (TutWidgetReference.sInstance == null)
                {
                    return null;
                }

                // 参考：http://docs.unity3d.com/ScriptReference/Object-operator_not_equal.html
                if (_instance == null)
                {
                    _instance = CocUIUtility.CreateUI<HeroUI>();
                }
            }

            return _instance;
        }
    }

    enum SubLabelType
    {
        None,
        Equip,
        Prop,
    }

    /// <summary>
    /// Uses Unity's null comparison, so this is also true once the UI object has been destroyed.
    /// </summary>
    public static bool isNull()
    {
        if (_instance == null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Callers must make sure instance is not null, because this reads fields from it straight
    /// away.
    /// </summary>
    public static void Init(EFObjectID hid = EFObjectID.HID_Centurion)
    {
        var ui = instance;
        ui.recoverUI.gameObject.SetActive(false);
        ui.Open(true);
        ui.mShrine = EFCamera.instance.buildSceneManager.shrine;
        ui.mPreData = EFUtility.GetHeroPreData();
        // Only IDs strictly between HERO and NPCHERO open the detail view. The default
        // HID_Centurion is expected to fall in that range; anything else, or a missing shrine,
        // shows the roster.
        if (ui.mShrine == null ||
            (int)hid <= (int)EFObjectBaseID.HERO ||
            (int)hid >= (int)EFObjectBaseID.NPCHERO)
        {
            ui.GoToMain();
        }
        else
        {
            ui.GoToSub(hid);
        }

    }

    /// <summary>
    /// The HaloSystem is looked up lazily under the model root and cached. If none is found, the
    /// lookup is tried again on the next call.
    /// </summary>
    public void ReInitHalo(List<ValvaTix.Item> Equipments)
    {
        if (haloSystem == null)
        {
            haloSystem = hero3dRoot.GetComponentInChildren<HaloSystem>();
        }
        if (haloSystem != null)
        {
            haloSystem.InitHalo(Equipments);
        }
    }

    #region Button Event

    public GameObject heroMain;
    public HeroUpStarUI heroUpStar;

    public GameObject heroMainContent;
    public GameObject heroMainMessage;
    public UILabelEx heroMainTips;

    public GameObject heroAndBag;
    public GameObject returnBtn;
    public GameObject helpBtn;

    public UIGrid slotAttackRoot;
    public UIGrid slotDefenceRoot;

    public HeroSlot heroSlotPrefab;

    /// <summary>
    /// Slot widgets are rebuilt from scratch on every GoToMain; index i matches entry i of the
    /// shrine's slot lists.
    /// </summary>
    private List<HeroSlot> mHeroDefenceSlots = new List<HeroSlot>();
    private List<HeroSlot> mHeroAttackSlots = new List<HeroSlot>();

    public UIGrid heroRoot;
    public HeroIcon heroIconPrefab;

    public BagSlot bagSlotPrefab;

    public UILabelEx titleLbl;
    public UILabelEx gsLbl;
    public Transform hero3dRoot;
    public HeroInfoUI infoUI;
    public SkillExplainUI skillUI;

    public Transform bagRoot;
    public UIHerosAndBags bagPrefab;

    public UILabel levelLbl;
    public UILabel expCurLbl;
    public UILabel expNeedLbl;
    public UIFilledSprite expProgress;

    public UISprite skill1Icon;

    public HeroRecoverUI recoverUI;

    /// <summary>
    /// Set by Init, and again by OnReturnClick if it is missing; the slot and hire methods use it
    /// without a null check.
    /// </summary>
    public Shrine mShrine = null;

    // temp
    private HeroPredefinedData mPreData;
    /// <summary>
    /// ID_None means the roster is showing; GotoStarUp then falls back to mDefaultObjectID.
    /// </summary>
    private EFObjectID mCurObjectID;
    private EFObjectID mDefaultObjectID;
    private EFSkillID mCurSkillID;
    private int mSlotCount;
    /// <summary>
    /// The roster grid is padded with HID_Unknow placeholder icons up to this many entries.
    /// </summary>
    private int mHeroCount = 10;
    private Transform mHeroTrans;
    /// <summary>
    /// Guards SelectEquipLabel against rebuilding the model; reset it to None to force a rebuild.
    /// </summary>
    private SubLabelType mSubLabelType = SubLabelType.None;
    private UIHerosAndBags mBag;
    private int mCurHeroLevel;
    private HaloSystem haloSystem;
    /// <summary>
    /// One entry is chosen at random as the roster tip each time GoToMain runs.
    /// </summary>
    private string[] TipMessage = new string[]
    {
        "MSG_SHRINE_TIP00",
        "MSG_SHRINE_TIP00",
        "MSG_SHRINE_TIP00",
        "MSG_SHRINE_TIP00",
        "MSG_SHRINE_TIP00",
        "MSG_SHRINE_TIP00",
        "MSG_SHRINE_TIP00",
    };

    private List<HeroIcon> mHeroIcons = new List<HeroIcon>();

    /// <summary>
    /// When this is set, the return button runs it instead of going back to the roster; see
    /// OnReturnClick for the three cases.
    /// </summary>
    public BackButtonCallback backButtonCallback;
    /// <summary>
    /// Raised with 0 whenever the equip tab is selected.
    /// </summary>
    public System.Action<int> evtHeroTabClick;
    private void GoToMain()
    {
        if (mShrine != null)
        {
            // The shrine calls these back when hire or fire actions finish, so the roster slots
            // refresh while they are visible; GoToSub and OnCloseComplete unhook them.
            mShrine.hireComplete = new Shrine.HireCompleteDelegate(HireComplete);
            mShrine.fireComplete = new Shrine.FireCompleteDelegate(FireComplete);
        }
        mPreData = EFUtility.GetHeroPreData();
        mCurObjectID = EFObjectID.ID_None;
        heroMain.SetActive(true);
        heroUpStar.gameObject.SetActive(false);
        heroAndBag.SetActive(false);
        returnBtn.SetActive(false);
        helpBtn.SetActive(true);

        // With no shrine, or a level-0 shrine, only the message panel shows and no slots or icons
        // are built.
        if (mShrine == null ||
            mShrine.level == 0)
        {
            heroMainContent.SetActive(false);
            heroMainMessage.SetActive(true);
            return;
        }

        heroMainMessage.SetActive(false);
        heroMainContent.SetActive(true);

        // One defence slot and one attack slot are built per entry in slotUnlockReqs. The shrine's
        // slot lists must be no longer than this, because their indices address the new slots.
        mSlotCount = mPreData.slotUnlockReqs.Length;
        titleLbl.text = COCLocalization.L.HM_TITLE;

        // Old widgets are destroyed before the new ones are made, so repeated calls do not stack
        // duplicate slots or icons.
        for (int i = 0; i < mHeroDefenceSlots.Count; i++)
        {
            Destroy(mHeroDefenceSlots[i].gameObject);
        }
        mHeroDefenceSlots.Clear();
        for (int i = 0; i < mHeroAttackSlots.Count; i++)
        {
            Destroy(mHeroAttackSlots[i].gameObject);
        }
        mHeroAttackSlots.Clear();

        for (int i = 0; i < mHeroIcons.Count; i++)
        {
            Destroy(mHeroIcons[i].gameObject);
        }
        mHeroIcons.Clear();

        for (int i = 0; i < mSlotCount; ++i)
        {
            HeroSlot slot = Instantiate(heroSlotPrefab, Vector3.zero, Quaternion.identity) as HeroSlot;
            slot.transform.parent = slotDefenceRoot.transform;
            slot.transform.localPosition = Vector3.one;
            slot.transform.localScale = Vector3.one;
            slot.gameObject.name += (i + 1).ToString();
            mHeroDefenceSlots.Add(slot);
        }

        for (int i = 0; i < mSlotCount; ++i)
        {
            HeroSlot slot = Instantiate(heroSlotPrefab, Vector3.zero, Quaternion.identity) as HeroSlot;
            slot.transform.parent = slotAttackRoot.transform;
            slot.transform.localPosition = Vector3.one;
            slot.transform.localScale = Vector3.one;
            slot.gameObject.name += (i + 1).ToString();
            mHeroAttackSlots.Add(slot);
        }

        // Occupied slots are filled first from the shrine's lists, using the hero's state if one
        // is recorded, or null if not.
        for (int i = 0; i < mShrine.mSlotDefenceHero.Count; ++i)
        {
            EFObjectID hid = mShrine.mSlotDefenceHero[i];
            HeroState state = null;
            mShrine.heroStateDict.TryGetValue(hid, out state);
            mHeroDefenceSlots[i].Init(this, hid, state);
        }
        for (int i = 0; i < mShrine.mSlotAttackHero.Count; ++i)
        {
            EFObjectID hid = mShrine.mSlotAttackHero[i];
            HeroState state = null;
            mShrine.heroStateDict.TryGetValue(hid, out state);
            mHeroAttackSlots[i].Init(this, hid, state, true);
        }

        // Slots beyond the hired ones show as locked or empty, using their unlock requirement and
        // the current shrine level.
        for (int i = mShrine.mSlotDefenceHero.Count; i < mHeroDefenceSlots.Count; ++i)
        {
            mHeroDefenceSlots[i].Init((int)mPreData.slotUnlockReqs[i], mShrine.level);
        }
        for (int i = mShrine.mSlotAttackHero.Count; i < mHeroAttackSlots.Count; ++i)
        {
            mHeroAttackSlots[i].Init((int)mPreData.slotUnlockReqs[i], mShrine.level, true);
        }

        slotAttackRoot.sorted = true;
        slotAttackRoot.repositionNow = true;

        slotDefenceRoot.sorted = true;
        slotDefenceRoot.repositionNow = true;

        mDefaultObjectID = EFObjectID.HID_Centurion;

        // One icon per hero ID from HID_Centurion up to, but not including, EndHeroID. Icons for
        // heroes that have a shrine state are initialised as owned.
        for (int i = (int)EFObjectID.HID_Centurion; i < (int)GameSettingAssets.Instance.EndHeroID; ++i)
        {
            EFObjectID hid = (EFObjectID)i;
            HeroIcon icon = Instantiate(heroIconPrefab, Vector3.zero, Quaternion.identity) as HeroIcon;
            icon.transform.parent = heroRoot.transform;
            icon.transform.localPosition = Vector3.one;
            icon.transform.localScale = Vector3.one;
            HeroState state = null;
            if (mShrine.heroStateDict.TryGetValue(hid, out state))
            {
                icon.Init(this, hid, true, state);
            }
            else
            {
                icon.Init(this, hid);
            }
            mHeroIcons.Add(icon);
        }

        // For example, if six hero IDs exist, four HID_Unknow icons fill the grid up to mHeroCount
        // of 10.
        for (int i = mHeroIcons.Count; i < mHeroCount; ++i)
        {
            EFObjectID hid = EFObjectID.HID_Unknow;
            HeroIcon icon = Instantiate(heroIconPrefab, Vector3.zero, Quaternion.identity) as HeroIcon;
            icon.transform.parent = heroRoot.transform;
            icon.transform.localPosition = Vector3.one;
            icon.transform.localScale = Vector3.one;
            icon.Init(this, hid);
            mHeroIcons.Add(icon);
        }

        heroRoot.sorted = false;
        heroRoot.repositionNow = true;

        heroMainTips.text = COCLocalization.L.GetString(TipMessage[UnityEngine.Random.Range(0, TipMessage.Length)]);
    }

    public void UpdateGsValue(int gsValue)
    {
        gsLbl.text = COCLocalization.L.ITEM_GS + ":" + gsValue;
    }

    /// <summary>
    /// The back callback is set to ReturnGotoSub, so the return button goes back to the detail view
    /// instead of closing. heroDict must contain the chosen ID, because the indexer is used
    /// directly.
    /// </summary>
    public void GotoStarUp()
    {
        backButtonCallback = new BackButtonCallback(ReturnGotoSub);
        returnBtn.SetActive(true);
        heroAndBag.SetActive(false);
        heroUpStar.gameObject.SetActive(true);
        heroMain.SetActive(false);
        if (mCurObjectID == EFObjectID.ID_None)
        {
            heroUpStar.Init(XCPlayerManager.instance.Player.heroDict[mDefaultObjectID]);
            mCurObjectID = mDefaultObjectID;
        }
        else
        {
            heroUpStar.Init(XCPlayerManager.instance.Player.heroDict[mCurObjectID]);
        }

    }

    private void ReturnGotoSub()
    {
        GoToSub(mCurObjectID);
    }

    // 跳转出去时,回调将被释放
    internal void GoToSub(EFObjectID objectID)
    {
        if (mShrine != null)
        {
            mShrine.hireComplete = null;
            mShrine.fireComplete = null;
        }
        // Default and current IDs are both set here, so OnBagClick and GotoStarUp both reopen this
        // hero.
        mPreData = EFUtility.GetHeroPreData();
        mDefaultObjectID = objectID;
        mCurObjectID = objectID;
        mCurSkillID = EFUtility.GetHeroPreData().GetData(mCurObjectID).skillID;
        heroAndBag.SetActive(true);
        heroUpStar.gameObject.SetActive(false);
        heroMain.SetActive(false);
        returnBtn.SetActive(true);
        helpBtn.SetActive(false);
        // The localisation key is derived from the enum name: HID_Centurion becomes HM_Centurion.
        titleLbl.text = COCLocalization.L.GetString(mCurObjectID.ToString().Replace("HID_", "HM_"));
        skill1Icon.spriteName = "V2-Skill-" + mCurSkillID.ToString();


        // Resetting to None makes sure SelectEquipLabel runs fully and builds the model for this
        // hero.
        mSubLabelType = SubLabelType.None;
        if (GameSettingAssets.Instance.hasItemSystem)
        {
            // The bag is instantiated once and then reused; later visits only reload it and switch
            // its hero.
            if (mBag == null)
            {
                mBag = Instantiate(bagPrefab, Vector3.zero, Quaternion.identity) as UIHerosAndBags;
                mBag.transform.parent = bagRoot;
                mBag.transform.localPosition = new Vector3(0f, 0f, -10f);
                mBag.transform.localScale = Vector3.one;
                mBag.rootHeroUI = this;
                mBag.setHeroById(objectID);
            }
            else
            {
                mBag.reload(0);
                mBag.setHeroById(objectID);
            }
        }
        // Order matters: SelectEquipLabel creates mHeroTrans before infoUI.Init receives it.
        SelectEquipLabel();
        InitExp(mCurObjectID);
        infoUI.Init(mCurObjectID, mHeroTrans, this);
    }

    // 技能详情
    void OnClickSkill()
    {
        // The 3D model is hidden while the skill panel is open, and OnCloseSkill shows it again.
        if (null != mHeroTrans)
        {
            mHeroTrans.gameObject.SetActive(false);
        }
        skillUI.gameObject.SetActive(true);
        skillUI.Init(mCurSkillID, mCurHeroLevel, new SkillExplainUI.OnClose(OnCloseSkill));
    }

    private void OnCloseSkill()
    {
        if (null != mHeroTrans)
        {
            mHeroTrans.gameObject.SetActive(true);
        }
        SetHeroAnim(mHeroTrans, AnimationType.Idle);
        skillUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// ClearHeroTrans runs before Close, so bag changes are uploaded and the model is gone before
    /// the close finishes.
    /// </summary>
    public void OnCloseClick()
    {
        if (null != backButtonCallback)
        {
            backButtonCallback = null;
        }
        ClearHeroTrans();
        Close();
    }

    /// <summary>
    /// Runs when the close finishes. It unhooks the shrine callbacks and destroys the whole UI, so
    /// the instance getter recreates it next time.
    /// </summary>
    protected override void OnCloseComplete()
    {
        base.OnCloseComplete();
        if (mShrine != null)
        {
            mShrine.hireComplete = null;
            mShrine.fireComplete = null;
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Same as OnCloseClick, but closes with Close(true).
    /// </summary>
    private void OnCloseImmediately()
    {
        if (null != backButtonCallback)
        {
            backButtonCallback = null;
        }
        ClearHeroTrans();
        Close(true);
    }

    private void OnReturnClick()
    {
        if (mShrine == null)//解决从任务回到来回跳转问题F:023244
        {
            mShrine = EFCamera.instance.buildSceneManager.shrine;
            mPreData = EFUtility.GetHeroPreData();
        }

        // Delegates compare equal when their target and method match, so this detects the callback
        // that GotoStarUp set. That case returns to the detail view and stays open.
        if (backButtonCallback == new BackButtonCallback(ReturnGotoSub))
        {
            backButtonCallback.Invoke();
            backButtonCallback = null;
        }
        else if (null != backButtonCallback)
        {
            backButtonCallback.Invoke();
            OnCloseClick();
        }
        else
        {
            // With no callback, the detail view's model is removed and the roster is rebuilt.
            ClearHeroTrans();
            GoToMain();
        }
    }

    void OnHelpClick()
    {
        HelpLog.Init(HelpLog.HelpType.Hero);
    }

    #endregion


    #region soul

    /// <summary>
    /// The shrine unlocks the hero first, so the rebuilt roster shows it as owned.
    /// </summary>
    public void UnlockAndRefresh(EFObjectID heroID)
    {
        mShrine.UnlockHeroData(heroID);
        ClearHeroTrans();
        GoToMain();
        StartCoroutine(WaitAndPrint());
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the grids still hold the old children when
    /// GoToMain repositions them. Waiting 0.1 seconds and repositioning again lays out only the new
    /// widgets.
    /// </summary>
    IEnumerator WaitAndPrint()
    {
        yield return new WaitForSeconds(0.1f);
        slotAttackRoot.repositionNow = true;
        slotDefenceRoot.repositionNow = true;
        heroRoot.repositionNow = true;

        yield break;
    }

    #endregion

    #region Bag Button Event

    /// <summary>
    /// Opens the detail view for the last hero chosen or hired.
    /// </summary>
    void OnBagClick()
    {
        GoToSub(mDefaultObjectID);
    }

    /// <summary>
    /// Closes the hero screen and opens the shop on its army page.
    /// </summary>
    private void OnNeedMessageClick()
    {
        Close();
        ShopUI shop = ShopUI.instance;
        shop.Init();
        shop.OnArmyClick();
    }

    #endregion


    #region mShrine Event

    public bool CheckHeroAlreadyFight(EFObjectID objectID)
    {
        return mShrine.CheckHeroAlreadyFight(objectID);
    }

    public bool CheckHeroAlreadyDefence(EFObjectID objectID)
    {
        return mShrine.CheckHeroAlreadyDefence(objectID);
    }

    /// <summary>
    /// Counts non-ID_None attack entries and compares them with m_HeroFightMax for the shrine's
    /// current level. For example, 2 hired with a maximum of 2 returns true.
    /// </summary>
    public bool CheckOverMaxFightHero()
    {
        int count = 0;

        foreach (EFObjectID each in mShrine.mSlotAttackHero)
        {
            if (each != EFObjectID.ID_None)
            {
                count++;
            }
        }

        BuildingPredefinedData preData = EFUtility.GetBuildingPredefinedData();
        ShrineUpgradePredefinedData upgradeData =
            preData.GetUpgradeData(mShrine.objectID, mShrine.level) as ShrineUpgradePredefinedData;

        int maxFightCount = (int)upgradeData.m_HeroFightMax;

        if (count >= maxFightCount)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts non-ID_None defence entries and compares them with m_HeroFightMax for the shrine's
    /// current level.
    /// </summary>
    public bool CheckOverMaxDefenceHero()
    {
        int count = 0;

        foreach (EFObjectID each in mShrine.mSlotDefenceHero)
        {
            if (each != EFObjectID.ID_None)
            {
                count++;
            }
        }

        BuildingPredefinedData preData = EFUtility.GetBuildingPredefinedData();
        ShrineUpgradePredefinedData upgradeData =
            preData.GetUpgradeData(mShrine.objectID, mShrine.level) as ShrineUpgradePredefinedData;

        int maxFightCount = (int)upgradeData.m_HeroFightMax;

        if (count >= maxFightCount)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// After the shrine records the defender, the whole hero UI closes.
    /// </summary>
    public void HireDefence(EFObjectID objectID)
    {
        mDefaultObjectID = objectID;
        mShrine.Defence(objectID);
        OnCloseClick();
    }

    public bool HireAttack(EFObjectID objectID)
    {
        mDefaultObjectID = objectID;
        if (!mShrine.HireAttack(objectID))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// After the shrine change, every existing icon refreshes its status so the roster shows the
    /// hero as free. Destroyed icons compare equal to null and are skipped.
    /// </summary>
    public void FireDefence(EFObjectID objectID)
    {
        mShrine.FireDefence(objectID);
        for (int i = 0; i < mHeroIcons.Count; i++)
        {
            if (mHeroIcons[i]!=null)
            {
                mHeroIcons[i].ChangeStatus();
            }

        }
    }

    public void FireAttack(EFObjectID objectID)
    {
        mShrine.FireAttack(objectID);
        for (int i = 0; i < mHeroIcons.Count; i++)
        {
            if (mHeroIcons[i]!=null)
            {
                mHeroIcons[i].ChangeStatus();
            }
           
        }
    }

    public void CancelDefence(EFObjectID objectID)
    {
        mShrine.CancelDefence(objectID);
    }

    /// <summary>
    /// The this check uses Unity's bool conversion, which is false once the object is destroyed.
    /// Only the first matching index in each list is refreshed, and only when the shrine has a
    /// state for the hero.
    /// </summary>
    public void HireComplete(EFObjectID objectID)
    {
        if (this && gameObject.activeSelf)
        {
            int index = 0;
            bool find = false;
            for (int i = 0; i < mShrine.mSlotDefenceHero.Count; ++i)
            {
                if (mShrine.mSlotDefenceHero[i] == objectID)
                {
                    index = i;
                    find = true;
                    break;
                }
            }
            if (find)
            {
                HeroState state = null;
                if (mShrine.heroStateDict.TryGetValue(objectID, out state))
                {
                    mHeroDefenceSlots[index].Init(this, objectID, state);
                }
            }
            index = 0;
            find = false;
            for (int i = 0; i < mShrine.mSlotAttackHero.Count; ++i)
            {
                if (mShrine.mSlotAttackHero[i] == objectID)
                {
                    index = i;
                    find = true;
                    break;
                }
            }
            if (find)
            {
                HeroState state = null;
                if (mShrine.heroStateDict.TryGetValue(objectID, out state))
                {
                    mHeroAttackSlots[index].Init(this, objectID, state, true);
                }
            }
        }
    }

    /// <summary>
    /// A slot is cleared only when the hero is no longer in the shrine's list. Every slot widget
    /// still showing that hero is then reset to empty with a fresh HeroState.
    /// </summary>
    public void FireComplete(EFObjectID objectID)
    {
        if (gameObject.activeSelf)
        {
            bool find = false;
            for (int i = 0; i < mShrine.mSlotDefenceHero.Count; ++i)
            {
                if (mShrine.mSlotDefenceHero[i] == objectID)
                {
                    find = true;
                    break;
                }
            }
            if (!find)
            {
                for (int i = 0; i < mHeroDefenceSlots.Count; ++i)
                {
                    if (mHeroDefenceSlots[i].mObjectID == objectID)
                    {
                        mHeroDefenceSlots[i].Init(this, EFObjectID.ID_None, new HeroState());
                    }
                }
            }
            find = false;
            for (int i = 0; i < mShrine.mSlotAttackHero.Count; ++i)
            {
                if (mShrine.mSlotAttackHero[i] == objectID)
                {
                    find = true;
                    break;
                }
            }
            if (!find)
            {
                for (int i = 0; i < mHeroAttackSlots.Count; ++i)
                {
                    if (mHeroAttackSlots[i].mObjectID == objectID)
                    {
                        mHeroAttackSlots[i].Init(this, EFObjectID.ID_None, new HeroState(), true);
                    }
                }
            }
        }
    }

    #endregion

    #region HeroAnim

    /// <summary>
    /// Does nothing when the transform is null or has no AnimControl beneath it.
    /// </summary>
    private void SetHeroAnim(Transform tran, AnimationType type)
    {
        AnimControl animControl = null;
        if (null != tran)
        {
            animControl = tran.GetComponentInChildren<AnimControl>();
        }

        if (null != animControl)
        {
            animControl.ActionChange(type);
        }
    }
    #endregion

    #region dark/equip	

    /// <summary>
    /// Switches the detail view to another hero. mHeroTrans must exist here, because its object is
    /// destroyed without a null check. The label type is reset so SelectEquipLabel creates the new
    /// model.
    /// </summary>
    public void ReinitHero(EFObjectID heroID)
    {
        infoUI.UpdateSceneHero();
        mCurObjectID = heroID;
        Destroy(mHeroTrans.gameObject);
        mHeroTrans = null;
        mSubLabelType = SubLabelType.None;

        SelectEquipLabel();

        mCurSkillID = EFUtility.GetHeroPreData().GetData(mCurObjectID).skillID;

        titleLbl.text = COCLocalization.L.GetString(mCurObjectID.ToString().Replace("HID_", "HM_"));
        skill1Icon.spriteName = "V2-Skill-" + mCurSkillID.ToString();

        InitExp(mCurObjectID);
        infoUI.Init(mCurObjectID, mHeroTrans, this);
    }

    void SelectEquipLabel()
    {
        // Already on the equip tab, so the model and bag target are left as they are.
        if (mSubLabelType == SubLabelType.Equip)
        {
            return;
        }
        InitLabel(true);

        hero3dRoot.localEulerAngles = Vector3.zero;

        if (mHeroTrans == null)
        {
            // A model is spawned only when none exists. It is placed under hero3dRoot at the
            // origin, turned 160 degrees about the vertical axis, and set to idle.
            mHeroTrans = EFCamera.instance.activeSceneManager.OnCreate(mCurObjectID, 1);
            mHeroTrans.parent = hero3dRoot;
            mHeroTrans.localPosition = Vector3.zero;
            mHeroTrans.localScale = Vector3.one;
            mHeroTrans.localEulerAngles = new Vector3(0f, 160f, 0f);
            SetHeroAnim(mHeroTrans, AnimationType.Idle);
            Hero hero = mHeroTrans.GetComponent<Hero>();
            if (hero != null)
            {
                hero.PutOnUI();
            }
        }
        if (null != mBag)
        {
            // The bag's rotate control is pointed at the current model so dragging turns it.
            mBag.rotateTarget.target = mHeroTrans;
        }
        if (evtHeroTabClick != null)
            evtHeroTabClick(0);
        mSubLabelType = SubLabelType.Equip;
    }

    void InitLabel(bool equip)
    {
    }

    /// <summary>
    /// Destroys the model and asks the bag to upload moved items; it is used before every view
    /// change or close.
    /// </summary>
    void ClearHeroTrans()
    {
        if (mHeroTrans != null)
        {
            Destroy(mHeroTrans.gameObject);
            mHeroTrans = null;
        }
        if (null != mBag)
        {
            mBag.uploadMovedItems();
        }
    }
    #endregion

    #region mHeroTrans exp

    /// <summary>
    /// If the hero has no HeroData, the labels keep their previous values. The bar fills as current
    /// exp over the next-level requirement: 50 of 200 gives 0.25.
    /// </summary>
    private void InitExp(EFObjectID objectID)
    {
        HeroData data = null;
        if (XCPlayerManager.instance.Player.heroDict.TryGetValue(objectID, out data))
        {
            mCurHeroLevel = data.level;
            // 等级文字
            levelLbl.text = mCurHeroLevel.ToString();

            // 进度
            expCurLbl.text = data.exp.ToString();
            int level = EFUtility.CalcHeroExp(data.level);
            expNeedLbl.text = level.ToString();
            expProgress.fillAmount = (float)data.exp / level;
        }
    }

    /// <summary>
    /// Only entries whose attribute is exp are summed. Nothing happens unless the hero has data and
    /// a shrine state.
    /// </summary>
    public void AddExp(List<BenefitConfig> list)
    {
        HeroData data = null;
        if (!XCPlayerManager.instance.Player.heroDict.TryGetValue(mCurObjectID, out data))
        {
            return;
        }

        HeroState state = null;
        if (mShrine == null || !mShrine.heroStateDict.TryGetValue(mCurObjectID, out state))
        {
            return;
        }

        Hero hero = null;
        mShrine.heroDict.TryGetValue(mCurObjectID, out hero);

        // 动画
        AnimControl animControl = null;
        if (null != mHeroTrans)
        {
            animControl = mHeroTrans.GetComponentInChildren<AnimControl>();
        }

        // 经验
        float addExp = 0f;
        foreach (BenefitConfig each in list)
        {
            if (each.att != EConfig.Attrs.exp)
            {
                continue;
            }
            addExp += each.val;
        }

        if (addExp > 0)
        {
            data.exp += (int)addExp;
            int exp = EFUtility.CalcHeroExp(data.level);
            // The loop repeats while exp covers the requirement, so a large gain can give several
            // levels. Each pass subtracts the requirement of the level just left: 230 exp against
            // 200 needed becomes level+1 with 30 exp.
            while (data.exp >= exp)
            {
                HeroBasePredefinedData heroPreData = EFUtility.GetHeroPreData().GetData(mCurObjectID);
                // The level is clamped at the hero's maximum from the predefined data.
                data.level++;
                if( data.level > heroPreData.heroMaxLevel )
                {
                    data.level = heroPreData.heroMaxLevel;
                }
                HeroUpgradePredefinedData upgradePreData = heroPreData.GetUpgradeData(data.starValue);
                // The HP ratio is kept across the level-up: 300/400 at 0.75 with a new total of
                // 500 gives 375.
                float hpPercent = (float)state.curHp / state.totalHp;
                state.totalHp = upgradePreData.GetHP(data.level);
                state.curHp = Mathf.RoundToInt(state.totalHp * hpPercent);
                state.recoverPercent = 1f / upgradePreData.GetRecover(data.level);

                if (hero != null)
                {
                    hero.UpdateLevel();
                }
                if (animControl != null)
                {
                    animControl.ActionChange(AnimationType.LevelUp);
                }
                infoUI.Init(mCurObjectID, mHeroTrans, this);

                // 升级事件
                data.exp -= exp;
                exp = EFUtility.CalcHeroExp(data.level);

                // 达到指定级数
                AchievementPreData.UpdateAchievementMax((int)EFAchievementID.HERO_LEVEL, data.level);
            }
            // The dirty flag and the refreshed labels are applied once, after all level-ups.
            data.IsDirty = true;
            InitExp(mCurObjectID);
        }
    }
    #endregion


}
