/*
 * Plans and stores quick-train army presets and builds the troop training screens. QuickTrain
 * keeps four teams, each a map from unit id to count with cached population, food, ruby and
 * duration totals. The teams are loaded lazily from a Base64 string in save data and written back
 * by Save. TrainInfo snapshots barracks and temple levels plus camp and temple capacity.
 * Team.Refresh and TrainSelectorUI both divide training time by how many buildings meet a unit's
 * construct level, so TrainInfo.Refresh must run first. TrainSelectorUI lays out selectable unit
 * cards, and TrainUI redraws the live training queue every frame and handles held taps, finish-now
 * and speed-up.
 */
using ValvaTix;
using System;
using System.Collections.Generic;
using UnityEngine;

static class QuickTrain
{
    /// <summary>
    /// Figures for one copy of a unit, built in TrainSelectorUI.Init. pop is housing space and
    /// resCount the discounted price. dur is the training time already divided by the number of
    /// qualifying buildings, and sale is true when the discount changed the price. Team.Add and
    /// Team.Remove add or subtract exactly these values.
    /// </summary>
    internal class UnitInfo
    {
        public EFObjectID id;
        public string icon;
        public int pop;
        public Resource resType;
        public int resCount;
        public float dur;
        public bool sale;
    }
    /// <summary>
    /// One preset. m_Groups maps unit id to how many of that unit, and the six totals are either
    /// rebuilt from m_Groups by Refresh or kept in step by Add and Remove.
    /// </summary>
    internal class Team
    {
        internal Dictionary<EFObjectID, int> m_Groups = new Dictionary<EFObjectID, int>();
        internal int m_ArmyPop;
        internal int m_MagicPop;
        internal int m_FoodCount;
        internal int m_RubyCount;
        internal float m_ArmyDur;
        internal float m_MagicDur;
        /// <summary>
        /// Rebuilds every total from m_Groups. Ids under 800 use soldier data and barracks counts,
        /// and the rest use temple data and temple counts. Example: 3 units with housing 5 and
        /// duration 20, with two barracks at or above the construct level, give pop 15 and a
        /// duration of 20*3/2 = 30.
        /// </summary>
        internal void Refresh()
        {
            var armyPredata = EFUtility.GetAvatarPredefinedData();
            var magicPredata = EFUtility.GetTemplePreData();
            var player = XCPlayerManager.Me;
            int armyPop = 0, magicPop = 0, food = 0, ruby = 0;
            float dur1 = 0, dur2 = 0;
            foreach (var kv in m_Groups)
            {
                EFObjectID id = kv.Key;
                int count = kv.Value;
                IArmyBasePredata data;
                int lv;
                if (id < (EFObjectID)800)
                {
                    data = armyPredata.GetData(id);
                    lv = player.GetSoldierLevel(id);
                    armyPop += (int)(data.housingSpace * count);
                    float barracksCount = TrainInfo.GetBarracksCount(data.constructLevel);
                    // With no qualifying building the divisor becomes 1, so the duration stays
                    // finite.
                    if ((int)barracksCount == 0) barracksCount = 1f;
                    dur1 += (float)data.trainingDur * count / barracksCount;
                }
                else
                {
                    data = magicPredata.GetData(id);
                    lv = player.GetMagicLevel(id);
                    magicPop += (int)(data.housingSpace * count);
                    float templeCount = TrainInfo.GetTempleCount(data.constructLevel);
                    if ((int)templeCount == 0) templeCount = 1f;
                    dur2 += (float)data.trainingDur * count / templeCount;
                }
                var upgrades = data.upgradePredata;
                // Units at level 0 or below still count toward population and duration but add no
                // price, because upgrades[lv - 1] would be out of range.
                if (lv <= 0) continue;
                // The discounted single-unit price is multiplied by the count. Only food and the
                // red resource are summed, and other resource types add nothing.
                int price = XCPlayerManager.instance.GetTrainDiscount(id, upgrades[lv - 1].trainingPrice) * count;
                switch (data.trainingResType)
                {
                    case Resource.RESOURCE_Food: food += price; break;
                    case Resource.RESOUECE_Red: ruby += price; break;
                }
            }
            m_ArmyPop = armyPop;
            m_MagicPop = magicPop;
            m_FoodCount = food;
            m_RubyCount = ruby;
            m_ArmyDur = dur1;
            m_MagicDur = dur2;
        }
        /// <summary>
        /// Replaces this team's entries and totals with copies of the other team's. The dictionary
        /// object itself is kept, so the two teams never share one map.
        /// </summary>
        internal void CopyFrom(Team team)
        {
            var dic = m_Groups;
            dic.Clear();
            foreach (var kv in team.m_Groups)
                dic.Add(kv.Key, kv.Value);
            m_ArmyPop = team.m_ArmyPop;
            m_MagicPop = team.m_MagicPop;
            m_FoodCount = team.m_FoodCount;
            m_RubyCount = team.m_RubyCount;
            m_ArmyDur = team.m_ArmyDur;
            m_MagicDur = team.m_MagicDur;
        }
        internal void Clear()
        {
            m_Groups.Clear();
            m_ArmyPop = 0;
            m_MagicPop = 0;
            m_FoodCount = 0;
            m_RubyCount = 0;
            m_ArmyDur = 0;
            m_MagicDur = 0;
        }
        /// <summary>
        /// Adds one copy of a unit, creating its entry at 1 when it is missing. Totals are updated
        /// from the UnitInfo rather than recomputed, so they match Refresh only while the UnitInfo
        /// figures come from the same data and building counts.
        /// </summary>
        internal void Add(UnitInfo info)
        {
            var id = info.id;
            int count;
            m_Groups[id] = m_Groups.TryGetValue(id, out count) ? count + 1 : 1;
            // Here ids above 800 count as magic and all others as army.
            if (id > (EFObjectID)800)
            {
                m_MagicPop += info.pop;
                m_MagicDur += info.dur;
            }
            else
            {
                m_ArmyPop += info.pop;
                m_ArmyDur += info.dur;
            }
            switch (info.resType)
            {
                case Resource.RESOURCE_Food: m_FoodCount += info.resCount; break;
                case Resource.RESOUECE_Red: m_RubyCount += info.resCount; break;
            }
        }
        /// <summary>
        /// Removes one copy and returns how many remain. It returns -1 if the unit was not in the
        /// team, and 0 when the last copy was removed and the entry deleted. Totals change only
        /// when the entry existed.
        /// </summary>
        internal int Remove(UnitInfo info)
        {
            var id = info.id;
            int count;
            if (!m_Groups.TryGetValue(id, out count))
                return -1;
            if ((count = count - 1) == 0)
                m_Groups.Remove(id);
            else
                m_Groups[id] = count;
            if (id > (EFObjectID)800)
            {
                m_MagicPop -= info.pop;
                m_MagicDur -= info.dur;
            }
            else
            {
                m_ArmyPop -= info.pop;
                m_ArmyDur -= info.dur;
            }
            switch (info.resType)
            {
                case Resource.RESOURCE_Food: m_FoodCount -= info.resCount; break;
                case Resource.RESOUECE_Red: m_RubyCount -= info.resCount; break;
            }
            return count;
        }
        /// <summary>
        /// Returns the unit ids ordered by enum value, so callers do not depend on dictionary
        /// order.
        /// </summary>
        internal EFObjectID[] GetSortedIds()
        {
            var dic = m_Groups;
            var ids = new EFObjectID[dic.Count];
            dic.Keys.CopyTo(ids, 0);
            Array.Sort(ids);
            return ids;
        }
    }
    private static Team[] _teams;
    /// <summary>
    /// Loaded once and cached in _teams, even when decoding fails. The array always has four slots,
    /// and a slot stays null for an empty team.
    /// </summary>
    internal static Team[] Teams
    {
        get
        {
            var teams = _teams;
            if (teams != null)
                return teams;
            _teams = teams = new Team[4];
            try
            {
                string str = XCSaveDataManager.QTTeams;
                byte[] bytes = Convert.FromBase64String(str);
                // Five bytes or fewer is treated as no saved teams and leaves all four slots null.
                // Four empty teams encode as four zero bytes, so they land here too.
                if (bytes.Length <= 5)
                    return teams;
                // pos points one past the current team's count byte. Example: bytes 2,a,x,b,y,0
                // read count 2 at index 0 and the pairs (a,x) and (b,y) from indices 1 to 4. pos
                // then becomes 6, so the next count is read at index 5.
                int pos = 1;
                for (int i = 0; i < 4; i++)
                {
                    int cnt = (int)bytes[pos - 1];
                    if (cnt == 0)
                    {
                        pos++;
                        continue;
                    }
                    int len = pos + cnt * 2;
                    var dic = new Dictionary<EFObjectID, int>();
                    for (int j = pos; j < len; j += 2)
                        dic.Add(EFUtility.TID_S2C(bytes[j]), bytes[j + 1]);
                    pos = len + 1;
                    var team = new Team { m_Groups = dic };
                    teams[i] = team;
                    team.Refresh();
                }
            }
            catch { }
            // Any decode error, such as bad Base64 or reading past the end, ends loading, and the
            // teams filled before it are returned.
            return teams;
        }
    }
    /// <summary>
    /// Writes the cached teams back in the format Teams reads. Each team becomes a count byte
    /// followed by an id byte and a count byte per unit, and a null team becomes a single 0.
    /// Returns false when nothing was loaded or on any error. With clearTeams the cache is dropped,
    /// so the next Teams read reloads from save data.
    /// </summary>
    internal static bool Save(bool clearTeams)
    {
        var teams = _teams;
        if (teams == null)
            return false;
        try
        {
            int l = teams.Length;
            if (l != 4)
                return false;
            var list = new List<byte>();
            for (int i = 0; i < 4; i++)
            {
                var t = teams[i];
                if (t == null)
                {
                    list.Add(0);
                    continue;
                }
                var dic = t.m_Groups;
                // The checked casts throw on values over 255. A team with too many unit types, an
                // id that does not fit, or more than 255 of one unit therefore makes Save return
                // false without writing.
                list.Add(checked((byte)dic.Count));
                foreach (var kv in dic)
                {
                    list.Add(checked((byte)EFUtility.TID_C2S(kv.Key)));
                    list.Add(checked((byte)kv.Value));
                }
            }
            string str = Convert.ToBase64String(list.ToArray());
            XCSaveDataManager.QTTeams = str;
        }
        catch
        {
            return false;
        }
        if (clearTeams)
            _teams = null;
        return true;
    }
}

/// <summary>
/// Snapshot of building data used to size and time training. All access goes through the static
/// _inst, and the values stay as of the last Refresh call.
/// </summary>
[AutoRecycle]
class TrainInfo
{
    private static TrainInfo _inst = new TrainInfo();

    WorseInt _armyVol, _magicVol;
    WorseInt[] _brkLvs, _tplLvs;
    /// <summary>
    /// Records the level of each barracks and each temple. It also sums housing space over all
    /// military camps into _armyVol and magic capacity over all temples into _magicVol.
    /// </summary>
    private void _Refresh()
    {
        var mgr = EFCamera.instance.buildSceneManager;
        var pd = EFUtility.GetBuildingPredefinedData();
        var barracks = mgr.GetBuilding(EFObjectID.BID_Barracks);
        int brkCount = barracks.Count;
        var camps = mgr.GetBuilding(EFObjectID.BID_MilitaryCamp);
        int campCount = camps.Count;
        var temples = mgr.GetBuilding(EFObjectID.BID_Temple);
        int tplCount = temples.Count;
        _brkLvs = new WorseInt[brkCount];
        for (int i = 0; i < brkCount; ++i)
            _brkLvs[i] = barracks[i].level;
        int armyVol = 0;
        for (int i = 0; i < campCount; ++i)
        {
            var upd = (MilitaryCampUpgradePredefinedData)pd.GetUpgradeData(EFObjectID.BID_MilitaryCamp, camps[i].level);
            armyVol += upd.housingSpace;
        }
        _armyVol = armyVol;
        int magicVol = 0;
        _tplLvs = new WorseInt[tplCount];
        for (int i = 0; i < tplCount; ++i)
        {
            int lv = temples[i].level;
            var upd = (TempleUpgradePredefinedData)pd.GetUpgradeData(EFObjectID.BID_Temple, lv);
            magicVol += (int)upd.magicCapacity;
            _tplLvs[i] = lv;
        }
        _magicVol = magicVol;
    }
    public static void Refresh()
    {
        _inst._Refresh();
    }
    public static int VolArmy { get { return _inst._armyVol; } }
    public static int VolMagic { get { return _inst._magicVol; } }
    /// <summary>
    /// These counts only mean something after Refresh has filled the level arrays.
    /// </summary>
    public static int GetBarracksCount(int level)
    {
        return _GetConstructCount(level, _inst._brkLvs);
    }
    public static int GetTempleCount(int level)
    {
        return _GetConstructCount(level, _inst._tplLvs);
    }
    /// <summary>
    /// Counts entries whose level is at least the requested level. Example: levels 3, 5 and 7 with
    /// level 5 give 2.
    /// </summary>
    static int _GetConstructCount(int level, WorseInt[] cmp)
    {
        int cnt = 0;
        foreach (int lv in cmp)
        {
            if (lv >= level)
                cnt++;
        }
        return cnt;
    }
    private static void Clear()
    {
        // A fresh instance has null level arrays and zero volumes until Refresh runs again.
        _inst = new TrainInfo();
    }
}

public class TrainSelectorUI : MonoBehaviour
{
    GroupCardLTC[] _armyCards, _magicCards;
    /// <summary>
    /// ranges is an N by 2 array of inclusive id ranges, and each row gets its own block of cards.
    /// Any other second dimension makes Init return without building anything. Available units are
    /// added to infos with Dictionary.Add, which throws on duplicates, so the ids must not already
    /// be there.
    /// </summary>
    internal void Init(EFObjectID[,] ranges, QuickTrainUI mgr, Dictionary<EFObjectID, QuickTrain.UnitInfo> infos)
    {
        if (ranges.GetLength(1) != 2)
            return;
        var cardsRoot = transform.Find("Cards");
        var prefabActive = mgr.m_PfCardLTC;
        var prefabDisable = mgr.m_PfCardD;
        int rangeCount = ranges.GetLength(0);
        var myDragPanel = cardsRoot.GetComponent<UIDraggablePanel>();
        // Cards alternate between a top row at y 62 and a bottom row at y -64. posX moves by 127
        // only before each top card, so two cards share a column. Starting from -471, the first
        // column lands at -344.
        float posX = -471f;
        var armyPredata = EFUtility.GetAvatarPredefinedData();
        var magicPredata = EFUtility.GetTemplePreData();
        var player = XCPlayerManager.Me;
        var armyCards = new List<GroupCardLTC>();
        var magicCards = new List<GroupCardLTC>();
        for (int i = 0; i < rangeCount; i++)
        {
            EFObjectID from = ranges[i, 0];
            EFObjectID to = ranges[i, 1];
            // Reset for each range, so every range begins on the top row.
            bool left = true;
            Func<EFObjectID, int> GetPlrLv;
            Func<EFObjectID, IArmyBasePredata> GetPredata;
            Func<int, int> GetCount;
            List<GroupCardLTC> cards;
            // The range's first id picks the soldier or magic lookups, the building count and the
            // card list for the whole range.
            if (from > (EFObjectID)800)
            {
                GetPlrLv = player.GetMagicLevel;
                GetPredata = magicPredata.GetData;
                GetCount = TrainInfo.GetTempleCount;
                cards = magicCards;
            }
            else
            {
                GetPlrLv = player.GetSoldierLevel;
                GetPredata = armyPredata.GetData;
                GetCount = TrainInfo.GetBarracksCount;
                cards = armyCards;
            }
            for (var id = from; id <= to; ++id)
            {
                var data = GetPredata(id);
                if (!data.isAvailable) continue;
                int lv = GetPlrLv(id);
                var upgrades = data.upgradePredata;
                int maxLv = upgrades.Length;
                var pos = left ? new Vector3(posX += 127f, 62f, 0) : new Vector3(posX, -64f);
                left = !left;
                // Default text for a locked card. It is replaced by the level limit text when the
                // player has a valid level but no building meets the construct level.
                string err = COCLocalization.L.IET_ET_E_TYPE;
                if (lv > 0 && lv <= maxLv)
                {
                    int constrcuct = data.constructLevel;
                    int count = GetCount(constrcuct);
                    if (count > 0)
                    {
                        var upgrade = upgrades[lv - 1];
                        int price = upgrade.trainingPrice;
                        // The duration is per unit and already divided by the qualifying building
                        // count, the same way Team.Refresh computes its totals.
                        var info = new QuickTrain.UnitInfo
                        {
                            id = id, icon = data.iconName, pop = data.housingSpace,
                            resType = data.trainingResType,
                            resCount = XCPlayerManager.instance.GetTrainDiscount(id, price),
                            dur = (float)data.trainingDur / (float)count
                        };
                        info.sale = (price != info.resCount);
                        infos.Add(id, info);
                        var card = CocUIUtility.CreateInstance(prefabActive, cardsRoot, pos);
                        card.Init(id, 102f, lv, info, mgr, myDragPanel);
                        cards.Add(card);
                        continue;
                    }
                    err = string.Format(COCLocalization.L.ITT_LEVELLIMIT, data.constructLevel, data.constructName);
                }
                var card2 = CocUIUtility.CreateInstance(prefabDisable, cardsRoot, pos);
                card2.Init(data.iconName, 102f, err);
                CocUIUtility.SetDraggablePanel(card2, myDragPanel);
            }
            // Adds a 10 unit gap before the next range's cards.
            posX += 10f;
        }
        _armyCards = armyCards.ToArray();
        _magicCards = magicCards.ToArray();
    }
    /// <summary>
    /// Puts the UnitInfo of every active card into infos, army cards first. The dictionary must not
    /// already hold those ids.
    /// </summary>
    internal void GetUnitInfos(Dictionary<EFObjectID, QuickTrain.UnitInfo> infos)
    {
        foreach (var card in _armyCards)
        {
            var info = card.Info;
            infos.Add(info.id, info);
        }
        foreach (var card in _magicCards)
        {
            var info = card.Info;
            infos.Add(info.id, info);
        }
    }
    /// <summary>
    /// Gives each card the room left in its pool. Example: an army volume of 200 and a team army
    /// population of 150 pass 50 to every army card.
    /// </summary>
    internal void Refresh(QuickTrain.Team team)
    {
        int armyRest = TrainInfo.VolArmy - team.m_ArmyPop;
        int magicRest = TrainInfo.VolMagic - team.m_MagicPop;
        foreach (var card in _armyCards)
            card.Refresh(armyRest);
        foreach (var card in _magicCards)
            card.Refresh(magicRest);
    }
}

public class TrainUI : TrainingUI
{
    public UIGrid trainingCardRoot;
    // Speedup部分
    public GameObject mSpeedPart, mSpeedInfoPart;
    public UILabel mSpeedLeftTime, mSpeedInfo;
    // FinishNow部分
    public GameObject mFinishNowObject;
    // 兵队已满随从等级不足提示部分
    public GameObject mFullTips;


    /// <summary>
    /// Rebuilds the soldier cards each time the panel is shown, one card per open avatar. A card is
    /// trainable when the highest idle building level reaches the avatar's barrack level; otherwise
    /// it is locked and shows the level limit text.
    /// </summary>
    private void OnEnable()
    {
        ClearSoldierCards();
        // 将部队训练数据更新到兵种列表
        EFGameManager.instance.armyTrain.Init();
        AvatarPredefinedData apd = EFUtility.GetAvatarPredefinedData();
        PlayerData wPD = XCPlayerManager.instance.Player;
        Transform cardsRoot = m_SoldierCardsRoot.transform;
        int mbLv = XCPlayerManager.instance.mArmyData.GetMaxIdleBuildingLevel();
        foreach (AvatarBasePredefinedData avatarData in EFUtility.GetAvatarPredefinedData().GetData().Values)
        {
            if (avatarData.isOpen)
            {
                int lv = wPD.GetSoldierLevel(avatarData.id);
                AvatarBasePredefinedData avData = apd.GetData(avatarData.id);
                // Indexing with lv - 1 expects every open avatar to be at level 1 or higher.
                AvatarUpgradePredefinedData avUpData = avData.upgradeData[lv - 1];
                EFObjectID id = avData.id;
                SoldierCard_Train obj = CocUIUtility.CreateInstance(m_SoldierCardPrefab, cardsRoot);
                if (mbLv >= avatarData.barrackLevel)
                    obj.Init(this, id, (int)avUpData.trainingCost, avData.trainingResource, lv, avData.name);
                else
                    obj.Init(this, id, avData.name, string.Format(COCLocalization.L.ITT_LEVELLIMIT, avData.barrackLevel, avData.constructName));
                obj.name = id.ToString();
                mSoldierCards.Add(id, obj);
            }
        }
        m_SoldierCardsRoot.Reposition();
        UpdateCardEnable(EFObjectID.AID_Archer);

        // Each opening starts with no pending held taps.
        mContinuesTaps = new List<ContinuesTap>();
        mLastUpdateTime = int.MaxValue;

        // The speed-up tips text gets a different argument when a discount rate is returned.
        int rate = XCPlayerManager.instance.GetSpeedUpDiscount(true);
        if (rate != 0)
            mSpeedInfo.text = string.Format(COCLocalization.L.DAILY_SpeedupTips, "12➨[00ff00]" + rate + "[-]");
        else
            mSpeedInfo.text = string.Format(COCLocalization.L.DAILY_SpeedupTips, 12);
    }

    private void OnClose()
    {
        EFGameManager.instance.BindAllSendData(false);
    }

    /// <summary>
    /// Runs every frame from Update. It reuses queue cards by index and creates more when needed.
    /// It then sets capacity, total time, finish-now and speed-up display from the current training
    /// state.
    /// </summary>
    void UpdateUIInfo()
    {
        // 通用
        List<ArmyDataEx> TrainList = XCPlayerManager.instance.mArmyData.trainingList;
        Training rTraining = EFGameManager.instance.armyTrain;

        int curTrainIndex = 0;
        for (int i = 0; i < TrainList.Count; i++)
        {
            if (!TrainList[i].isClose)
            {
                EFObjectID soldierId = (EFObjectID)TrainList[i].avatar_id;
                string leftTimeString = string.Empty;
                float progress = -1;
                // Only the first open entry in the training list gets progress and time left; the
                // others get -1 and an empty string. Example: 30 seconds left of 120 gives
                // progress 1 - 30/120 = 0.75.
                if (curTrainIndex == 0)
                {
                    leftTimeString = EFUtility.ConvertToString(Mathf.RoundToInt(rTraining.mCurLeftTime));
                    progress = 1 - rTraining.mCurLeftTime / rTraining.mCurTotalTime;
                }
                if (curTrainIndex < mTrainingSoldierCards.Count)
                {
                    mTrainingSoldierCards[curTrainIndex].UpdateData(soldierId, rTraining.GetPreData(soldierId).iconName, TrainList[i].slotID, progress, leftTimeString, TrainList[i].num);
                    // Names such as B00 and A00 let the grid, which sorts by name, place buffer
                    // cards before training cards, each group in list order.
                    mTrainingSoldierCards[curTrainIndex].gameObject.name = "B" + curTrainIndex.ToString("d2");
                }
                else
                {
                    TrainingSoldierCard st = CocUIUtility.CreateInstance(m_TrainingSoldierCardPrefab, trainingCardRoot.transform);
                    st.Init(this, soldierId, rTraining.GetPreData(soldierId).iconName, progress, leftTimeString, TrainList[i].num, TrainList[i].slotID);
                    mTrainingSoldierCards.Add(st);
                    st.gameObject.name = "B" + curTrainIndex.ToString("d2");
                }
                curTrainIndex++;
            }
        }
        for (int i = curTrainIndex; i < mTrainingSoldierCards.Count; i++)
        {
            TrainingSoldierCard st = mTrainingSoldierCards[i];
            mTrainingSoldierCards.Remove(mTrainingSoldierCards[i]);
            GameObject.Destroy(st.gameObject);
        }
        curTrainIndex = 0;
        List<ArmyDataEx> BufferList = XCPlayerManager.instance.mArmyData.bufferList;
        for (int i = 0; i < BufferList.Count; i++)
        {
            if (!BufferList[i].isClose)
            {
                EFObjectID soldierId = (EFObjectID)BufferList[i].avatar_id;
                string leftTimeString = string.Empty;
                float progress = -1;
                if (curTrainIndex < mBufferSoldierCards.Count)
                {
                    mBufferSoldierCards[curTrainIndex].UpdateData(soldierId, rTraining.GetPreData(soldierId).iconName, BufferList[i].slotID, progress, leftTimeString, BufferList[i].num);
                    mBufferSoldierCards[curTrainIndex].gameObject.name = "A" + curTrainIndex.ToString("d2");
                }
                else
                {
                    TrainingSoldierCard st = CocUIUtility.CreateInstance(m_TrainingSoldierCardPrefab, trainingCardRoot.transform);
                    st.Init(this, soldierId, rTraining.GetPreData(soldierId).iconName, progress, leftTimeString, BufferList[i].num, BufferList[i].slotID, true);
                    mBufferSoldierCards.Add(st);
                    st.gameObject.name = "A" + curTrainIndex.ToString("d2");
                }
                curTrainIndex++;
            }
        }
        for (int i = curTrainIndex; i < mBufferSoldierCards.Count; i++)
        {
            TrainingSoldierCard st = mBufferSoldierCards[i];
            mBufferSoldierCards.Remove(mBufferSoldierCards[i]);
            GameObject.Destroy(st.gameObject);
        }

        trainingCardRoot.sorted = true;
        trainingCardRoot.Reposition();

        m_CapacityTip.text = string.Format(COCLocalization.L.ITT_CAPACITY, rTraining.GetCanTrainCapacity(), rTraining.GetMaxStorageCapacity());

        // Runs after the training cards are updated because it walks them in queue order.
        UpdateCanStorageInfo();

        int diamondCount;
        int sec = rTraining.GetTotalTrainTime(out diamondCount);
        // A total time of zero means nothing is being trained. The full tips show only when queue
        // cards still exist in that state.
        if (sec == 0)
        {
            m_TotalTime.text = COCLocalization.L.IRT_NONE;
            mCanFinishNow = false;
            if (mTrainingSoldierCards.Count == 0)
            {
                mFinishNowObject.SetActive(false);
                mFullTips.SetActive(false);
            }
            else
            {
                mFinishNowObject.SetActive(false);
                mFullTips.SetActive(true);
            }
        }
        else
        {
            m_TotalTime.text = EFUtility.ConvertToString(sec);
            mCanFinishNow = true;
            mFinishNowObject.SetActive(true);
            mFullTips.SetActive(false);
        }

        if (mCanFinishNow)
        {
            // The out value from GetTotalTrainTime is converted to a gem cost for the label.
            m_FinishNowDiamondCount.text = EFUtility.ConvertTrainTimeToGem(diamondCount).ToString();
            m_FinishNowButton.Enable();
        }
        else
        {
            m_FinishNowButton.Disable();
            m_FinishNowDiamondCount.text = "0";
        }

        // Seconds of boost left by the server clock. While this is positive, the remaining time
        // replaces the speed-up button.
        int leftSpeedUpTime = (int)XCPlayerManager.instance.mArmyData.boostEndTime - (int)EFGlobal.ServerTimeStamp;
        if (leftSpeedUpTime > 0)
        {
            mSpeedPart.SetActive(false);
            mSpeedInfoPart.SetActive(true);
            mSpeedLeftTime.text = EFUtility.ConvertToStringShort(leftSpeedUpTime);
        }
        else
        {
            mSpeedPart.SetActive(true);
            mSpeedInfoPart.SetActive(false);
        }
    }

    /// <summary>
    /// Free storage is max minus current, and it is passed through each training card in queue
    /// order. Each CalcNeedRoom returns the room left for the next card, so earlier entries take
    /// room first.
    /// </summary>
    public void UpdateCanStorageInfo()
    {
        Training rTraining = EFGameManager.instance.armyTrain;

        int canStorageValue = rTraining.GetMaxStorageCapacity() - rTraining.GetCurStorageCapacity();

        for (int i = 0; i < mTrainingSoldierCards.Count; i++)
        {
            canStorageValue = mTrainingSoldierCards[i].CalcNeedRoom(canStorageValue);
        }
    }

    void Update()
    {
        UpdateUIInfo();
    }
    #region /////////////// 持续按下
    /// <summary>
    /// Repeats actions for held taps. Checks run at most once per m_ContinuesTapInterval, and a tap
    /// acts only after it has been held for m_ContinuesTapStartInterval. The loop runs backwards so
    /// RemoveAt does not shift entries not yet visited.
    /// </summary>
    public void LateUpdate()
    {
        float curTime = Time.time;
        int tapCount = mContinuesTaps.Count;
        if (tapCount > 0 && (curTime - mLastContinuesTapCheckTime) >= m_ContinuesTapInterval)
        {
            for (int i = tapCount - 1; i >= 0; i--)
            {
                ContinuesTap ct = mContinuesTaps[i];
                if ((curTime - ct.mTappedTime) >= m_ContinuesTapStartInterval)
                {
                    // 时机成熟
                    switch (ct.mContinuesTapMode)
                    {
                        case ContinuesTapMode.AddTrain:
                            // Repeated training stops for good once the card reports any reason it
                            // cannot train.
                            if (ct.mTrainCard.unavailableReason == SoldierCard_Train.UnavailableReason.None)
                                OnTrain(ct.mTappedId);
                            else
                                ct.mContinuesTapMode = ContinuesTapMode.None;
                            break;
                        case ContinuesTapMode.CancelTrain:
                            // Repeated cancelling stops when the queue card is gone, destroyed, or
                            // now holds a different unit.
                            if (ct.mTrainingCard != null && !ct.mTrainingCard.mDestroyed && ct.mTappedId == ct.mTrainingCard.GetItemId())
                                OnCancelTrain(ct.mTrainingCard);
                            else
                                ct.mContinuesTapMode = ContinuesTapMode.None;
                            break;
                    }
                }
                if (ct.mContinuesTapMode == ContinuesTapMode.None)
                    mContinuesTaps.RemoveAt(i);
            }
            mLastContinuesTapCheckTime = curTime;
        }
    }
    #endregion

    /// <summary>
    /// Works only in the build scene. The gem price is recomputed from the current total rather
    /// than read from the label. With too few gems the shop opens instead of the confirm box.
    /// </summary>
    private void OnFinishNow()
    {
        XCBuildSceneManager rMgr = EFCamera.instance.activeSceneManager as XCBuildSceneManager;
        if (rMgr != null)
        {
            if (mCanFinishNow)
            {
                int time;
                EFGameManager.instance.armyTrain.GetTotalTrainTime(out time);
                int need = EFUtility.ConvertTrainTimeToGem(time);
                if (XCPlayerManager.instance.Player.GetGem() >= need)
                    BrareVioManager.instance.gemPrompUI.ConfirmUseDiamond(new CConfirmUseDiamond_Train(need));
                else
                    BrareVioManager.instance.gemPrompUI.EnterGemShop();
            }
            else
            {
                // Reached when UpdateUIInfo last found no training time.
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITT_TOOMANYINQUEUE);
            }
        }
    }

    /// <summary>
    /// Confirm-box callback that holds the gem price. Confirming finishes all training and flags
    /// the finished army for an update.
    /// </summary>
    private class CConfirmUseDiamond_Train : GemPromptBox.IConfirmUseDiamond, GemPromptBox.IConfirmUseDiamondWR
    {
        private WorseInt mCount;

        internal CConfirmUseDiamond_Train(int count)
        {
            mCount = count;
        }

        int GemPromptBox.IConfirmUseDiamondWR.UDR()
        {
            return 11;
        }

        public void Confirm()
        {
            EFGameManager.instance.armyTrain.TrainFinishNow();
            EFGameManager.instance.mNeedUpdateFinishArmy = true;
        }

        public int payDiamondCount
        {
            get
            {
                return mCount;
            }
        }
    }

    /// <summary>
    /// Offers the speed-up dialog only when the boost end time is earlier than server time. The
    /// dialog text differs by whether a discount rate is returned.
    /// </summary>
    private void OnClickSpeedUp()
    {
        if ((int)XCPlayerManager.instance.mArmyData.boostEndTime < EFGlobal.ServerTimeStamp)
        {
            int rate = XCPlayerManager.instance.GetSpeedUpDiscount(true);
            if (rate == 0)
                EFGlobal.instance.dialogUI.InitComplex(OnSpeedHandle,
                    string.Format(COCLocalization.L.ITT_SpeedUpTips, "[ff0000]12[-]"));
            else
                EFGlobal.instance.dialogUI.InitComplex(OnSpeedHandle,
                    string.Format(COCLocalization.L.ITT_SpeedUpTips, "[00ff00]" + rate + "[-]"));
        }
    }

    private void OnSpeedHandle(bool ret)
    {
        // Speed-up starts only when the dialog returns true.
        if (ret)
        {
            EFGameManager.instance.TrainSpeedUp(EvtSpeedup.SpeedUpType.SU_Army);
        }
    }
}
