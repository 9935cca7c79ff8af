/*
 * Fills a building-information popup in two modes: a plain info view opened by Init and an upgrade
 * preview opened by InitUpgradeUI. Both entry points open the panel, set the title, spawn a
 * stripped copy of the building's scene view as an icon and reset the layout. They then switch on
 * the object ID to a per-type initializer that adds attribute bars, troop or unlock cards, or
 * defence text. Every bar goes through the Create*AttriBar helpers, which look up icons in the
 * dictionary built in Awake and record each bar so OnClose can destroy it along with the cards and
 * the icon. The upgrade view also stores the caller and a town-level flag, which OnUpgradeClick
 * uses to either forward the upgrade or show a level-limit tip.
 */
using COCLocalization;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingInfoUI : CocUIBase
{    
    /// <summary>
    /// Y local position that InitLargeBackground gives the intro label when only the attribute area
    /// is shown.
    /// </summary>
    const float cFullBGTipHeight = -60;
    /// <summary>
    /// Y local position used by InitSeperateBackground, which moves the intro lower to leave room
    /// for an extra title and a card area.
    /// </summary>
    const float cSeperateBGTipHeight = -180;
    #region 模式枚举
    /// <summary>
    /// Passed to every per-type initializer: Normal fills current values, Upgrade fills
    /// current/next/max comparisons.
    /// </summary>
    enum InfoMode
    {
        Normal,
        Upgrade,
    }
    #endregion

    /// <summary>
    /// Inspector entries pairing each SpriteType with the sprite name and scale for attribute bar
    /// icons; Awake copies them into spriteDict.
    /// </summary>
    [SerializeField] public SpriteConfig[] spriteConfig;

    #region Inspector数据
    [SerializeField] public UILabel m_Title;
    [SerializeField] public UILabel m_Intro;
    [SerializeField] public UILabel m_ExTitle;
    [SerializeField] public UIGrid m_TroopCardsGrid;
    [SerializeField] public UICenterGrid m_TroopCardsGridCenter;
    [SerializeField] public UIDraggablePanel m_TroopCardsRootPanel;
    [SerializeField] public SoldierCard_Camp m_SoldierCardPrefab;
    /// <summary>
    /// Soldier cards created by the camp, castle, temple and barracks initializers; OnClose
    /// destroys and clears them.
    /// </summary>
    List<SoldierCard_Camp> mSoldierCards = new List<SoldierCard_Camp>();
    [SerializeField] public BuildingInfoAttriBar m_AttrBarPrefab;
    [SerializeField] public UnlockBuildingCard m_UnlockBuildingCardPrefab;
    [SerializeField] public Transform m_AttrDataParent;
    [SerializeField] public Transform m_BuildingIconRoot;
    /// <summary>
    /// Cards for building types whose allowed count grows on a town-center upgrade; OnClose
    /// destroys and clears them.
    /// </summary>
    List<UnlockBuildingCard> mUnlockBuildingCards = new List<UnlockBuildingCard>();
    [SerializeField] public UILabel m_DefenceAttrNames;
    [SerializeField] public UILabel m_DefenceAttrValues;
    [SerializeField] public GameObject m_UpgradeRoot;
    [SerializeField] public GameObject m_UpgradeRootAdv;
    [SerializeField] public UILabel m_UpgradeTime;
    [SerializeField] public UILabel m_UpgradeResourceCount;
    [SerializeField] public UISprite m_UpgradeResourceIcon;
    [SerializeField] public UISprite m_UpgradeBtnBackground;
    #endregion

    #region 非Inspector数据
    /// <summary>
    /// Icon instance returned by CreateBuildingIcon; OnClose destroys it.
    /// </summary>
    Transform mBuildingIconView;
    /// <summary>
    /// Every attribute bar registered through AdjustAttriBar, so OnClose can destroy them all.
    /// </summary>
    List<BuildingInfoAttriBar> mAttriBar = new List<BuildingInfoAttriBar>();
    bool mEnoughResource = false;
    /// <summary>
    /// Set by InitUpgradeUI; when false, OnUpgradeClick shows a tip instead of upgrading any
    /// non-decoration. It is cleared again after an upgrade is forwarded.
    /// </summary>
    bool mEnoughTownCenterLevel = false;
    /// <summary>
    /// Object that opened the upgrade view; OnUpgradeClick calls its OnUpgrade.
    /// </summary>
    BOUpgrade mUpgradeManager;
    /// <summary>
    /// Building currently shown; OnUpgradeClick, the trap branch of InitDefence and InitDecoration
    /// read it instead of their parameter.
    /// </summary>
    EFBuilding mBuilding;
    /// <summary>
    /// A SpriteType with no entry here makes every Create*AttriBar overload return without creating
    /// a bar.
    /// </summary>
    Dictionary<SpriteType, SpriteConfig> spriteDict;
    #endregion

    #region 系统回调
    /// <summary>
    /// Builds spriteDict from spriteConfig. When two entries share a type, the first one is kept
    /// and each later one logs an error and is skipped, so Add never meets a duplicate key.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        spriteDict = new Dictionary<SpriteType, SpriteConfig>();
        foreach (var config in spriteConfig)
        {
            if (spriteDict.ContainsKey(config.type))
            {
                Debug.LogError("key值重复");
                continue;
            }
            spriteDict.Add(config.type, config);
        }
    }
    #endregion

    #region UI公开接口
    /// <summary>
    /// 初始化界面
    /// </summary>
    public void Init(EFBuilding building)
    {
        // Entry point of the normal info view: the panel is opened before it is filled, and the
        // building is stored for the handlers that read mBuilding.
        Open(true);
        mBuilding = building;

        // Traps get their own title: an inactive trap (effective false) gets the localized invalid
        // marker in parentheses. No HP bar is made in this branch.
        var trapIns = building as TrapBase;

        //释放特殊陷阱显示未激A活
        if(trapIns != null)
        {
            if(trapIns.effective)
            {
                m_Title.text = COCLocalization.L.GetString(building.name);
                
            }
            else
            {
                m_Title.text = COCLocalization.L.GetString(building.name) + "(" + COCLocalization.L.IBI_INVALID + ")";
            }
        }  
        //装饰物需做特殊处理
        else if(mBuilding is EFDecoration)
        {
            //仅显示等级
            if (mBuilding.objectID == EFObjectID.DID_Build01 || mBuilding.objectID == EFObjectID.DID_Build03)
            {
                // Only the two decoration IDs that InitDecoration handles show a level in the
                // title; other decorations show just the localized name.
                m_Title.text = COCLocalization.L.GetString(building.name) + " (" + COCLocalization.L.IBI_LEVEL + " " + building.level + ")";
            }
            else
                m_Title.text = COCLocalization.L.GetString(building.name);
        }
        else
        {
            // Any other building shows its name and level, e.g. "Name (Level 5)" using the
            // localized level word. Its first attribute bar is HP, current over total.
            m_Title.text = COCLocalization.L.GetString(building.name) + " (" + COCLocalization.L.IBI_LEVEL + " " + building.level + ")";
            CreateAttriBar(SpriteType.HP, COCLocalization.L.IBI_HP, building.curHP, building.totalHP);
        }
        // The icon uses the current level here, whereas InitUpgradeUI builds it at the next level.
        mBuildingIconView = CreateBuildingIcon(building.objectID, building.level, m_BuildingIconRoot);
        m_Intro.gameObject.SetActive(true);
        // The intro text is looked up under the key "INTRO_" followed by the enum name of the
        // object ID.
        m_Intro.text = COCLocalization.L.GetString("INTRO_" + building.objectID);
        // Resets to the single-area layout and hides the extra title and both upgrade roots; a
        // per-type initializer may then switch to the separate layout through
        // InitSeperateBackground.
        InitLargeBackground();
        m_ExTitle.gameObject.SetActive(false);
        m_UpgradeRoot.SetActive(false);
        m_UpgradeRootAdv.SetActive(false);
        // IDs with no case here keep only the title, HP bar, icon and intro. BID_Barracks has a
        // case only in the upgrade switch of InitUpgradeUI.
        switch (building.objectID)
        {
            case EFObjectID.BID_TownCenter:
                InitTownCenter(building as TownCenter, InfoMode.Normal);
                break;
            case EFObjectID.BID_MilitaryCamp:
                InitMilitaryCamp(building as MilitaryCamp, InfoMode.Normal);
                break;
            case EFObjectID.BID_GoldMine:
            case EFObjectID.BID_Farm:
                InitResourceCollector(building as ResourceCollector, InfoMode.Normal);
                break;
            case EFObjectID.BID_GoldStorage:
            case EFObjectID.BID_Barn:
                InitResourceGarage(building as ResourceGarage, InfoMode.Normal);
                break;
            case EFObjectID.BID_ArcherTower:
            case EFObjectID.BID_FireBombard:
            case EFObjectID.BID_IceTower:
            case EFObjectID.BID_RocketDefence:
            case EFObjectID.BID_VulcanStatue:
            case EFObjectID.BID_JupiterStatue:
            case EFObjectID.BID_BallistaTower:
            case EFObjectID.BID_AntiAirTower:
            case EFObjectID.BID_BombTower:
            // InitDefence reads attackComponent from its argument, so each ID routed here, traps
            // included, is expected to be a Defence instance.
            case EFObjectID.TID_Trapper:
            case EFObjectID.TID_Bomb:
            case EFObjectID.TID_BigBomb:
            case EFObjectID.TID_GoldenBomb:
            case EFObjectID.TID_FireworkBomb:
            case EFObjectID.TID_GFireworkBomb:
                InitDefence(building as Defence, InfoMode.Normal);
                break;
            case EFObjectID.BID_EmpireCastle:
                InitEmpireCastle(building as EmpireCastle, InfoMode.Normal);
                break;
            case EFObjectID.DID_Build01:
            case EFObjectID.DID_Build03:
                InitDecoration(building as EFDecoration, InfoMode.Normal);
                break;
            case EFObjectID.BID_Temple:
                InitTemple(building as Temple, InfoMode.Normal);
                break;
        }       
    }
    #endregion

    #region UI信息填充
    void OnCloseClick()
    {
        Close();
    }

    /// <summary>
    /// For non-decorations whose flag is false, this looks up the town-center level required by the
    /// upgrade data at the building's current level, pushes a formatted tip and leaves the panel
    /// open. Decorations skip this check.
    /// </summary>
    void OnUpgradeClick()
    {
        if (!(mBuilding is EFDecoration))
        {
            if (mEnoughTownCenterLevel == false)
            {
                int requireTownLevel = (int)EFUtility.GetBuildingPredefinedData().GetUpgradeData(mBuilding.objectID, mBuilding.level).townCenterLevel;
                EFGlobal.instance.popupTips.PushTipDefault(string.Format(L.IST_LEVELLIMIT, requireTownLevel));
                return;
            }
        }

        // After the upgrade is forwarded, the flag is cleared and the panel closes; the next
        // InitUpgradeUI call sets the flag and caller again.
        mUpgradeManager.OnUpgrade();
        mEnoughTownCenterLevel = false;
        // UPDATE UI
        OnCloseClick();
    }

    /// <summary>
    /// Removes everything Init or InitUpgradeUI created: the icon, soldier cards, attribute bars
    /// and unlock cards, clearing each list so the next opening starts empty. Soldier cards are
    /// deactivated first because Destroy only takes effect at the end of the frame, and this hides
    /// them from the grid at once.
    /// </summary>
    protected override void OnClose()
    {
        if (mBuildingIconView != null) UnityEngine.Object.Destroy(mBuildingIconView.gameObject);
        foreach (var its in mSoldierCards)
        {
            GameObject its_GO = its.gameObject;
            its_GO.SetActive(false);
            UnityEngine.Object.Destroy(its_GO);
        }
        mSoldierCards.Clear();
        foreach (var its in mAttriBar)
        {
            UnityEngine.Object.Destroy(its.gameObject);
        }
        mAttriBar.Clear();
        foreach (var its in mUnlockBuildingCards)
        {
            UnityEngine.Object.Destroy(its.gameObject);
        }
        mUnlockBuildingCards.Clear();
    }

    /// <summary>
    /// Normal mode shows two storage bars, gold and food, each with the amount stored now against
    /// the maximum.
    /// </summary>
    void InitTownCenter(TownCenter building, InfoMode mode)
    {
        switch (mode)
        {
            case InfoMode.Normal:
                CreateAttriBar(SpriteType.GoldCap, L.IBI_StorageCapacity, building.curStoredGold, building.maxStoredGold);
                CreateAttriBar(SpriteType.FoodCap, L.IBI_StorageCapacity, building.curStoredFood, building.maxStoredFood);
                break;
            case InfoMode.Upgrade:
                {
                    // Compares the allowed count of each building type at the current town level
                    // with the level below, indexing allowCount by level. Example: allowCount[4] =
                    // 2 and allowCount[5] = 3 at level 5 gives a card reading "X1"; if
                    // allowCount[4] were 0, the card shows the new-unlock text instead.
                    TownCenterLevelPreData townCenterPre = EFUtility.GetTownCenterLevelPreData();
                    int curLv = building.level;
                    int prevLv = curLv - 1;
                    Transform gridRoot = m_TroopCardsGridCenter.transform;
                    // The drag panel is taken from the center grid's parent, so these cards scroll
                    // with that panel and not with m_TroopCardsRootPanel.
                    UIDraggablePanel draggablePanel = gridRoot.parent.GetComponent<UIDraggablePanel>();
                    foreach (BuildingCountPreData buildingPre in townCenterPre.buildingCountPreData)
                    {
                        int countChange = buildingPre.allowCount[curLv] - buildingPre.allowCount[prevLv];
                        if (countChange > 0)
                        {
                            UnlockBuildingCard card = CocUIUtility.CreateInstance<UnlockBuildingCard>(m_UnlockBuildingCardPrefab, gridRoot);
                            card.Init(buildingPre.objectID, buildingPre.allowCount[prevLv] == 0 ? L.IBI_NEWUNLOCKBUILDING : ("X" + countChange));
                            CocUIUtility.SetDraggablePanel(card, draggablePanel);
                            mUnlockBuildingCards.Add(card);
                        }
                    }
                    // The grid is repositioned once after all cards are added. The separate layout
                    // with the unlock title is then used, and the intro is hidden to make room.
                    m_TroopCardsGridCenter.Reposition();
                    InitSeperateBackground(L.IBI_EXT_UPG_TOWNCENTER);
                    m_Intro.gameObject.SetActive(false);
                    TownCenterUpgradePredefinedData current, next, max;
                    // Gold and food storage bars then compare capacity at the current level, the
                    // next level and the highest level.
                    GetUpgradeData<TownCenterUpgradePredefinedData>(building.objectID, building.level, out current, out next, out max);
                    CreateUpgradeAttriBar(SpriteType.GoldCap, L.IBI_StorageCapacity, current.maxStoredGold, next.maxStoredGold, max.maxStoredGold);
                    CreateUpgradeAttriBar(SpriteType.FoodCap, L.IBI_StorageCapacity, current.maxStoredFood, next.maxStoredFood, max.maxStoredFood);
                }
                break;
        }
    }

    /// <summary>
    /// Normal mode picks the army source from the active scene. In the player's own base it uses
    /// the army trainer's capacities and the stored army list. In a friend's scene it merges the
    /// troops of all visible camps. Any other scene returns without adding bars or cards.
    /// </summary>
    void InitMilitaryCamp(MilitaryCamp building, InfoMode mode)
    {
        switch (mode)
        {
            case InfoMode.Normal:
                {
                    var sceneMgr = EFCamera.instance.activeSceneManager;
                    int totalPopulation = 0;
                    int maxPopulation = 0;
                    IEnumerable<ArmyData> listToIterate;
                    if (sceneMgr is XCBuildSceneManager)
                    {
                        totalPopulation = EFGameManager.instance.armyTrain.GetCurStorageCapacity();
                        maxPopulation = EFGameManager.instance.armyTrain.GetMaxStorageCapacity();
                        listToIterate = XCPlayerManager.instance.mArmyData.storageList;
                    }
                    else if (sceneMgr is XCFriendSceneManager)
                    {
                        // Merges entries by avatar id: the first occurrence adds a new ArmyData
                        // built from it, and later ones add to its num. Example: camp A holds 3 of
                        // avatar 7 and camp B holds 2, giving one entry with num 5.
                        Dictionary<int, ArmyData> combinedList = new Dictionary<int, ArmyData>();
                        foreach (var camp in sceneMgr.militaryCampList)
                        {
                            maxPopulation += camp.housingSpace;
                            ArmyData camp_data;
                            foreach (var its in camp.militaryList)
                            {
                                if (combinedList.TryGetValue(its.avatar_id, out camp_data))
                                {
                                    camp_data.num += its.num;
                                }
                                else
                                {
                                    combinedList.Add(its.avatar_id, new ArmyData(its));
                                }
                            }
                        }
                        listToIterate = combinedList.Values;
                        AvatarPredefinedData avata_pre = EFUtility.GetAvatarPredefinedData();
                        foreach (var its in listToIterate)
                        {
                            // Population here is housing space per unit times count; e.g. 5 units
                            // of housing space 2 add 10.
                            totalPopulation += avata_pre.GetData((EFObjectID)its.avatar_id).housingSpace * its.num;
                        }
                    }
                    else
                    {
                        return;
                    }
                    CreateAttriBar(SpriteType.TotalSpace, L.IBI_TOTALTROOPSPACE, totalPopulation, maxPopulation);
                    // Soldier levels come from the player in the own base and from the opponent in
                    // any other scene that reaches here.
                    PlayerData displayFor = sceneMgr is XCBuildSceneManager ? XCPlayerManager.instance.Player : XCPlayerManager.instance.Opponent;
                    Transform gridRoot = m_TroopCardsGrid.transform;

                    foreach (var its in listToIterate)
                    {
                        EFObjectID soldierID = (EFObjectID)its.avatar_id;
                        SoldierCard_Camp card = CocUIUtility.CreateInstance<SoldierCard_Camp>(m_SoldierCardPrefab, gridRoot);
                        string cardTitle = EFUtility.GetAvatarPredefinedData().GetData(soldierID).name;
                        card.Init(its.num, displayFor.GetSoldierLevel(soldierID), cardTitle);
                        CocUIUtility.SetDraggablePanel(card, m_TroopCardsRootPanel);
                        mSoldierCards.Add(card);
                    }
                    m_TroopCardsGrid.Reposition();
                    InitSeperateBackground(L.IBI_EXT_MILITARYCAMP);
                }
                break;
            // Upgrade mode shows only the housing-space comparison for current, next and highest
            // level.
            case InfoMode.Upgrade:
                {
                    MilitaryCampUpgradePredefinedData current, next, max;
                    GetUpgradeData<MilitaryCampUpgradePredefinedData>(building.objectID, building.level, out current, out next, out max);
                    CreateUpgradeAttriBar(SpriteType.TotalSpace, L.IBI_TOTALTROOPSPACE, current.housingSpace, next.housingSpace, max.housingSpace);
                }
                break;
        }
    }

    /// <summary>
    /// Gold or food picks the cap and rate icons. Any other resource leaves SpriteType.None, and
    /// those bars appear only if spriteDict has a None entry.
    /// </summary>
    void InitResourceCollector(ResourceCollector building, InfoMode mode)
    {
        SpriteType capType = SpriteType.None;
        SpriteType rateType = SpriteType.None;
        switch(building.collectResource)
        {
            case Resource.RESOURCE_Gold: capType = SpriteType.GoldCap; rateType = SpriteType.GoldProRate; break;
            case Resource.RESOURCE_Food: capType = SpriteType.FoodCap; rateType = SpriteType.FoodProRate; break;
        }
        // The ambush buildings found in the active scene; their ambush volumes feed the
        // troop-space bar in both modes.
        List<EFObject> ambushList = EFCamera.instance.activeSceneManager.GetEFObjects(AmbsysBattle.GetAmbushBuildings());
        BuildingPredefinedData buildingPre = EFUtility.GetBuildingPredefinedData();
        // Displayed production rates are multiplied by productionScale and rounded; e.g. 1000 per
        // hour with a factor of 1.5 shows 1500.
        float factor = building.productionScale;
        switch (mode)
        {
            case InfoMode.Normal:
                {
                    CreateAttriBar(capType, L.IBI_Capacity, building.curCapacity, building.totalCapacity);
                    CreateAttriBar(rateType, L.IBI_ProducationRate, Mathf.RoundToInt(building.productionRate * factor), Mathf.RoundToInt(building.productionRateMax * factor), L.IBI_PERHOUR);
                    // The maximum adds m_AmbVol from each ambush building's upgrade data at its
                    // level. The current value adds ambushCount times housing space, but only for
                    // buildings with ResourceCollectorData, a valid ambush type and a count above
                    // zero. Other buildings still count toward the maximum.
                    int curTroopSpace = 0;
                    float maxTroopSpace = 0;
                    AvatarPredefinedData avatarPre = EFUtility.GetAvatarPredefinedData();
                    foreach (var its in ambushList)
                    {
                        CollectorUpgradePredefinedData pre = buildingPre.GetUpgradeData(its.objectID, its.level) as CollectorUpgradePredefinedData;
                        maxTroopSpace += pre.m_AmbVol;

                        ResourceCollectorData data = (its as EFBuilding).BuildingData as ResourceCollectorData;
                        if (data == null) continue;
                        EFObjectID ambushType = (EFObjectID)data.ambushType;
                        if (!Ambsys.IsValidAmbushType(ambushType)) continue;
                        int ambushCount = data.ambushCount;
                        if (ambushCount == 0) continue;
                        curTroopSpace += ambushCount * avatarPre.GetData(ambushType).housingSpace;
                    }
                    CreateAttriBar(SpriteType.TotalSpace, L.AMB_CURRPOP, curTroopSpace, (int)maxTroopSpace);
                }
                break;
            case InfoMode.Upgrade:
                {
                    CollectorUpgradePredefinedData current, next, max;
                    GetUpgradeData<CollectorUpgradePredefinedData>(building.objectID, building.level, out current, out next, out max);
                    CreateUpgradeAttriBar(capType, L.IBI_Capacity, (int)current.resourceMax, (int)next.resourceMax, (int)max.resourceMax);
                    CreateUpgradeAttriBar(rateType, L.IBI_ProducationRate, Mathf.RoundToInt((int)current.resourcePerHour * factor), Mathf.RoundToInt((int)next.resourcePerHour * factor), Mathf.RoundToInt((int)max.resourcePerHour * factor), L.IBI_PERHOUR);
                    // This building contributes its current-level volume to the current total and
                    // its next-level volume to the upgraded total, while other buildings add the
                    // same value to both. Example: this one 10 becomes 15, others total 20, so 30
                    // becomes 35. The third value is AmbsysBattle.GetSpaceLimit.
                    float currentTroopCapacity = 0;
                    float upgradedTroopCapacity = 0;
                    foreach (var its in ambushList)
                    {
                        if (its == building)
                        {
                            currentTroopCapacity += current.m_AmbVol;
                            upgradedTroopCapacity += next.m_AmbVol;
                        }
                        else
                        {
                            CollectorUpgradePredefinedData pre = buildingPre.GetUpgradeData(its.objectID, its.level) as CollectorUpgradePredefinedData;
                            float temp = pre.m_AmbVol;
                            currentTroopCapacity += temp;
                            upgradedTroopCapacity += temp;
                        }
                    }
                    CreateUpgradeAttriBar(SpriteType.TotalSpace, L.AMB_CURRPOP, (int)currentTroopCapacity, (int)upgradedTroopCapacity, AmbsysBattle.GetSpaceLimit());
                }
                break;
        }
    }

    /// <summary>
    /// One storage bar: gold or food icon chosen from storageResource, current against total
    /// storage in Normal mode, and capacities at current, next and highest level in Upgrade mode.
    /// </summary>
    void InitResourceGarage(ResourceGarage building, InfoMode mode)
    {
        SpriteType type = SpriteType.None;
        switch(building.storageResource)
        {
            case Resource.RESOURCE_Gold:type = SpriteType.GoldCap;break;
            case Resource.RESOURCE_Food: type = SpriteType.FoodCap; break;
        }
        switch (mode)
        {
            case InfoMode.Normal:
                CreateAttriBar(type, L.IBI_StorageCapacity, building.curStorageCapacity, building.totalStorageCapacity);
                break;
            case InfoMode.Upgrade:
                {
                    StorageUpgradePredefinedData current, next, max;
                    GetUpgradeData<StorageUpgradePredefinedData>(building.objectID, building.level, out current, out next, out max);
                    CreateUpgradeAttriBar(type, L.IBI_StorageCapacity, current.maxStored, next.maxStored, max.maxStored);
                }
                break;
        }
    }

    /// <summary>
    /// Always uses the separate layout with no extra title, then fills two labels line by line:
    /// damage type, range, targets and favourite target. The Jupiter statue adds an ignore-armour
    /// note. When additionalEffect is above 1 the favourite target gets a multiplier, e.g. 3 gives
    /// "(Damage X3)".
    /// </summary>
    void InitDefence(Defence building, InfoMode mode)
    {
        AttackComponent attack = building.attackComponent;

        InitSeperateBackground(null);
        m_DefenceAttrNames.gameObject.SetActive(true);
        m_DefenceAttrValues.gameObject.SetActive(true);
        m_DefenceAttrNames.text = L.IBI_DAMAGETYPE + ":\n" + L.IBI_RANGE + ":\n" + L.IBI_TARGETS + ":\n" + L.IBI_FAVORITETARGET + ":";
        string addition = building.objectID == EFObjectID.BID_JupiterStatue ? "(" + L.IBI_IGNOREARMOR + ")" : string.Empty;
        m_DefenceAttrValues.text = CocUIUtility.ConvertDamageType(attack.damageType) + addition + "\n" +
                                   attack.range + L.IBI_RANGEUNIT + "\n" +
                                   CocUIUtility.ConvertTargetType(attack.targets) + "\n" +
                                   CocUIUtility.ConvertFavoriteTarget(attack.favoriteTarget) + (attack.additionalEffect > 1 ? "(" + L.ITT_DAMAGE + "X" + attack.additionalEffect + ")" : string.Empty);

        // The Trapper gets no damage bar; it gets a rearm-cost bar instead, read from mBuilding as
        // TrapBase.
        if (building.objectID != EFObjectID.TID_Trapper)
        {
            switch (mode)
            {
                case InfoMode.Normal:
                    // Uses the ratio overload, passing the rate that GetRate computes from damage
                    // and damageMax instead of a maximum.
                    CreateAttriBar(SpriteType.DamPerSec, L.IBI_DAMAGE, (int)attack.damage, BuildingInfoAttriBar.GetRate((int)attack.damage, (int)attack.damageMax));
                    // Bomb towers add a bar for their loaded resource, with a food or red icon and
                    // the loaded amount against the rRate from GetResourceCost. It is labelled
                    // not-filled when the amount is 0. With no resource type, a not-filled bar
                    // showing 0 of 0 appears under the damage icon.
                    if (building.objectID == EFObjectID.BID_BombTower)
                    {
                        var tower = building as BombTower;
                        SpriteType capType = SpriteType.FoodCap;
                        if (tower.mBTData.resourceType != Resource.RESOURCE_None)
                        {
                            if (tower.mBTData.resourceType == Resource.RESOURCE_Food)
                            {
                                capType = SpriteType.FoodCap;
                            }
                            else if (tower.mBTData.resourceType == Resource.RESOUECE_Red)
                            {
                                capType = SpriteType.RedCap;
                            }
                            int rMax, rRate;
                            tower.GetResourceCost(tower.mBTData.resourceType, out rMax, out rRate);
                            if (tower.mBTData.resourceNum == 0)
                            {
                                CreateAttriBar(capType, L.IBI_NotFill, tower.mBTData.resourceNum, rRate);
                            }
                            else
                            {
                                CreateAttriBar(capType, L.IBI_FILL, tower.mBTData.resourceNum, rRate);
                            }
                        }
                        else
                        {
                            CreateAttriBar(SpriteType.DamPerSec, L.IBI_NotFill, 0, 0);
                        }
                    }
                    break;
                case InfoMode.Upgrade:
                    // Upgrade mode hides the intro and compares attack values at current, next and
                    // highest level.
                    m_Intro.gameObject.SetActive(false);
                    DefenceUpgradePredefinedData current, next, max;
                    GetUpgradeData<DefenceUpgradePredefinedData>(building.objectID, building.level, out current, out next, out max);
                    CreateUpgradeAttriBar(SpriteType.DamPerSec, L.IBI_DAMAGE, current.attackValue, next.attackValue, max.attackValue);

                    if(building.objectID == EFObjectID.BID_BombTower)
                    {
                        // Bomb tower upgrade data is cast to its subtype to read the food load
                        // capacity for the extra comparison bar.
                        var currentpre = current as BombTowerUpgradePredefinedData;
                        var nextPre = next as BombTowerUpgradePredefinedData;
                        var maxPre = max as BombTowerUpgradePredefinedData;
                        CreateUpgradeAttriBar(SpriteType.FoodCap, L.IBI_FILL, (int)currentpre.m_LoadCapacityFood, (int)nextPre.m_LoadCapacityFood, (int)maxPre.m_LoadCapacityFood);
                    }
                    break;
            }
        }
        else
        {
            var trapIns = mBuilding as TrapBase;
            if (trapIns != null)
            {
                switch (mode)
                {
                    case InfoMode.Normal:
                        CreateAttriBar(SpriteType.RearmTrapCost, L.IBI_REARMCOST, trapIns.rearmCost, BuildingInfoAttriBar.GetRate(trapIns.rearmCost, trapIns.rearmCostMax));
                        break;
                    case InfoMode.Upgrade:
                        {
                            TrapUpgradePredefinedData current, next, max;
                            GetUpgradeData<TrapUpgradePredefinedData>(building.objectID, building.level, out current, out next, out max);
                            CreateUpgradeAttriBar(SpriteType.RearmTrapCost, L.IBI_REARMCOST, (int)current.rearmCost, (int)next.rearmCost, (int)max.rearmCost);
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Scans forward from index currentLevel + 1 for the first entry whose effect type matches and
    /// returns its maxValue as an int. It returns 0 when currentLevel is the last index or nothing
    /// matches. Example: length 5, currentLevel 1, first match at index 3 returns data[3]'s
    /// maxValue.
    /// </summary>
    int GetNextLevelValue(DecorationBinefitType effectType, DecorationUpgradePredefinedData[] data, int currentLevel)
    {
        int value = 0;
        if (currentLevel + 1 < data.Length)
        {
            for (int i = currentLevel + 1; i < data.Length; i++)
            {
                DecorationBinefit binefit = data[i].effect;
                if (binefit.effectType == effectType)
                {
                    value = (int)binefit.maxValue;
                    return value;
                }
            }
        }
        return value;
    }

    /// <summary>
    /// Scans backward from the last entry down to currentLevel inclusive, so it returns the
    /// maxValue of the highest-index matching entry, or 0 if none matches.
    /// </summary>
    int GetMaxLevelValue(DecorationBinefitType effectType, DecorationUpgradePredefinedData[] data, int currentLevel)
    {
        int value = 0;
        if (currentLevel < data.Length)
        {
            for (int i = data.Length - 1; i >= currentLevel; i--)
            {
                DecorationBinefit binefit = data[i].effect;
                if (binefit.effectType == effectType)
                {
                    value = (int)binefit.maxValue;
                    return value;
                }
            }
        }
        return value;
    }

    /// <summary>
    /// Decoration levels start at 1 and upgradeData starts at 0, so level - 1 is the index, and
    /// levels outside 1..Length show no bar. The current value is leftResource from the stored
    /// SpcDecorationData. Only the AutoHero and AutoTrap effect types make a bar, both with the
    /// diamond icon.
    /// </summary>
    void InitDecoration(EFDecoration building, InfoMode mode)
    {
        DecorationBasePreData decorationPre = EFUtility.GetDecorationPreData().GetData(building.objectID);
        switch (mode)
        {
            case InfoMode.Normal:
                if (building.level <= decorationPre.upgradeData.Length && building.level > 0)
                {
                    DecorationBinefit binefit = decorationPre.upgradeData[building.level - 1].effect;
                    int curCapacity = (int)(mBuilding.BuildingData as SpcDecorationData).leftResource;
                    int maxCapacity = (int)binefit.maxValue;
                    if (binefit.effectType == DecorationBinefitType.AutoHero)
                    {
                        CreateAttriBar(SpriteType.Diamond, L.IBI_Capacity, curCapacity, maxCapacity);
                    }
                    else if (binefit.effectType == DecorationBinefitType.AutoTrap)
                    {
                        CreateAttriBar(SpriteType.Diamond, L.IBI_Capacity, curCapacity, maxCapacity);
                    }
                }
                break;
            case InfoMode.Upgrade:
                if (building.level <= decorationPre.upgradeData.Length && building.level > 0)
                {
                    DecorationBinefit binefit = decorationPre.upgradeData[building.level - 1].effect;
                    int curCapacity = (int)(mBuilding.BuildingData as SpcDecorationData).leftResource;
                    // The next and highest values come from scanning upgradeData for the same
                    // effect type, starting at the current index level - 1.
                    int upgradedCapacity = GetNextLevelValue(binefit.effectType,decorationPre.upgradeData,building.level - 1);
                    int maxCapacity = GetMaxLevelValue(binefit.effectType, decorationPre.upgradeData, building.level - 1);
                    if (binefit.effectType == DecorationBinefitType.AutoHero)
                    {
                        CreateUpgradeAttriBar(SpriteType.Diamond, L.IBI_Capacity, curCapacity, upgradedCapacity, maxCapacity);

                    }
                    else if (binefit.effectType == DecorationBinefitType.AutoTrap)
                    {
                        CreateUpgradeAttriBar(SpriteType.Diamond, L.IBI_Capacity, curCapacity, upgradedCapacity, maxCapacity);

                    }
                }
                break;
        }
    }

    /// <summary>
    /// Temple levels index the full upgrade array directly, and a level above the last index is
    /// clamped to it. Normal mode shows magic capacity at the current level against the highest
    /// level.
    /// </summary>
    void InitTemple(Temple building, InfoMode mode)
    {
        TempleUpgradePredefinedData[] lvPreData = (TempleUpgradePredefinedData[])EFUtility.GetBuildingPredefinedData().GetWholeUpgradeData(EFObjectID.BID_Temple);
        int curLv = building.level;
        int maxLv = lvPreData.Length - 1;
        if (curLv > maxLv)
        {
            curLv = maxLv;
        }
        TempleUpgradePredefinedData current = lvPreData[curLv];
        TempleUpgradePredefinedData max = lvPreData[maxLv];
        switch(mode)
        {
            case InfoMode.Normal:
                CreateAttriBar(SpriteType.TotalSpace, L.IBI_Capacity,(int)current.magicCapacity,(int)max.magicCapacity);
                break;
            case InfoMode.Upgrade:
                // The next level is clamped too, so at the highest level next equals max. A card,
                // with count and level 0 and the icon name as title, is made for each temple entry
                // whose templeLevel equals that next level.
                int nextLv = curLv + 1;
                if(nextLv> maxLv)
                {
                    nextLv = maxLv;
                }
                TempleUpgradePredefinedData next = lvPreData[nextLv];
                CreateUpgradeAttriBar(SpriteType.TotalSpace, L.IBI_Capacity, (int)current.magicCapacity, (int)next.magicCapacity, (int)max.magicCapacity);
                Transform gridRoot = m_TroopCardsGridCenter.transform;
                foreach (KeyValuePair<EFObjectID, TemplePre> its in EFUtility.GetTemplePreData().GetDict())
                {
                    TemplePre pre = its.Value;
                    if(nextLv == pre.templeLevel)
                    {
                        SoldierCard_Camp card = CocUIUtility.CreateInstance<SoldierCard_Camp>(m_SoldierCardPrefab, gridRoot);
                        card.Init(0, 0, pre.iconName);
                        CocUIUtility.SetDraggablePanel(card, m_TroopCardsRootPanel);
                        mSoldierCards.Add(card);
                    }
                }
                m_TroopCardsGridCenter.Reposition();
                InitSeperateBackground(L.IBI_EXT_UPG_BARRACK);
                m_Intro.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Normal mode shows housed troops against housing space, plus one card per stored military
    /// entry using that entry's own level. Upgrade mode compares housing space.
    /// </summary>
    void InitEmpireCastle(EmpireCastle building, InfoMode mode)
    {
        switch (mode)
        {
            case InfoMode.Normal:
                CreateAttriBar(SpriteType.TotalSpace, L.IBI_TOTALTROOPSPACE, building.curHoursed, building.housingSpace);
                Transform gridRoot = m_TroopCardsGrid.transform;

                foreach (var its in building.militaryList)
                {
                    EFObjectID soldierID = (EFObjectID)its.avatar_id;
                    SoldierCard_Camp card = CocUIUtility.CreateInstance<SoldierCard_Camp>(m_SoldierCardPrefab, gridRoot);
                    string cardTitle = EFUtility.GetAvatarPredefinedData().GetData(soldierID).name;
                    card.Init(its.num, its.level, cardTitle);
                    CocUIUtility.SetDraggablePanel(card, m_TroopCardsRootPanel);
                    mSoldierCards.Add(card);
                }
                m_TroopCardsGrid.Reposition();
                InitSeperateBackground(L.IBI_EXT_EMPIRECASTLE);
                break;
            case InfoMode.Upgrade:
                {
                    EmpireCastleUpgradePredefinedData current, next, max;
                    GetUpgradeData<EmpireCastleUpgradePredefinedData>(building.objectID, building.level, out current, out next, out max);
                    CreateUpgradeAttriBar(SpriteType.TotalSpace, L.IBI_TOTALTROOPSPACE, current.housingSpace, next.housingSpace, max.housingSpace);
                }
                break;
        }
    }

    /// <summary>
    /// Upgrade mode lists every shop avatar whose barrackLevel equals the building's level plus
    /// one, as cards with count and level 0.
    /// </summary>
    void InitBarracks(Barracks building, InfoMode mode)
    {
        switch (mode)
        {
            case InfoMode.Normal:

                break;
            case InfoMode.Upgrade:
                Transform gridRoot = m_TroopCardsGridCenter.transform;
                AvatarPredefinedData pre = EFUtility.GetAvatarPredefinedData();
                int nextBarrackLevel = building.level + 1;
                foreach(var itr in ShopItemDatabase.Data.m_Avatars)
                {
                    AvatarBasePredefinedData avatarPre = pre.GetData(itr);
                    if(nextBarrackLevel == avatarPre.barrackLevel)
                    {
                        SoldierCard_Camp card = CocUIUtility.CreateInstance<SoldierCard_Camp>(m_SoldierCardPrefab, gridRoot);
                        string cardTitle = avatarPre.name;
                        card.Init(0, 0, cardTitle);
                        CocUIUtility.SetDraggablePanel(card, m_TroopCardsRootPanel);
                        mSoldierCards.Add(card);
                    }
                }
                m_TroopCardsGridCenter.Reposition();
                InitSeperateBackground(L.IBI_EXT_UPG_BARRACK);
                m_Intro.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// All Create*AttriBar overloads follow one pattern: return when the type has no sprite entry,
    /// otherwise instantiate the bar under m_AttrDataParent with the configured sprite name and
    /// scale, then register it. This overload takes a precomputed progress ratio instead of a
    /// maximum.
    /// </summary>
    void CreateAttriBar(SpriteType type, string attrName, int currentValue, float progressRate)
    {
        SpriteConfig sprConfig;
        if (!spriteDict.TryGetValue(type, out sprConfig))
        {
            return;
        }
        
        BuildingInfoAttriBar attrBar = BuildingInfoAttriBar.CreateInstance(m_AttrBarPrefab, m_AttrDataParent, sprConfig.name, sprConfig.scale, attrName, currentValue, progressRate);
        AdjustAttriBar(attrBar);
    }

    /// <summary>
    /// Current-over-maximum variant.
    /// </summary>
    void CreateAttriBar(SpriteType type, string attrName, int currentValue, int maxValue)
    {
        SpriteConfig sprConfig;
        if (!spriteDict.TryGetValue(type, out sprConfig))
        {
            return;
        }

        BuildingInfoAttriBar attrBar = BuildingInfoAttriBar.CreateInstance(m_AttrBarPrefab, m_AttrDataParent, sprConfig.name, sprConfig.scale, attrName, currentValue, maxValue);
        AdjustAttriBar(attrBar);
    }

    /// <summary>
    /// Current-over-maximum variant with a suffix such as the per-hour unit.
    /// </summary>
    void CreateAttriBar(SpriteType type, string attrName, int currentValue, int maxValue, string surffix)
    {
        SpriteConfig sprConfig;
        if (!spriteDict.TryGetValue(type, out sprConfig))
        {
            return;
        }

        BuildingInfoAttriBar attrBar = BuildingInfoAttriBar.CreateInstance(m_AttrBarPrefab, m_AttrDataParent, sprConfig.name, sprConfig.scale, attrName, currentValue, maxValue, surffix);
        AdjustAttriBar(attrBar);
    }

    /// <summary>
    /// Upgrade variant comparing current, next and highest values.
    /// </summary>
    void CreateUpgradeAttriBar(SpriteType type, string attrName, int currentValue, int nextValue, int maxValue)
    {
        SpriteConfig sprConfig;
        if (!spriteDict.TryGetValue(type, out sprConfig))
        {
            return;
        }
        BuildingInfoAttriBar attrBar = BuildingInfoAttriBar.CreateUpgradeInstance(m_AttrBarPrefab, m_AttrDataParent, sprConfig.name, sprConfig.scale, attrName, currentValue, nextValue, maxValue);
        AdjustAttriBar(attrBar);
    }

    /// <summary>
    /// Upgrade variant with a suffix, used for production rates.
    /// </summary>
    void CreateUpgradeAttriBar(SpriteType type, string attrName, int currentValue, int nextValue, int maxValue, string surffix)
    {
        SpriteConfig sprConfig;
        if (!spriteDict.TryGetValue(type, out sprConfig))
        {
            return;
        }

        BuildingInfoAttriBar attrBar = BuildingInfoAttriBar.CreateUpgradeInstance(m_AttrBarPrefab, m_AttrDataParent, sprConfig.name, sprConfig.scale, attrName, currentValue, nextValue, maxValue,surffix);
        AdjustAttriBar(attrBar);
    }

    /// <summary>
    /// Single place where bars are recorded; OnClose relies on this list to destroy them.
    /// </summary>
    void AdjustAttriBar(BuildingInfoAttriBar attrBar)
    {
        mAttriBar.Add(attrBar);
    }

    /// <summary>
    /// Asks the active scene manager for a view of the building, places it at the parent's origin
    /// with unit scale and removes every direct child except BuildingRoot. It then centers the view
    /// on the BuildingBase renderer and destroys all colliders. The rally point also gets a raised
    /// render queue.
    /// </summary>
    public static Transform CreateBuildingIcon(EFObjectID id, int level, Transform parent)
    {
        Transform buildingView = EFCamera.instance.activeSceneManager.OnCreate(id, level);
        buildingView.parent = parent;
        buildingView.localPosition = Vector3.zero;
        buildingView.localScale = Vector3.one;
        // Remove unnessaray componetts
        Transform renderRoot = null;
        foreach (Transform childTransform in buildingView)
        {
            // Destroy is deferred to the end of the frame, so destroying children while iterating
            // over the transform does not disturb the loop.
            if (childTransform.name != "BuildingRoot")
            {
                UnityEngine.Object.Destroy(childTransform.gameObject);
            }
            else renderRoot = childTransform;
        }
        // The view must have a child named BuildingRoot; renderers and colliders are looked up
        // only under it.
        MeshRenderer[] allRenderer = renderRoot.GetComponentsInChildren<MeshRenderer>(true);
        foreach (MeshRenderer renderer in allRenderer)
        {
            if (renderer.name == "BuildingBase")
            {
                // Converts the base's bounds center into parent space, drops z and negates it, so
                // the base center lands on the icon root's origin in x and y. Example: a center at
                // (12, -4, 3) moves the view to (-12, 4, 0).
                Vector3 targetPos = parent.InverseTransformPoint(renderer.bounds.center);
                targetPos.z = 0;
                buildingView.localPosition = -targetPos;
                break;
            }
        }
        Collider[] allColliders = renderRoot.GetComponentsInChildren<Collider>(true);
        foreach (Collider collider in allColliders)
        {
            UnityEngine.Object.Destroy(collider);
        }

        if (id == EFObjectID.BID_RallyPoint)
        {
            foreach (var renderer in allRenderer)
            {
                // Queue 3000 is Unity's transparent range. Reading material gives each renderer
                // its own material instance.
                renderer.material.renderQueue = 3000;
            }
        }

        return buildingView;  
    }

    /// <summary>
    /// Single-area layout: intro moved to the higher position, defence labels hidden and the
    /// attribute grid flagged to reposition.
    /// </summary>
    void InitLargeBackground()
    {
        Vector3 p = m_Intro.cachedTransform.localPosition;
        p.y = cFullBGTipHeight;
        m_Intro.cachedTransform.localPosition = p;
        m_DefenceAttrNames.gameObject.SetActive(false);
        m_DefenceAttrValues.gameObject.SetActive(false);
        m_AttrDataParent.GetComponent<UICenterGrid>().repositionNow = true;

    }

    /// <summary>
    /// Separate layout: intro moved lower and defence labels hidden. A null title leaves the extra
    /// title as the caller set it, which is hidden at both entry points.
    /// </summary>
    void InitSeperateBackground(string exTitle)
    {
        Vector3 p = m_Intro.cachedTransform.localPosition;
        p.y = cSeperateBGTipHeight;
        m_Intro.cachedTransform.localPosition = p;
        m_DefenceAttrNames.gameObject.SetActive(false);
        m_DefenceAttrValues.gameObject.SetActive(false);
        if (exTitle != null)
        {
            m_ExTitle.gameObject.SetActive(true);
            m_ExTitle.text = exTitle;
        }
    }
    #endregion

    #region Helper
    /// <summary>
    /// Current data is at level and next data at level + 1. The maximum reuses next when next is
    /// the highest level, and fetches the highest level otherwise. Example: with a highest level of
    /// 5, level 4 reuses next, while level 2 fetches level 5. The as cast yields null when the data
    /// is not of type T.
    /// </summary>
    static void GetUpgradeData<T>(EFObjectID id, int level, out T currentData, out T nextData, out T maxData) where T : BuildingUpgradePredefinedData
    {
        var preData = EFUtility.GetBuildingPredefinedData();
        int maxLv = preData.GetMaxLevel(id);
        currentData = preData.GetUpgradeData(id, level) as T;
        nextData = preData.GetUpgradeData(id, level + 1) as T;
        maxData = maxLv == level + 1 ? nextData : preData.GetUpgradeData(id, maxLv) as T;

    }

    /// <summary>
    /// Same current/next/max lookup as GetUpgradeData, reading decoration data instead of building
    /// data.
    /// </summary>
    static void GetDecorationUpgradeData<T>(EFObjectID id, int level, out T currentData, out T nextData, out T maxData) where T : BuildingUpgradePredefinedData
    {
        var preData = EFUtility.GetDecorationPreData();
        int maxLv = preData.GetMaxLevel(id);
        currentData = preData.GetUpgradeData(id, level) as T;
        nextData = preData.GetUpgradeData(id, level + 1) as T;
        maxData = maxLv == level + 1 ? nextData : preData.GetUpgradeData(id, maxLv) as T;
    }

    /// <summary>
    /// Entry point of the upgrade preview. The title shows the next level, e.g. level 3 gives 4. HP
    /// is compared only for buildings that are neither decorations nor traps. Time and cost are
    /// read from the current level's data, and the icon is built at the next level.
    /// </summary>
    public void InitUpgradeUI(EFBuilding building, bool enoughResource, bool enoughTownCenterLevel, BOUpgrade caller)
    {
        Open(true);
        int upgradeLevel = building.level + 1;
        m_Title.text = string.Format(L.IBI_UPGRADETITLE, L.GetString(building.name), upgradeLevel);
        BuildingUpgradePredefinedData current, next, max;
        if (building is EFDecoration)
        {
            GetDecorationUpgradeData<BuildingUpgradePredefinedData>(building.objectID, building.level, out current, out next, out max);
        }
        else
        {
            GetUpgradeData<BuildingUpgradePredefinedData>(building.objectID, building.level, out current, out next, out max);
            var trapIns = building as TrapBase;

            //创建状态条时候如果是新陷阱不创建防御条
            if (trapIns == null)
            {
                CreateUpgradeAttriBar(SpriteType.HP, L.IBI_HP, current.hitPoints, next.hitPoints, max.hitPoints);
            }
        }
        mBuildingIconView = CreateBuildingIcon(building.objectID, upgradeLevel, m_BuildingIconRoot);
        m_Intro.gameObject.SetActive(true);
        m_Intro.text = COCLocalization.L.GetString("INTRO_" + building.objectID);
        InitLargeBackground();
        m_ExTitle.gameObject.SetActive(false);
        m_UpgradeRoot.SetActive(true);
        m_UpgradeRootAdv.SetActive(true);
        m_UpgradeTime.text = EFUtility.ConvertToString(current.buildTimeDay, current.buildTimeHour, current.buildTimeMinute, current.buildTimeSecond);
        m_UpgradeResourceCount.text = current.buildCost.ToString();
        m_UpgradeResourceIcon.spriteName = CocUIUtility.ConvertResourceType2Constant(building.upgradeResource);
        m_UpgradeResourceIcon.MakePixelPerfect();
        // MakePixelPerfect resets the sprite to its native size, so the 0.7 scale applied
        // afterward gives the same size on every opening.
        m_UpgradeResourceIcon.cachedTransform.localScale *= 0.7f;
        mEnoughResource = enoughResource;
        mEnoughTownCenterLevel = enoughTownCenterLevel;
        mUpgradeManager = caller;
        // The cost label is coloured by the resource flag, but only the town-level flag blocks the
        // upgrade in OnUpgradeClick.
        m_UpgradeResourceCount.color = mEnoughResource ? ShopItemCard.sNormalResourceColor : ShopItemCard.sUnavailableResourceColor;

        //当前建筑没达到升级需求的town level
        m_UpgradeBtnBackground.spriteName = mEnoughTownCenterLevel ? "V2_BtnGreen" : "V2_BtnOrange";
        // mBuilding must be set before the switch, because InitDefence and InitDecoration read it.
        mBuilding = building;
        // Same routing as Init, plus BID_Barracks, which only has an upgrade preview.
        switch (building.objectID)
        {
            case EFObjectID.BID_TownCenter:
                InitTownCenter(building as TownCenter, InfoMode.Upgrade);
                break;
            case EFObjectID.BID_MilitaryCamp:
                InitMilitaryCamp(building as MilitaryCamp, InfoMode.Upgrade);
                break;
            case EFObjectID.BID_GoldMine:
            case EFObjectID.BID_Farm:
                InitResourceCollector(building as ResourceCollector, InfoMode.Upgrade);
                break;
            case EFObjectID.BID_GoldStorage:
            case EFObjectID.BID_Barn:
                InitResourceGarage(building as ResourceGarage, InfoMode.Upgrade);
                break;
            case EFObjectID.BID_ArcherTower:
            case EFObjectID.BID_FireBombard:
            case EFObjectID.BID_IceTower:
            case EFObjectID.BID_RocketDefence:
            case EFObjectID.BID_VulcanStatue:
            case EFObjectID.BID_JupiterStatue:
            case EFObjectID.BID_BallistaTower:
            case EFObjectID.BID_AntiAirTower:
            case EFObjectID.BID_BombTower:
            case EFObjectID.TID_Trapper:
            case EFObjectID.TID_Bomb:
            case EFObjectID.TID_BigBomb:
            case EFObjectID.TID_GoldenBomb:
            case EFObjectID.TID_FireworkBomb:
            case EFObjectID.TID_GFireworkBomb:
                InitDefence(building as Defence, InfoMode.Upgrade);
                break;
            case EFObjectID.BID_EmpireCastle:
                InitEmpireCastle(building as EmpireCastle, InfoMode.Upgrade);
                break;
            case EFObjectID.BID_Barracks:
                InitBarracks(building as Barracks, InfoMode.Upgrade);
                break;
            case EFObjectID.DID_Build01:
            case EFObjectID.DID_Build03:
                InitDecoration(building as EFDecoration, InfoMode.Upgrade);
                break;
            case EFObjectID.BID_Temple:
                InitTemple(building as Temple, InfoMode.Upgrade);
                break;
        }
    }
    #endregion
}
