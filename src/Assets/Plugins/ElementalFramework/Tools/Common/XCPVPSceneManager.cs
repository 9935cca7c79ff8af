/*
 * Runs a PvP or city-war battle scene on top of XCHighLimitSceneManger. It places both sides'
 * heroes from the player and opponent hero data, then waits through a start countdown or a press.
 * At the start it applies formation benefits and counter bonuses and sends every army into the
 * seek state. While the battle runs, Update refills two shared side skill pools, which the hero
 * skill gates spend from, and one pool per avatar skill type, which the player's manual skills
 * empty. InitHeroBattle must run first: it fills the hero lists, resets the pools and starts the
 * coroutine that pairs each hero with a target, while OnPress both starts the battle and places a
 * pending manual skill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EZProtocol;

public class XCPVPSceneManager : XCHighLimitSceneManger
{
    /// <summary>
    /// Stages of the player's avatar skill flow: Idel when nothing is pending, Select when a manual
    /// skill waits for a press on the field, and Run while a skill plays out. Update refills the
    /// per-type pools only in Idel and Select.
    /// </summary>
    public enum pvpAvaterSkillStatus
    {
        Idel = 0,
        Select = 1,
        Run = 2
    }

    /// <summary>
    /// Friendly heroes placed by InitHeroBattle, in hero dictionary order; index 0 is the fallback
    /// in the targeting helpers, so it must not be empty when targets are picked.
    /// </summary>
    public List<Hero> mFriendHeros = new List<Hero>();
    public List<Hero> mEnemyHeros = new List<Hero>();
    /// <summary>
    /// False during the countdown; OnPress sets it once, and it gates pool refill in Update and the
    /// immediate seek order for reinforcements.
    /// </summary>
    public bool isBattleStart = false;
    /// <summary>
    /// Pool shared by all friendly heroes; grows in Update and is spent through
    /// UpdateFriendSkillValue, with enemySkillValue as the enemy side's twin.
    /// </summary>
    public float friendSkillValue = 0;
    public float enemySkillValue = 0;
    /// <summary>
    /// One pool per arranged avatar skill type; starts at 99 in InitHeroBattle, refills toward 999
    /// in Update and is set to zero when a manual skill is placed.
    /// </summary>
    public Dictionary<EConfig.SkillType, float> avaterSkillValue = new Dictionary<EConfig.SkillType, float>();

    /// <summary>
    /// Enemy hero allowed to spend the enemy pool next; HID_Unknow when none is drawn yet or none
    /// was alive at the last draw.
    /// </summary>
    private EFObjectID nextSkillEnemy = EFObjectID.HID_Unknow;
    private EFObjectID nextSkillFriend = EFObjectID.HID_Unknow;
    /// <summary>
    /// Refill rate per second from PvPPredefinedData, applied alike to both side pools and to every
    /// avatar pool.
    /// </summary>
    private float skillRecoverSpeed = 0;
    public float maxSkill = 0;

    PvPBattleUI mPvPBattleUI;

    public pvpAvaterSkillStatus avaterSkillStatus = pvpAvaterSkillStatus.Idel;

    /// <summary>
    /// Prefabs instantiated at the pressed point by the matching Init methods.
    /// </summary>
    public FireStormBallAvater mMetroBall;
    public CureAvater mCureBall;
    public KillAvater mKillBall;
    public IceAvater mIceBall;
    /// <summary>
    /// Manual skill chosen in TrigAvaterSkill and its item code; both stay set until OnPress places
    /// the skill, and the code also picks the skill level and the item that UseSkillItem consumes.
    /// </summary>
    private AvaterSkillBasePredefinedData mSelectSkill;
    private string mSelectrItemCode;
    /// <summary>
    /// Seconds left before the battle starts on its own; set to 6 by the intro coroutine and ticked
    /// down in Update.
    /// </summary>
    private float startLeftTime = 0;


    public override void Enter()
    {
        base.Enter();
    }

    /// <summary>
    /// Builds both lineups. If any hero of a side already has a PvPPos other than -1, only those
    /// heroes are placed, at their saved slots; otherwise heroes take slots 0, 1, 2 and so on in
    /// dictionary order up to HeroMax, and each slot is written back to PvPPos. With HeroMax 5 and
    /// seven unslotted heroes, the first five get slots 0 to 4 and the last two are left out.
    /// </summary>
    public void InitHeroBattle()
    {
        // A side counts as arranged when at least one hero has a saved slot, so both sides are
        // scanned before any hero is created.
        bool enemyPvPFight = false;
        bool friendPvPFight = false;
        mPvPBattleUI = BrareVioManager.instance.pvpBattleUI;
        foreach (HeroData heroData in XCPlayerManager.instance.Opponent.heroDict.Values)
        {
            if (heroData.PvPPos != -1)
            {
                enemyPvPFight = true;
            }
        }
        foreach (HeroData heroData in XCPlayerManager.instance.Player.heroDict.Values)
        {
            if (heroData.PvPPos != -1)
            {
                friendPvPFight = true;
            }
        }
        mPvPBattleUI.Init(this);
        mFriendHeros.Clear();
        mEnemyHeros.Clear();
        // Advances for every hero, placed or not, so it follows dictionary order.
        int index = 0;
        foreach (HeroData heroData in XCPlayerManager.instance.Opponent.heroDict.Values)
        {
            Hero hero = null;
            if (enemyPvPFight)
            {
                if (heroData.PvPPos != -1)
                {
                    hero = CreateHeroHandle(heroData, heroData.PvPPos, false);
                    mEnemyHeros.Add(hero);
                }
            }
            else
            {
                if (index < PvPPredefinedData.Instance.HeroMax)
                {
                    hero = CreateHeroHandle(heroData, index, false);
                    heroData.PvPPos = index;
                    mEnemyHeros.Add(hero);
                }
            }
            // The temporary HP fill starts full in PvP battles and at the stored war percentage in
            // war battles; other battle types start no fill.
            if (hero != null)
            {
                if (EFGameManager.instance.battleType == EFGameManager.BattleType.PvPBattle)
                {
                    hero.HpFillTempStart(1);
                }
                else if(EFGameManager.instance.battleType == EFGameManager.BattleType.WarBattle)
                {
                    hero.HpFillTempStart(CityWar2Data.Instance.mPlayerData.GetEnemyHPPercent());
                }
            }
            index++;
        }
        // Reset for the player side, whose slots map to the second half of HeroStartPos inside
        // CreateHeroHandle.
        index = 0;
        foreach (HeroData heroData in XCPlayerManager.instance.Player.heroDict.Values)
        {
            Hero hero = null;
            if (friendPvPFight)
            {

                if (heroData.PvPPos != -1)
                {
                    hero = CreateHeroHandle(heroData, heroData.PvPPos, true);
                    mFriendHeros.Add(hero);
                }
            }
            else
            {
                if (index < PvPPredefinedData.Instance.HeroMax)
                {
                    hero = CreateHeroHandle(heroData, index, true);
                    heroData.PvPPos = index;
                    mFriendHeros.Add(hero);
                }
            }
            if (hero != null)
            {
                if (EFGameManager.instance.battleType == EFGameManager.BattleType.PvPBattle)
                {
                    hero.HpFillTempStart(1);
                }
                else if (EFGameManager.instance.battleType == EFGameManager.BattleType.WarBattle)
                {
                    hero.HpFillTempStart(CityWar2Data.Instance.mPlayerData.GetHPPercent());
                }
            }
            index++;
        }
        // Pools and state are reset after the heroes exist, so a repeat call starts from zero side
        // pools and fresh avatar pools.
        mPvPBattleUI.InitAvaterSkill();
        isBattleStart = false;
        friendSkillValue = 0;
        enemySkillValue = 0;
        avaterSkillValue.Clear();
        // Only codes that resolve to a SkillConfig get a pool, and Dictionary.Add throws if two
        // arranged skills share a skill type.
        foreach (string skillItemCode in XCPlayerManager.instance.Player.mSkillAvaterData.mArrangedSkillList)
        {
            SkillConfig data = ItemAssets.Instance.getItemConfig(skillItemCode) as SkillConfig;
            if (data != null)
            {
                avaterSkillValue.Add(data.skillType, 99);
            }
        }
        skillRecoverSpeed = (float)PvPPredefinedData.Instance.pvpSkillRecoverSpeed;
        maxSkill = (float)PvPPredefinedData.Instance.pvpSkillBarMax;
        avaterSkillStatus = pvpAvaterSkillStatus.Idel;
        // The intro steps run half a second later, after every hero has been created.
        StartCoroutine(WaitAndPrint(0.5f));
       
    }

    /// <summary>
    /// Finishes the UI, fades out the cloud cover, aims every hero at an opponent and starts the
    /// six-second countdown that Update shows.
    /// </summary>
    IEnumerator WaitAndPrint(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        mPvPBattleUI.InitFinished();
        CloudFadeUI.instance.FadeOut();
        SetHeroTarget();
        startLeftTime = 6;
    }

    /// <summary>
    /// Spawns one hero at its slot. Friendly slots are offset by 6 into HeroStartPos, so friendly
    /// slot 2 reads entry 8. A hero whose form is Head spawns 20 map rows forward, at y-20 for
    /// friends and y+20 for enemies; a form ID outside pvpForm falls back to Tail, which means no
    /// shift. Friends face +z and enemies face -z.
    /// </summary>
    Hero CreateHeroHandle(HeroData data, int index, bool isFriend)
    {
        int caledIndex = index;
        if (isFriend)
        {
            caledIndex += 6;
        }
        Vector2 pos = PvPPredefinedData.Instance.HeroStartPos[caledIndex];
        MapPos mapPos = new MapPos((int)pos.x, (int)pos.y);
        // Taken before the Head shift, so PVPStartPos always records the slot cell itself.
        int startPos = EFUtility.TwoDimenToOneDimen(mapPos, ObjectType.OT_Avatar);
        int formID = data.PvPFormID;
        HeroPos heroPos = HeroPos.Tail;
        if (formID < PvPPredefinedData.Instance.pvpForm.Length)
        {
            heroPos = PvPPredefinedData.Instance.pvpForm[formID].pos;
        }
        if (heroPos == HeroPos.Head)
        {
            pos = PvPPredefinedData.Instance.HeroStartPos[caledIndex];
            if (isFriend)
            {
                mapPos = new MapPos((int)pos.x, (int)pos.y - 20);
            }
            else
            {
                mapPos = new MapPos((int)pos.x, (int)pos.y + 20);
            }
        }

        // leftTopPos and friend must be set before OnCreate, which builds the object from this
        // data.
        data.leftTopPos = EFUtility.TwoDimenToOneDimen(mapPos, ObjectType.OT_Avatar);
        data.friend = isFriend;
        Hero hero = OnCreate(data) as Hero;
        hero.PVPStartPos = startPos;
        if (isFriend)
        {
            hero.anim.DirectChange(new Vector3(0, 0, 1));
        }
        else
        {
            hero.anim.DirectChange(new Vector3(0, 0, -1));
        }
        SetShadow(hero, isFriend);
        return hero;
    }

    /// <summary>
    /// Only tests the pool for that type and never spends. The test is strict, so with a pool of 99
    /// a cost of 99 is refused. A type with no pool makes the indexer throw.
    /// </summary>
    public bool UpdateAvaterSkillValue(EConfig.SkillType type, float cost)
    {
        bool result = false;
        if (avaterSkillValue[type] > cost)
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Used when a manual skill is placed, so that pool refills from zero.
    /// </summary>
    void ClearAvaterSkillValue(EConfig.SkillType type)
    {
        avaterSkillValue[type] = 0;
    }

    /// <summary>
    /// Returning to Idel resumes avatar pool refill in Update; the UI skill count is then
    /// refreshed.
    /// </summary>
    public void UseItemComplete()
    {
        avaterSkillStatus = pvpAvaterSkillStatus.Idel;
        mPvPBattleUI.UpdateSkillNum();
    }

    /// <summary>
    /// Draws at random one enemy hero not in STATE_Destroy as the next allowed spender, or leaves
    /// HID_Unknow if every one is destroyed. The int overload of Random.Range excludes its upper
    /// bound, so each living hero is a valid pick.
    /// </summary>
    public void NextSkillEnemyID()
    {
        nextSkillEnemy = EFObjectID.HID_Unknow;
        List<EFObjectID> sourceList = new List<EFObjectID>();
        for (int i = 0; i < mEnemyHeros.Count; i++)
        {
            if (mEnemyHeros[i].State != EFStateID.STATE_Destroy)
            {
                sourceList.Add(mEnemyHeros[i].objectID);
            }
        }
        if (sourceList.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, sourceList.Count);
            nextSkillEnemy = sourceList[index];
        }

    }

    /// <summary>
    /// Same draw as NextSkillEnemyID, over the friendly heroes.
    /// </summary>
    public void NextSkillFriendID()
    {
        nextSkillFriend = EFObjectID.HID_Unknow;
        List<EFObjectID> sourceList = new List<EFObjectID>();
        for (int i = 0; i < mFriendHeros.Count; i++)
        {
            if (mFriendHeros[i].State != EFStateID.STATE_Destroy)
            {
                sourceList.Add(mFriendHeros[i].objectID);
            }
        }
        if (sourceList.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, sourceList.Count);
            nextSkillFriend = sourceList[index];
        }
    }

    /// <summary>
    /// True when a new spender must be drawn: none is set, or the set one is found in the list and
    /// is destroyed. An ID that is not in the list returns false and is kept.
    /// </summary>
    bool CheckUnvoidEnemySkill(EFObjectID heroID)
    {
        if (nextSkillEnemy == EFObjectID.HID_Unknow)
        {
            return true;
        }
        else 
        {
            for (int i = 0; i < mEnemyHeros.Count; i++)
            {
                if (nextSkillEnemy == mEnemyHeros[i].objectID)
                {
                    if (mEnemyHeros[i].State == EFStateID.STATE_Destroy)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Friendly twin of CheckUnvoidEnemySkill, using nextSkillFriend and mFriendHeros.
    /// </summary>
    bool CheckFriendUnvoidSkill(EFObjectID heroID)
    {
        if (nextSkillFriend == EFObjectID.HID_Unknow)
        {
            return true;
        }
        else
        {
            for (int i = 0; i < mFriendHeros.Count; i++)
            {
                if (nextSkillFriend == mFriendHeros[i].objectID)
                {
                    if (mFriendHeros[i].State == EFStateID.STATE_Destroy)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Gate for friendly hero skills: only the drawn spender may cast, and only when the pool is
    /// strictly above cost. The spender is not redrawn after a cast, so it keeps the right until it
    /// is destroyed. With a pool of 50, a cost of 30 leaves 20, while a cost of 50 returns false.
    /// </summary>
    public bool UpdateFriendSkillValue(float cost, EFObjectID heroID)
    {
        bool result = false;
        if (CheckFriendUnvoidSkill(heroID))
        {
            NextSkillFriendID();
        }
        if (heroID == nextSkillFriend && friendSkillValue > cost)
        {
            result = true;
            friendSkillValue -= cost;
            if (friendSkillValue < 0)
            {
                friendSkillValue = 0;
            }
        }
        return result;
    }

    /// <summary>
    /// Enemy twin of UpdateFriendSkillValue, using the enemy pool and the enemy spender.
    /// </summary>
    public bool UpdateEnemySkillValue(float cost, EFObjectID heroID)
    {
        bool result = false;
        if (CheckUnvoidEnemySkill(heroID))
        {
            NextSkillEnemyID();
        }
        if (heroID == nextSkillEnemy && enemySkillValue > cost)
        {
            result = true;
            enemySkillValue -= cost;
            if (enemySkillValue < 0)
            {
                enemySkillValue = 0;
            }
        }
        return result;
    }

    /// <summary>
    /// Sends the given state with zero delay to every army in both army dictionaries held by the
    /// base manager.
    /// </summary>
    public void StopAll(EFStateID state)
    {
        foreach (int armyID in mDictArmy.Keys)
        {
            MessageRouter.instance.SendSetStateMessage(state, armyID, armyID, 0f);
        }
        foreach (int armyID in mDictEnemyArmy.Keys)
        {
            MessageRouter.instance.SendSetStateMessage(state, armyID, armyID, 0f);
        }
    }

    /// <summary>
    /// Ends, for every placed hero, the temporary HP fill started in InitHeroBattle.
    /// </summary>
    public void RecoverHeroHP()
    {
        for (int i = 0; i < mEnemyHeros.Count; i++)
        {
            mEnemyHeros[i].HpFillTempEnd();
        }
        for (int i = 0; i < mFriendHeros.Count; i++)
        {
            mFriendHeros[i].HpFillTempEnd();
        }
    }

    /// <summary>
    /// Auto skills go straight to Run. Manual skills wait in Select, with their data and item code
    /// saved for OnPress. Passive skills change nothing here.
    /// </summary>
    public void TrigAvaterSkill(AvaterSkillBasePredefinedData data, string itemCode)
    {
        if (data.TrigType == EConfig.SkillTrigType.Auto)
        {
            avaterSkillStatus = pvpAvaterSkillStatus.Run;
        }
        else if (data.TrigType == EConfig.SkillTrigType.Manual)
        {
            avaterSkillStatus = pvpAvaterSkillStatus.Select;
            mSelectSkill = data;
            mSelectrItemCode = itemCode;
            mPvPBattleUI.ClearSelectIcon();

        }
        else if (data.TrigType == EConfig.SkillTrigType.Passive)
        {

        }  
    }

    /// <summary>
    /// Before the start this only runs the countdown; after it, each pool refills every frame.
    /// Pools are clamped only once they are over the cap, so a value can pass it by one frame's
    /// refill. With maxSkill 100, speed 10 and a 0.1 s frame, 99.5 becomes 100.5 and is cut back to
    /// 100 on the next frame.
    /// </summary>
    void Update()
    {
        if (isBattleStart)
        {
            if (friendSkillValue > maxSkill) 
            {
                friendSkillValue = maxSkill; 
            }
            else 
            {
                friendSkillValue += skillRecoverSpeed * Time.deltaTime; 
            }
            if (enemySkillValue > maxSkill)
            {
                enemySkillValue = maxSkill;
            }
            else
            {
                enemySkillValue += skillRecoverSpeed * Time.deltaTime;
            }
            if (avaterSkillStatus == pvpAvaterSkillStatus.Idel || avaterSkillStatus == pvpAvaterSkillStatus.Select)
            {
                // Keys are copied into an array first, so the loop writes values without
                // enumerating Keys at the same time.
                EConfig.SkillType[] typeKeys = new EConfig.SkillType[avaterSkillValue.Keys.Count];
                avaterSkillValue.Keys.CopyTo(typeKeys, 0);
                for (int i = 0; i < avaterSkillValue.Keys.Count; i++)
                {
                    EConfig.SkillType key = typeKeys[i];
                    if (avaterSkillValue[key] > 999) 
                    {
                        avaterSkillValue[key] = 999; 
                    }
                    else 
                    {
                        avaterSkillValue[key] += skillRecoverSpeed * Time.deltaTime; 
                    }
                }
            }
        }
        else
        {
            // Shows whole seconds left, truncated. When time runs out it calls OnPress with no
            // object and a zero hit point, which still starts the battle only if the UI is in its
            // Battle step.
            if (startLeftTime > 0)
            {
                mPvPBattleUI.lblStartTips.text = string.Format(COCLocalization.L.OM_LeftTime,(int)startLeftTime);
                startLeftTime -= Time.deltaTime;
                if (startLeftTime < 0)
                {
                    OnPress(null, new Vector3());
                }
            }
        }
    }

    /// <summary>
    /// Handles a press on the field. The first block starts the battle once, and only when the UI
    /// is in its Battle step. Benefits and counter bonuses are applied before any army is told to
    /// seek, so units fight with their final stats. The second block places a pending manual skill
    /// at hitPos, and a single press can do both.
    /// </summary>
    public override void OnPress(GameObject obj, Vector3 hitPos)
    {
        if(mPvPBattleUI.mStep == PvPBattleUI.UIStep.Battle && !isBattleStart)
        {
            CheckFormBeneft();
            CheckAddition();
            foreach (int armyID in mDictArmy.Keys)
            {
                MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, armyID, armyID, 0f);
            }
            foreach (int armyID in mDictEnemyArmy.Keys)
            {
                MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, armyID, armyID, 0f);
            }
            // Ends the countdown and hides its label; later presses skip this block.
            isBattleStart = true;
            startLeftTime = 0;
            mPvPBattleUI.lblStartTips.gameObject.SetActive(false);
        }

        if(avaterSkillStatus == pvpAvaterSkillStatus.Select)
        {

            // The pool is emptied and the state becomes Run before the type is matched, so a type
            // with no branch below still ends in Run.
            ClearAvaterSkillValue(mSelectSkill.SkillType);
            avaterSkillStatus = pvpAvaterSkillStatus.Run;
            if (mSelectSkill.SkillType == EConfig.SkillType.Metro)
            {
                InitMetro(hitPos);
            }
            else if (mSelectSkill.SkillType == EConfig.SkillType.Cure)
            {
                InitCure(hitPos);
            }
            else if (mSelectSkill.SkillType == EConfig.SkillType.Kill)
            {
                InitKill(hitPos);
            }
            else if (mSelectSkill.SkillType == EConfig.SkillType.Ice)
            {
                InitIce(hitPos);
            }
            else if (mSelectSkill.SkillType == EConfig.SkillType.RecallDragon)
            {
                InitRecall(hitPos, EConfig.SkillType.RecallDragon);
            }
            else if (mSelectSkill.SkillType == EConfig.SkillType.RecallShadow)
            {
                InitRecall(hitPos, EConfig.SkillType.RecallShadow);
            }
        }
    }

    void InitMetro(Vector3 pos)
    {
        // The ball starts values
        float height = 10;
        // 使用技能item等级参数
        int skillLevel = XCPlayerManager.instance.GetSkillLevel(mSelectrItemCode);
        // The ball starts 10 units above the pressed point and points straight down; Atan2(10, 0)
        // gives a throw angle of π/2.
        MetroPredefinedData predefinedData = EFUtility.GetAvaterSkillPreData().GetData(EConfig.SkillType.Metro) as MetroPredefinedData;
        Vector3 startPos = pos + new Vector3(0, height, 0);
        Vector3 endPos = pos;
        Vector3 playerDir = (endPos - startPos).normalized;
        float throwAngle = Mathf.Atan2(height, 0);
        // Initiates the ball
        FireStormBallAvater avatar = Instantiate(mMetroBall, startPos, Quaternion.identity) as FireStormBallAvater;
        avatar.transform.position = startPos;
        avatar.Init(predefinedData, skillLevel, playerDir, throwAngle);
        // Consumes the item as soon as the ball is launched.
        UseSkillItem();

    }

    /// <summary>
    /// Spawns the cure effect at the pressed point at the item's skill level, then consumes the
    /// item.
    /// </summary>
    void InitCure(Vector3 pos)
    {
        int skillLevel = XCPlayerManager.instance.GetSkillLevel(mSelectrItemCode);
        CurePredefinedData predefinedData = EFUtility.GetAvaterSkillPreData().GetData(EConfig.SkillType.Cure) as CurePredefinedData;

        Vector3 startPos = pos;
        CureAvater avatar = Instantiate(mCureBall, startPos, Quaternion.identity) as CureAvater;
        avatar.transform.position = startPos;
        avatar.Init(predefinedData, skillLevel);
        UseSkillItem();
    }

    /// <summary>
    /// Spawns the kill effect at the pressed point at the item's skill level, then consumes the
    /// item.
    /// </summary>
    void InitKill(Vector3 pos)
    {
        // 使用技能item等级参数
        int skillLevel = XCPlayerManager.instance.GetSkillLevel(mSelectrItemCode);
        KillPredefinedData predefinedData = EFUtility.GetAvaterSkillPreData().GetData(EConfig.SkillType.Kill) as KillPredefinedData;
        Vector3 startPos = pos;
        KillAvater avatar = Instantiate(mKillBall, startPos, Quaternion.identity) as KillAvater;
        avatar.transform.position = startPos;
        avatar.Init(predefinedData, skillLevel);
        UseSkillItem();
    }

    /// <summary>
    /// Spawns the ice effect at the pressed point at the item's skill level, then consumes the
    /// item.
    /// </summary>
    void InitIce(Vector3 pos)
    {
        // 使用技能item等级参数
        int skillLevel = XCPlayerManager.instance.GetSkillLevel(mSelectrItemCode);
        IcePredefinedData predefinedData = EFUtility.GetAvaterSkillPreData().GetData(EConfig.SkillType.Ice) as IcePredefinedData;
        Vector3 startPos = pos;
        IceAvater avatar = Instantiate(mIceBall, startPos, Quaternion.identity) as IceAvater;
        avatar.transform.position = startPos;
        avatar.Init(predefinedData, skillLevel);
        UseSkillItem();
    }

    /// <summary>
    /// Summons one friendly unit at the pressed point. Its level is skillLevel * updateLevel +
    /// avaterLevel from the upgrade row for that level, capped at the unit's upgrade count plus
    /// one. With level 3, updateLevel 2 and avaterLevel 1 the result is 7, and a unit with 4
    /// upgrade rows is cut to 5. Unlike the other skills, it ends the skill flow itself through
    /// UseItemComplete.
    /// </summary>
    void InitRecall(Vector3 pos, EConfig.SkillType recallType)
    {
        int skillLevel = XCPlayerManager.instance.GetSkillLevel(mSelectrItemCode);
        RecallPredefinedData predefinedData = EFUtility.GetAvaterSkillPreData().GetData(recallType) as RecallPredefinedData;
        AvatarData avatarData = null;
        avatarData = new AvatarData();
        avatarData.objectID = (int)predefinedData.avaterID;
        avatarData.leftTopPos = EFUtility.TwoDimenToOneDimen(EFUtility.WorldPosToMapPos(pos, ObjectType.OT_Avatar), ObjectType.OT_Avatar);
        avatarData.friend = true;
        RecallUpgradePredefinedData upgradeData = predefinedData.GetUpgradeData(skillLevel);
        // The float result is truncated toward zero before it is stored.
        avatarData.level = (WorseInt)(int)((float)skillLevel * (float)upgradeData.updateLevel + (float)upgradeData.avaterLevel);
        int avatarMaxLevel = EFUtility.GetAvatarPredefinedData().GetData(predefinedData.avaterID).upgradeData.Length + 1;
        if ((int)avatarData.level > avatarMaxLevel)
        {
            avatarData.level = (WorseInt)avatarMaxLevel;
        }
        EFObject avatar = OnCreate(avatarData);
        // The unit moves at twice its move speed, with a radius from the per-ID collider table,
        // and seeks at once.
        avatar.gameObject.AddComponent<NavMeshAgent>();
        NavMeshAgent na = avatar.gameObject.GetComponent<NavMeshAgent>();
        // 初始化幽灵单位有些参数要特殊处理
        na.radius = checkColliderSize(predefinedData.avaterID);
        na.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
        na.speed = (avatar as Army).moveSpeed * 2;
        avatar.SetNavMashAgent(na);
        SetShadow(avatar, true);
        MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, avatar.uID, avatar.uID, 0f);
        XCEffectManager.instance.EffectRecall(avatar.gameObject.transform.position, avatar.gameObject.transform);
        UseSkillItem();
        UseItemComplete();
    }

    /// <summary>
    /// Consumes one use of the selected skill item by pushing an inventory use event with that
    /// item's guid; GetItemByCode must return an item for mSelectrItemCode.
    /// </summary>
    public void UseSkillItem()
    {
        ValvaTix.Item item = XCItemDataManager.Instance.GetItemByCode(mSelectrItemCode);

        EvtInvUseItem evt = new EvtInvUseItem();
        evt.setTargetAndGuid(
            EvtInvUseItem.ToWhat.Skill,
            item.item_guid,
            (UIItemRef)null);

        WorseAgent.PushMessage(evt);
    }

    /// <summary>
    /// For each hero on both sides, applies its form's benefits to every army it summoned, when the
    /// form has benefits, and always to the hero itself.
    /// </summary>
    void CheckFormBeneft()
    {
        for (int i = 0; i < mFriendHeros.Count; i++)
        {
            PVPForm pvpForm = PvPPredefinedData.Instance.pvpForm[mFriendHeros[i].heroData.PvPFormID];
            if (pvpForm.benefits.Length > 0)
            {
                for (int j = 0; j < mFriendHeros[i].mRecall.mCallArmyList.Length; j++)
                {
                    CalcBenefit(mFriendHeros[i].mRecall.mCallArmyList[j] as Army, pvpForm.benefits);
                }
            }
            CalcBenefit(mFriendHeros[i], pvpForm.benefits);
        }
        for (int i = 0; i < mEnemyHeros.Count; i++)
        {
            PVPForm pvpForm = PvPPredefinedData.Instance.pvpForm[mEnemyHeros[i].heroData.PvPFormID];
            if (pvpForm.benefits.Length > 0)
            {
                for (int j = 0; j < mEnemyHeros[i].mRecall.mCallArmyList.Length; j++)
                {
                    CalcBenefit(mEnemyHeros[i].mRecall.mCallArmyList[j] as Army, pvpForm.benefits);
                }
            }
            CalcBenefit(mEnemyHeros[i], pvpForm.benefits);
        }
    }

    /// <summary>
    /// Each benefit multiplies a stat by its value plus the shrine bonus: value 1.2 with shrine 0.1
    /// turns 1000 HP into 1300. Entries apply in turn, so two hp entries compound. Integer stats
    /// are truncated after the multiply, and other attributes are ignored.
    /// </summary>
    void CalcBenefit(Army army, FormBinifit[] benifits)
    {
        float shrineValue = Shrine.GetPvpAddtionalEffect();
        foreach (FormBinifit binifit in benifits)
        {
            float effectValue = (float)binifit.value + shrineValue;
            switch(binifit.att)
            {
                case EConfig.Attrs.hp:
                    army.curHP = (int)((float)army.curHP * effectValue);
                    army.totalHP = (int)((float)army.totalHP * effectValue);
                    break;
                case EConfig.Attrs.hit:
                    army.attackComponent.damage = (WorseInt)(int)((int)army.attackComponent.damage * effectValue);
                    break;
                case EConfig.Attrs.speed:
                    army.moveSpeed = army.moveSpeed * effectValue;
                    break;
                case EConfig.Attrs.attackRange:
                    army.attackComponent.areaRange = (float)army.attackComponent.areaRange * effectValue;
                    break;
            }
        }
    }

    /// <summary>
    /// Shows one tip per benefit; an attribute with no text passes an empty string.
    /// </summary>
    void UpdateFormTips(Hero hero, FormBinifit[] formBenefits)
    {
        foreach (FormBinifit binifit in formBenefits)
        {
            string content = string.Empty;
            if(binifit.att == EConfig.Attrs.hp)
            {
                content = COCLocalization.L.IBT_LifeUp;
            }
            else if (binifit.att == EConfig.Attrs.hit)
            {
                content = COCLocalization.L.IBT_AttackUp;
            }
            else if (binifit.att == EConfig.Attrs.speed)
            {
                content = COCLocalization.L.IBT_SpeedUp;
            }
            else if (binifit.att == EConfig.Attrs.attackRange)
            {
                content = COCLocalization.L.IBT_RangeUp;
            }
            hero.UpdataFightAttUp(content);
        }
    }

    /// <summary>
    /// Compares each hero with the targetHero that SetHeroTarget assigned, so targets must be set
    /// first. A form or army match applies that attack factor to every summoned army. A hero match
    /// applies the hero factor to the hero itself. Each match also shows its tip on the hero.
    /// </summary>
    void CheckAddition()
    {
        for (int i = 0; i < mFriendHeros.Count; i++)
        {
            EFObjectID myFormID = PvPPredefinedData.Instance.pvpForm[mFriendHeros[i].heroData.PvPFormID].formID;
            EFObjectID myArmyID = mFriendHeros[i].PvPArmyID;
            EFObjectID myHeroID = (EFObjectID)mFriendHeros[i].heroData.objectID;
            bool sameFormAddition = CheckFormAddition(myFormID, PvPPredefinedData.Instance.pvpForm[mFriendHeros[i].targetHero.heroData.PvPFormID].formID);
            bool sameArmyAddition = CheckArmyAddition(myArmyID, mFriendHeros[i].targetHero.PvPArmyID);
            bool sameHeroAddition = CheckHeroAddition(myHeroID, (EFObjectID)mFriendHeros[i].targetHero.heroData.objectID);
            for (int j = 0; j < mFriendHeros[i].mRecall.mCallArmyList.Length; j++)
            {
                if (sameFormAddition)
                {
                    (mFriendHeros[i].mRecall.mCallArmyList[j] as Army).ArmyAddition(GetFormAddition(myFormID));
                }
                if (sameArmyAddition)
                {
                    (mFriendHeros[i].mRecall.mCallArmyList[j] as Army).ArmyAddition(GetArmyAddition(myArmyID));
                }
            }
            if (sameHeroAddition)
            {
                mFriendHeros[i].ArmyAddition(GetHeroAddition(myHeroID));
                mFriendHeros[i].UpdataFightTips(HeroFightTips.FightTipType.AttackHeroUp, 0);
            }
            if (sameFormAddition)
            {
                mFriendHeros[i].UpdataFightTips(HeroFightTips.FightTipType.AttackFormUp, 0);
            }
            if (sameArmyAddition)
            {
                mFriendHeros[i].UpdataFightTips(HeroFightTips.FightTipType.AttackArmyUp, 0);
            }
        }
        for (int i = 0; i < mEnemyHeros.Count; i++)
        {
            EFObjectID myFormID = PvPPredefinedData.Instance.pvpForm[mEnemyHeros[i].heroData.PvPFormID].formID;
            EFObjectID myArmyID = mEnemyHeros[i].PvPArmyID;
            EFObjectID myHeroID = (EFObjectID)mEnemyHeros[i].heroData.objectID;
            bool sameFormAddition = CheckFormAddition(myFormID, PvPPredefinedData.Instance.pvpForm[mEnemyHeros[i].targetHero.heroData.PvPFormID].formID);
            bool sameArmyAddition = CheckArmyAddition(myArmyID, mEnemyHeros[i].targetHero.PvPArmyID);
            bool sameHeroAddition = CheckHeroAddition(myHeroID, (EFObjectID)mEnemyHeros[i].targetHero.heroData.objectID);
            for (int j = 0; j < mEnemyHeros[i].mRecall.mCallArmyList.Length; j++)
            {
                if (sameFormAddition)
                {
                    (mEnemyHeros[i].mRecall.mCallArmyList[j] as Army).ArmyAddition(GetFormAddition(myFormID));
                }
                if (sameArmyAddition)
                {
                    (mEnemyHeros[i].mRecall.mCallArmyList[j] as Army).ArmyAddition(GetArmyAddition(myArmyID));
                }
            }
            if (sameHeroAddition)
            {
                mEnemyHeros[i].ArmyAddition(GetHeroAddition(myHeroID));
                mEnemyHeros[i].UpdataFightTips(HeroFightTips.FightTipType.AttackHeroUp, 0);
            }
            if (sameFormAddition)
            {
                mEnemyHeros[i].UpdataFightTips(HeroFightTips.FightTipType.AttackFormUp, 0);
            }
            if (sameArmyAddition)
            {
                mEnemyHeros[i].UpdataFightTips(HeroFightTips.FightTipType.AttackArmyUp, 0);
            }
        }
    }

    /// <summary>
    /// True when any table entry for myFormID lists targetFormID. Every entry with that formID is
    /// searched, not only the first.
    /// </summary>
    bool CheckFormAddition(EFObjectID myFormID, EFObjectID targetFormID)
    {
        foreach (FormAddition formAddition in PvPPredefinedData.Instance.pvpFormAddition)
        {
            if (formAddition.formID == myFormID)
            {
                foreach (EFObjectID id in formAddition.targetFormID)
                {
                    if (targetFormID == id)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Same search over the army counter table.
    /// </summary>
    bool CheckArmyAddition(EFObjectID myArmyID, EFObjectID targetArmyID)
    {
        foreach (ArmyAddition armyAddition in PvPPredefinedData.Instance.pvpArmyAddition)
        {
            if (armyAddition.armyID == myArmyID)
            {
                foreach (EFObjectID id in armyAddition.targetArmyID)
                {
                    if (targetArmyID == id)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Same search over the hero counter table.
    /// </summary>
    bool CheckHeroAddition(EFObjectID myHeroID, EFObjectID targetHeroID)
    {
        foreach (HeroAddition heroAddition in PvPPredefinedData.Instance.pvpHeroAddition)
        {
            if (heroAddition.heroID == myHeroID)
            {
                foreach (EFObjectID id in heroAddition.targetHeroID)
                {
                    if (targetHeroID == id)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Attack factor from the first entry for this form, or 1 when there is none.
    /// </summary>
    float GetFormAddition(EFObjectID formID)
    {
        foreach (FormAddition formAddition in PvPPredefinedData.Instance.pvpFormAddition)
        {
            if (formAddition.formID == formID)
            {
                return (float)formAddition.attackAddition;
            }
        }
        return 1;
    }

    float GetArmyAddition(EFObjectID armyID)
    {
        foreach (ArmyAddition armyAddition in PvPPredefinedData.Instance.pvpArmyAddition)
        {
            if (armyAddition.armyID == armyID)
            {
                return (float)armyAddition.attackAddition;
            }
        }
        return 1;
    }

    float GetHeroAddition(EFObjectID heroID)
    {
        foreach (HeroAddition heroAddition in PvPPredefinedData.Instance.pvpHeroAddition)
        {
            if (heroAddition.heroID == heroID)
            {
                return (float)heroAddition.attackAddition;
            }
        }
        return 1;
    }

    /// <summary>
    /// Friends get a move destination of +moveDistance and enemies -moveDistance. Each hero's
    /// summoned armies then get their point target, and the hero gets its target hero, both chosen
    /// from the other side by the same slot preference.
    /// </summary>
    public void SetHeroTarget()
    {
        for (int i = 0; i < mFriendHeros.Count; i++)
        {
            mFriendHeros[i].SetMoveDest(PvPPredefinedData.Instance.moveDistance);
        }
        for (int i = 0; i < mEnemyHeros.Count; i++)
        {
            mEnemyHeros[i].SetMoveDest(-PvPPredefinedData.Instance.moveDistance);
        }
        for (int i = 0; i < mFriendHeros.Count; i++)
        {
            for (int j = 0; j < mFriendHeros[i].mRecall.mCallArmyList.Length; j++)
            {
                (mFriendHeros[i].mRecall.mCallArmyList[j] as Army).mPointTarget = FindEnemyTargetArmy(mFriendHeros[i].heroData, true);
            }
            FindEnemyTargetHero(mFriendHeros[i], true);
        }
        for (int i = 0; i < mEnemyHeros.Count; i++)
        {
            for (int j = 0; j < mEnemyHeros[i].mRecall.mCallArmyList.Length; j++)
            {
                (mEnemyHeros[i].mRecall.mCallArmyList[j] as Army).mPointTarget = FindEnemyTargetArmy(mEnemyHeros[i].heroData, false);
            }
            FindEnemyTargetHero(mEnemyHeros[i], false);
        }
    }

    /// <summary>
    /// Each row of randomList belongs to one slot and lists opponent slots in order of preference;
    /// the first slot that holds an opponent hero wins. A friend in slot 1 tries enemy slots 1, 4,
    /// 5, 3, 0 and 2. With no match, targetHero is the first opponent and mPointTarget is left
    /// unchanged. PvPPos must lie between 0 and 5.
    /// </summary>
    void FindEnemyTargetHero(Hero hero,bool friend)
    {
        int[,] randomList = { 
            { 0, 3, 4, 1, 5, 2 },
            { 1, 4, 5, 3, 0, 2 },
            { 2, 5, 4, 1, 3, 0 },
            { 3, 0, 4, 1, 5, 2 },
            { 4, 1, 5, 3, 0, 2 },
            { 5, 2, 4, 1, 3, 0 }};
        int myPos = hero.heroData.PvPPos;
        if (friend)
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < mEnemyHeros.Count; j++)
                {
                    if (mEnemyHeros[j].heroData.PvPPos == randomList[myPos, i])
                    {
                        hero.targetHero = mEnemyHeros[j];
                        hero.mPointTarget = GetSimpleTarget(mEnemyHeros[j]);
                        return;
                    }
                }
            }
            hero.targetHero = mEnemyHeros[0];
        }
        else
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < mFriendHeros.Count; j++)
                {
                    if (mFriendHeros[j].heroData.PvPPos == randomList[myPos, i])
                    {
                        hero.targetHero = mFriendHeros[j];
                        hero.mPointTarget = GetSimpleTarget(mFriendHeros[j]);
                        return;
                    }
                }
            }
            hero.targetHero = mFriendHeros[0];
        }
    }

    /// <summary>
    /// Wraps one object as a one-element target array.
    /// </summary>
    EFObject[] GetSimpleTarget(EFObject target)
    {
        EFObject[] eFObjects = new EFObject[1];
        eFObjects[0] = target;
        return eFObjects;
    }

    /// <summary>
    /// Uses the same slot preference as FindEnemyTargetHero, but returns the chosen opponent's
    /// summoned armies, or that hero alone when it has none. With no match it returns the first
    /// opponent's armies.
    /// </summary>
    EFObject[] FindEnemyTargetArmy(HeroData data, bool friend)
    {
        int[,] randomList = { 
            { 0, 3, 4, 1, 5, 2 },
            { 1, 4, 5, 3, 0, 2 },
            { 2, 5, 4, 1, 3, 0 },
            { 3, 0, 4, 1, 5, 2 },
            { 4, 1, 5, 3, 0, 2 },
            { 5, 2, 4, 1, 3, 0 }};
        int myPos = data.PvPPos;
        if (friend)
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < mEnemyHeros.Count; j++)
                {
                    if (mEnemyHeros[j].heroData.PvPPos == randomList[myPos, i])
                    {
                        if (mEnemyHeros[j].mRecall.mCallArmyList.Length > 0)
                        {
                            return mEnemyHeros[j].mRecall.mCallArmyList;
                        }
                        else
                        {
                            return GetSimpleTarget(mEnemyHeros[j]);
                        }
                    }
                }
            }
            return mEnemyHeros[0].mRecall.mCallArmyList;
        }
        else
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < mFriendHeros.Count; j++)
                {
                    if (mFriendHeros[j].heroData.PvPPos == randomList[myPos, i])
                    {
                        if (mFriendHeros[j].mRecall.mCallArmyList.Length > 0)
                        {
                            return mFriendHeros[j].mRecall.mCallArmyList;
                        }
                        else
                        {
                            return GetSimpleTarget(mFriendHeros[j]);
                        }
                    }
                }
            }
            return mFriendHeros[0].mRecall.mCallArmyList;
        }

    }

    EFObject SearchCloseTarget()
    {
        return null;
    }

    /// <summary>
    /// Chooses the state machine by object ID. IDs 202 to 214 get ArmyStateMachine_BattleMode, and
    /// IDs 601 to 607 that are Hero instances get HeroStateMachine. No other object gets one here.
    /// </summary>
    protected override void AttachStateMachine(EFObject obj)
    {
        if ((int)obj.objectID >= 202 && (int)obj.objectID < 215)
        {
            EFStateMachine stateMachine = obj.gameObject.AddComponent<ArmyStateMachine_BattleMode>();
            obj.SetStateMachine(stateMachine);
        }
        else if ((int)obj.objectID > 600 && (int)obj.objectID < 608)
        {
            Hero hero = obj as Hero;
            if (hero != null)
            {
                EFStateMachine stateMachine = null;
                stateMachine = obj.gameObject.AddComponent<HeroStateMachine>();
                obj.SetStateMachine(stateMachine);
            }
        }
    }

    /// <summary>
    /// Star count is not tracked in this scene.
    /// </summary>
    protected override void UpdateStarCount(int star)
    {

    }

    /// <summary>
    /// Damage percent is not tracked in this scene.
    /// </summary>
    protected override void UpdateDamagePercent(int percent)
    {

    }

    /// <summary>
    /// Lays out a hero's reinforcements from its form grid. The base cell is the hero's cell moved
    /// HeroYSpread back. Each "1" marks a spot, and the last string is row 0, nearest the hero.
    /// Columns are centred: with 5 columns and xSpread 2, offsets are -4, -2, 0, 2 and 4.
    /// </summary>
    public override void OnSupportCall(EFObjectID armyId, int level, Vector3 originPos, bool friend, EFObject[] callArmyList, int formType)
    {
        MapPos mapPos = EFUtility.WorldPosToMapPos(originPos, ObjectType.OT_Avatar);
        if (friend)
        {
            mapPos.y -= PvPPredefinedData.Instance.HeroYSpread;
        }
        else
        {
            mapPos.y += PvPPredefinedData.Instance.HeroYSpread;
        }
        int columns = (int)PvPPredefinedData.Instance.ArmyMaxPos.x;
        int rows = (int)PvPPredefinedData.Instance.ArmyMaxPos.y;
        int ySpread = (int)PvPPredefinedData.Instance.ArmySpread.y;
        int xSpread = (int)PvPPredefinedData.Instance.ArmySpread.x;
        List<MapPos> mapPosList = new List<MapPos>();
        string[] markedString = PvPPredefinedData.Instance.pvpForm[formType].form;
        for (int i = 0; i < rows; i++)
        {
            string myLineString = markedString[rows - 1 - i];
            for (int j = 0; j < columns; j++)
            {
                if (myLineString.Substring(j, 1) == "1")
                {
                    MapPos tempMapPos = new MapPos(mapPos);
                    tempMapPos.x += j * xSpread - columns / 2 * xSpread;
                    if (friend)
                    {

                        tempMapPos.y -= i * ySpread;
                    }
                    else
                    {
                        tempMapPos.y += i * ySpread;
                    }
                    mapPosList.Add(tempMapPos);
                }
            }
        }
        // Only empty or destroyed slots are refilled, so a repeat call replaces losses and keeps
        // living units. Slot i uses spot i, so the form needs at least as many marked spots as
        // callArmyList has slots.
        for (int i = 0; i < callArmyList.Length; i++)
        {
            if (callArmyList[i] == null || (callArmyList[i] as EFAvatar).State == EFStateID.STATE_Destroy)
            {
                mapPos = mapPosList[i];
                AvatarData avatarData = null;
                avatarData = new AvatarData();
                avatarData.objectID = (int)armyId;
                avatarData.leftTopPos = EFUtility.TwoDimenToOneDimen(mapPos, ObjectType.OT_Avatar);
                avatarData.friend = friend;
                avatarData.level = (WorseInt)level;
                callArmyList[i] = OnCreate(avatarData);
                if (friend)
                {
                    (callArmyList[i] as EFAvatar).anim.DirectChange(new Vector3(0, 0, 1));
                }
                else
                {
                    (callArmyList[i] as EFAvatar).anim.DirectChange(new Vector3(0, 0, -1));
                }
                callArmyList[i].gameObject.AddComponent<NavMeshAgent>();
                NavMeshAgent na = callArmyList[i].gameObject.GetComponent<NavMeshAgent>();
                // 初始化幽灵单位有些参数要特殊处理
                na.radius = checkColliderSize(armyId);
                na.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
                na.speed = (callArmyList[i] as Army).moveSpeed * 2;
                callArmyList[i].SetNavMashAgent(na);
                if (friend)
                {
                    (callArmyList[i] as EFAvatar).SetMoveDest(PvPPredefinedData.Instance.moveDistance);
                }
                else
                {
                    (callArmyList[i] as EFAvatar).SetMoveDest(-PvPPredefinedData.Instance.moveDistance);
                }
                SetShadow(callArmyList[i], friend); 
                // Units created during the countdown wait; once the battle has started they are
                // sent to seek at once.
                if (isBattleStart)
                {
                    MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, callArmyList[i].uID, callArmyList[i].uID, 0f);
                }
            }
        }
    }

    /// <summary>
    /// Returns the default radius unless pvpColliderSize has an entry for this ID; with several
    /// entries the last one wins.
    /// </summary>
    float checkColliderSize(EFObjectID objectID)
    {
        float result = PvPPredefinedData.Instance.defaultColliderSize;
        for (int i = 0; i < PvPPredefinedData.Instance.pvpColliderSize.Length; i++)
        {
            PVPColliderSize data = PvPPredefinedData.Instance.pvpColliderSize[i];
            if (data.targetID == objectID)
            {
                result = data.size;
            }
        }
        return result;
    }

    /// <summary>
    /// Switches the child "Shadow" sprite to the player or the opponent shadow, so every object
    /// passed in needs that child with a tk2dSprite.
    /// </summary>
    static void SetShadow(EFObject root, bool isFriend)
    {
        tk2dSprite shadow = root.transform.Find("Shadow").GetComponent<tk2dSprite>();
        shadow.spriteId = shadow.GetSpriteIdByName(isFriend ? "NpcShadowsPlayer" : "NpcShadowsOpponent");
    }
}
