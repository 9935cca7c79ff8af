/*
 * Drives the main town HUD: player name, level and experience bar, gem and reputation counts,
 * shield timer and badge counts on the shortcut buttons, plus click handlers that open other
 * panels. Start reads the player's current state once. Update then polls PlayerData's NeedUpdate
 * flags, handling at most one flag per frame and clearing it. Experience gains are animated by
 * draining the pending amount in PlayerData.ExpBK in ten equal steps, one every expUpdateTime
 * seconds, and crossing a level boundary starts the level-up coroutine. Slower work, such as the
 * shield text and badge counts, runs once every updateTime seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuildUI : MonoBehaviour
{
    /// <summary>
    /// Number of equal steps a pending experience gain is split into for the bar animation.
    /// </summary>
    private const int ExpStepNum = 10;

    private PlayerData ptrPlayerData = null;
    public UILabel LevelTxt = null;
    public UISlider ExpBar = null;

    /// <summary>
    /// Experience value currently shown; it trails PlayerData's real experience while an animation
    /// runs.
    /// </summary>
    private float expCur = 0f;

    /// <summary>
    /// Accumulates frame time for the slower refresh that runs every updateTime seconds.
    /// </summary>
    private float deltaTime = 0f;

    private float updateTime = 3f;
    //经验增加时第帧 +1 时经验需要更新的时间
    private float expUpdateTime = 0.03f;
    /// <summary>
    /// Accumulates frame time for the experience tick. It is not reset while the level-up animation
    /// shows, so the next tick fires as soon as the animation closes.
    /// </summary>
    private float expDeltaTime = 0f;
    //自动增加经验EXP_STEP
    private float expStep;

    /// <summary>
    /// Level of the shown experience; each tick compares the new level against it to detect a level
    /// boundary crossing.
    /// </summary>
    private float levelBk = 0f;
    /// <summary>
    /// True while a gain is being animated; the tick in Update advances expCur only then.
    /// </summary>
    private bool inAddExp = false;

    //样式
    public UILabel NameTxt;

    public UILabel WorkerNumTxt;

    //标签相关
    public UILabel GemNumTxt;
    public UILabel EventScoreNumTxt;
    public GameObject EventScoreRoot;
    public UILabel ReputePointTxt;
    public UILabelEx lblShieldTime;

    public GameObject Shield;
    public GameObject mBuildSpeedUI;

    //特殊功能相关
    public GameObject achievementBtn;
    public GameObject achievementTip;
    public UILabel completeNumTxt;
    public TaskPopBubbleUI taskPopup;

    //登陆日志快捷按钮图标
    public GameObject LogTips;
    public UILabel LogTipNum;

    //背包快捷按钮图标
    public GameObject BagTips;
    public UILabel BagTipNum;

    //每日礼物快捷按钮图标
    public GameObject FortuneTips;
    public UILabel FortuneTipNum;

    //被进攻日志快捷按钮图标
    public GameObject fedTips;
    public UILabel fedTipNum;

    public GameObject btnOpenBag;

    //头像
    public LogoUI logoIcon;

    //背包需要提示的道具
    private XCItemDataManager mDataMgr;
    private BagItemData mBagItemData;
    /// <summary>
    /// Distinct item codes taken from the gift configs in Start; CheckForturn counts bag items with
    /// these codes.
    /// </summary>
    private List<string> itemCode = new List<string>();

    /// <summary>
    /// The raw z component of this sprite's local rotation doubles as the expanded or collapsed
    /// flag for extendButton, with zero meaning collapsed.
    /// </summary>
    public UISprite stretchSpr;
    public UILabel txtTime;
    public GameObject extendButton;
    public GameObject WelfareTips;
    public UILabel DailyTaskTip;

    public TournamentIcon tournamentIcon;

    public OnlineBonusClick onlineBounsButton;
    public OnlineBonusUI onlineBounsPart;

    public LanternUI lanternPart;

    // Button for open building edit UI
    public GameObject mBtnEditMode;

    /// <summary>
    /// Hides the extend panel before Start reads the stretch state.
    /// </summary>
    private void Awake()
    {
        extendButton.SetActive(false);
    }

    void Start()
    {
        ptrPlayerData = XCPlayerManager.instance.Player;
        achievementTip.SetActive(false);

        LogTips.SetActive(false);
        FortuneTips.SetActive(false);
        BagTips.SetActive(false);

        // Seeds the shown experience from the real value so the first animation starts there; the
        // level text and the bar fraction both come from one PlayerExp2Level call.
        expCur = ptrPlayerData.GetExp();
        float curLevelPercent;
        LevelTxt.text = "Lv" + EFUtility.PlayerExp2Level((int)expCur, out curLevelPercent).ToString();
        ExpBar.sliderValue = curLevelPercent;
        // Caches the item manager and its bag data; CheckBag and CheckForturn repeat the same null
        // check before use.
        if (null == mDataMgr)
        {
            mDataMgr = XCItemDataManager.Instance;
            mBagItemData = mDataMgr.SelfData;
        }
        // Duplicate gift item codes are skipped so a bag item's stack is not counted twice in
        // CheckForturn.
        foreach (GiftConfig cfg in ItemAssets.Instance.cnf_item_gifts)
        {
            if (!itemCode.Contains(cfg.item_code))
            {
                itemCode.Add(cfg.item_code);
            }
        }

        UpdateAchievementAndTaskClaimable();

        RuntimeTask task = RuntimeTask.HeadTask;
        if (task != null)
        {
            taskPopup.Show(task);
        }
        else
        {
            taskPopup.Hide(true);
        }

        // Restores extendButton visibility from the sprite's current rotation, using the same zero
        // test as OnStretchClick.
        Quaternion temp = stretchSpr.transform.localRotation;
        if (temp.z == 0)
        {
            extendButton.SetActive(false);
        }
        else
        {
            extendButton.SetActive(true);
        }

        // Assigns EventScore to itself so whatever its setter does runs once at startup.
        EmpireTaskExtraData.Instance.EventScore = EmpireTaskExtraData.Instance.EventScore;

        // Pre close Button
		mBuildSpeedUI.SetActive (false);
        // The edit-mode button shows only from town center level 4 upward.
        if (XCPlayerManager.instance.Player.GetTownCenterLevel() < 4)
        {
            mBtnEditMode.SetActive(false);
        }
        else
        {
            mBtnEditMode.SetActive(true);
        }

        //	update event daily
        int dailyTipNum = XCPlayerManager.instance.eventDataList.Count;
        // The daily-event badge shows the event count, and its parent object is hidden when the
        // list is empty.
        GameObject tempDailyTipObj = DailyTaskTip.transform.parent.gameObject;
        if (dailyTipNum > 0)
        {
            DailyTaskTip.text = dailyTipNum.ToString();
        }
        tempDailyTipObj.SetActive(dailyTipNum > 0);
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    /// <summary>
    /// Hides the daily badge once the player opens the panel.
    /// </summary>
    void OnDailyTaskClick()
    {
        DailyTaskTip.transform.parent.gameObject.SetActive(false);
        DailyTaskUI.Display();
    }

    /// <summary>
    /// Opens the welfare panel at once if gift config data is already loaded or there is no gift
    /// event. Otherwise it requests the gift configs for a fixed list of six ids and opens the
    /// panel from the callback.
    /// </summary>
    void OnWelfareClick()
    {
        if (XCPlayerManager.instance.mEmpireGiftConfigWelData.Count > 0 || XCPlayerManager.instance.GetEmpireGiftEvent() == null)
        {
            OnWelfareClickHandle(true);
        }
        else
        {
            ArrayList tempList = new ArrayList();
            tempList.Add(321);
            tempList.Add(322);
            tempList.Add(323);
            tempList.Add(325);
            tempList.Add(326);
            tempList.Add(327);
            new EvGetUnionGiftConfig(OnWelfareClickHandle, tempList, false);
        }
    }

    /// <summary>
    /// Opens the panel whatever the request result; ret is not read.
    /// </summary>
    void OnWelfareClickHandle(bool ret)
    {
        WelfareUI.instance.Display();
    }

    void OnBounsClick()
    {
        onlineBounsPart.Init();
    }

    public void OnClickHeroFind()
    {
        FALeaderboard.Show(false);
    }

    /// <summary>
    /// The NeedUpdate flags are tested in an else-if chain, so only the first set flag is handled
    /// per frame; the others stay set and are handled on later frames.
    /// </summary>
    void Update()
    {
        if (ptrPlayerData.NeedUpdateNickNameUI)
        {
            NameTxt.text = ptrPlayerData.GetNickName();
            ptrPlayerData.NeedUpdateNickNameUI = false;
        }
        else if (ptrPlayerData.NeedUpdateExpUI)
        {
            // A nonzero pending gain starts the animation. expStep is a tenth of ExpBK, so ExpBK
            // 50 gives steps of 5, and levelBk records the level of the currently shown value.
            if (ptrPlayerData.ExpBK != 0)
            {
                inAddExp = true;
                expStep = ptrPlayerData.ExpBK / ExpStepNum;
                levelBk = EFUtility.PlayerExp2Level((int)expCur);
            }

            ptrPlayerData.NeedUpdateExpUI = false;
        }
        else if (ptrPlayerData.NeedUpdateGemUI)
        {
            GemNumTxt.text = ptrPlayerData.GetGem().ToString();
            ptrPlayerData.NeedUpdateGemUI = false;
        }
        else if (ptrPlayerData.NeedUpdateAcheivePointUI)
        {
            ReputePointTxt.text = ptrPlayerData.GetAcheivePoint().ToString();
            ptrPlayerData.NeedUpdateAcheivePointUI = false;
        }
        else if (ptrPlayerData.NeedUpdateLogoUI)
        {
            logoIcon.SetLogoIcon(XCPlayerManager.instance.Player.CurLogo);
            ptrPlayerData.NeedUpdateLogoUI = false;
        }
        else if (ptrPlayerData.NeedUpdateTourUI)
        {
            tournamentIcon.SetIcon((int)XCPlayerManager.instance.Player.mTournamentRank);
            ptrPlayerData.NeedUpdateTourUI = false;
        }

        // The experience tick also refreshes the clock label, which shows local time only when the
        // saved timeFlag setting is 1.
        expDeltaTime += Time.deltaTime;
        if (expDeltaTime > expUpdateTime)
        {
            if (XCSaveDataManager.instance.configData.timeFlag == 1)
            {
                txtTime.text = DateTime.Now.ToString("HH:mm:ss");
                txtTime.gameObject.SetActive(true);
            }
            else
            {
                txtTime.gameObject.SetActive(false);
            }
            // While the level-up animation object is active, the tick pauses and expDeltaTime
            // keeps growing.
            if (!EFGlobal.instance.levelupAnimation.gameObject.activeSelf)
            {
                expDeltaTime = 0f;
                if (inAddExp)
                {
                    // Each tick moves one step from the pending pool into the shown value.
                    expCur += expStep;
                    ptrPlayerData.ExpBK -= expStep;

                    // Clamping to the real experience ends the animation and zeroes the pool. With
                    // shown 950, real 1000 and step 5, ten ticks reach exactly 1000, and the
                    // eleventh reaches 1005, which is clamped to 1000 and stops.
                    if (expCur > ptrPlayerData.GetExp())
                    {
                        expCur = ptrPlayerData.GetExp();
                        ptrPlayerData.ExpBK = 0f;
                        inAddExp = false;
                    }
                    float percent;
                    int level = EFUtility.PlayerExp2Level((int)expCur, out percent);
                    // Crossing into a higher level logs the change, updates the label, starts the
                    // level-up coroutine, and raises both the level and town hall achievement
                    // maxima to the new level.
                    if (level > levelBk)
                    {
                        EFGlobal.instance.LogLevelUp((int)levelBk, level);
                        levelBk = level;
                        LevelTxt.text = "Lv" + level.ToString();
                        StartCoroutine(PlayLevelUpAnim(level));
                        //成就系统
                        AchievementPreData.UpdateAchievementMax((int)AchievementPreData.Type.Level, level);
                        AchievementPreData.UpdateAchievementMax((int)AchievementPreData.Type.TownHallLv, level);
                    }

                    ExpBar.sliderValue = percent;
                }
            }
        }
        deltaTime += Time.deltaTime;
        // Slow refresh every updateTime seconds: shield text first, then the shortcut badges.
        if (deltaTime > updateTime)
        {
            deltaTime = 0f;
            // A waiting text shows while the shield end time is pending. Otherwise the label shows
            // the seconds left until the shield ends, or the none text once that time has passed.
            if (XCPlayerManager.instance.Player.WaitUpdateShieldEndTimeUI)
            {
                lblShieldTime.text = COCLocalization.L.IRT_CHK_WAIT;
            }
            else if (ptrPlayerData.GetShieldTime() > EFGlobal.ServerTimeStamp)
            {
                lblShieldTime.text = EFUtility.ConvertToString(ptrPlayerData.GetShieldTime() - (int)EFGlobal.ServerTimeStamp);
            }
            else
            {
                lblShieldTime.text = COCLocalization.L.IRT_NONE;
            }

            //日志快捷按钮
            int num = XCPlayerManager.instance.CheckAllLogTipsCount();
            // Counts above 99 are shown as "!" instead of a number. The bag and fortune badges
            // below follow the same rule; the attack-report badge shows its raw count.
            if (num > 0)
            {
                LogTips.SetActive(true);
                if (num > 99)
                {
                    LogTipNum.text = "!";
                }
                else
                {
                    LogTipNum.text = num.ToString();
                }
            }
            else
            {
                LogTips.SetActive(false);
            }

            //背包快捷按钮
            num = CheckBag();
            if (num > 0)
            {
                BagTips.SetActive(true);
                if (num > 99)
                {
                    BagTipNum.text = "!";
                }
                else
                {
                    BagTipNum.text = num.ToString();
                }
            }
            else
            {
                BagTips.SetActive(false);
            }

            //福利快捷按钮
            num = CheckForturn();
            if (num > 0)
            {
                FortuneTips.SetActive(true);
                if (num > 99)
                {
                    FortuneTipNum.text = "!";
                }
                else
                {
                    FortuneTipNum.text = num.ToString();
                }
            }
            else
            {
                FortuneTips.SetActive(false);
            }

            num = EFGlobal.instance.GetUnreadReportNum();
            if (num > 0)
            {
                fedTips.SetActive(true);
                fedTipNum.text = num.ToString();
            }
            else
            {
                fedTips.SetActive(false);
            }

            //福利快捷按钮
            WelfareTips.SetActive(EFGlobal.instance.GetNewWelfare());
        }
    }

    /// <summary>
    /// Sums the stack sizes of bag items whose code is in itemCode; two matching items with stacks
    /// 3 and 2 give 5.
    /// </summary>
    int CheckForturn()
    {
        if (null == mDataMgr)
        {
            mDataMgr = XCItemDataManager.Instance;
            mBagItemData = mDataMgr.SelfData;
        }
        int num = 0;
        for (int i = 0; i < itemCode.Count; i++)
        {
            for (int j = 0; j < mBagItemData.items.Count; j++)
            {
                if (mBagItemData.items[j].item_code == itemCode[i])
                {
                    num += mBagItemData.items[j].stack;
                }
            }
        }
        return num;
    }

    /// <summary>
    /// Counts bag entries flagged isNew; each entry counts once regardless of its stack.
    /// </summary>
    int CheckBag()
    {
        if (null == mDataMgr)
        {
            mDataMgr = XCItemDataManager.Instance;
            mBagItemData = mDataMgr.SelfData;
        }
        int num = 0;

        for (int i = 0; i < mBagItemData.items.Count; i++)
        {
            if (mBagItemData.items[i].isNew)
            {
                num++;
            }
        }

        return num;
    }

    /// <summary>
    /// Pushes a command and refreshes mails right away. After 1.5 seconds it plays the level-up
    /// animation, notifies the battle chooser and plays the sound; the experience tick stays paused
    /// while that animation object is active.
    /// </summary>
    IEnumerator PlayLevelUpAnim(int level)
    {
        //刷新栅栏
        EvtCmdCall cmd = new EvtCmdCall();
        if (cmd.setData(false))
        {
            WorseAgent.PushMessage(cmd);
        }

        EFGameManager.instance.UpdateAllMails(true);
        yield return new WaitForSeconds(1.5f);
        EFGlobal.instance.levelupAnimation.Play(level);
        BattleChooseUI.OnPlayerLevelUp();
        XCMusicManager.instance.PlaySE("05-LevelUp");
    }

    /// <summary>
    /// Shows worker counts as "pre/post", for example "2/5".
    /// </summary>
    public void UpdateWorkerNum(int pre, int post)
    {
        WorkerNumTxt.text = pre + "/" + post;
    }

    void OnClickBuild()
    {
        PlayerData ptrPlayerData = XCPlayerManager.instance.Player;
        ShopUI.instance.Init(ptrPlayerData.GetGem(),
            ptrPlayerData.GetGold(),
            ptrPlayerData.GetFood());
    }

    void OnClickBattle()
    {
        BattleChooseUI.instance.Init();
    }

    void OnClickRank()
    {
        EmpireAndRankUI ui = EmpireAndRankUI.instance;
        ui.Init(EmpireAndRankUI.TabGroup.Rank);
    }

    void OnClickGuildOpen()
    {
        EmpireAndRankUI ui = EmpireAndRankUI.instance;
        ui.Init(EmpireAndRankUI.TabGroup.Mail);
    }

    void OnClickOption()
    {
        OptionUI.instance.Display();
    }

    void OnNewsClick()
    {
        AnnounceLog.instance.Display();
    }

    void OnAchievementClick()
    {
        EmpireAndRankUI ui = EmpireAndRankUI.instance;
        ui.Init(EmpireAndRankUI.TabGroup.Achievement);
    }

    /// <summary>
    /// Each shop shortcut calls Init before switching to its tab.
    /// </summary>
    void OnShieldClick()
    {
        ShopUI ui = ShopUI.instance;
        ui.Init();
        ui.OnShieldClick();
    }

    void OnBtnDiamondClick()
    {
        ShopUI ui = ShopUI.instance;
        ui.Init();
        ui.OnTreasureClick();
    }

    void OnBtnWorkerClick()
    {
        ShopUI ui = ShopUI.instance;
        ui.Init();
        ui.OnResourcesClick();
    }

    void OnStrategyClick()
    {
        HelpLog.Init(HelpLog.HelpType.Strategy);
    }

    void OnAnnounceClick()
    {
        AnnounceLog.instance.Display();
    }

    void OnFriendClick()
    {
        FriendListUI.Display();
    }

    void OnEditModeClick()
    {
        UIFormEditMode.instance.Display();
    }

    void OnArmyClick()
    {
        ArmyUI.instance.Display(0);
    }

    public void OnBagClick()
    {
        HeroUI.Init(EFObjectID.HID_Centurion);
    }

    void OnFortuneClick()
    {
        UIFortune.instance.ShowFortune();
    }

    /// <summary>
    /// Shows only a tip when tournaments are closed; players below 100 achievement points get the
    /// empty view instead of the normal one.
    /// </summary>
    void OnTournamentClick()
    {
        if (!TournamentAssets.Instance.isOpen)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_NotOpenYet);
            return;
        }
        if (XCPlayerManager.instance.Player.GetAcheivePoint() < 100)
        {
            TournamentUI.instance.DisplayEmpty(0);
        }
        else
        {
            TournamentUI.instance.DisplayNormal(true);
        }
    }

    /// <summary>
    /// Toggles the raw z component between 0 and 180, shows the extend button when it is nonzero,
    /// then tells the active scene manager to run UnSelect.
    /// </summary>
    void OnStretchClick()
    {
        Quaternion temp = stretchSpr.transform.localRotation;
        if (temp.z == 0)
        {
            temp.z = 180;
            extendButton.SetActive(true);
        }
        else
        {
            temp.z = 0;
            extendButton.SetActive(false);
        }
        stretchSpr.transform.localRotation = temp;
        EFCamera.instance.activeSceneManager.SendMessage("UnSelect");
    }

    /// <summary>
    /// Forces the collapsed state whatever the current one is.
    /// </summary>
    public void CloseStretchButton()
    {
        Quaternion temp = stretchSpr.transform.localRotation;
        temp.z = 0;
        extendButton.SetActive(false);
        stretchSpr.transform.localRotation = temp;
    }

    /// <summary>
    /// The badge total adds claimable achievements, rewardable runtime tasks and claimable empire
    /// tasks; a total of zero hides the badge.
    /// </summary>
    public void UpdateAchievementAndTaskClaimable()
    {
        int total = AchievementPreData.sClaimableCount + RuntimeTask.RewardableCount + EmpireTaskExtraData.sClaimableCount;
        if (total == 0)
        {
            achievementTip.SetActive(false);
        }
        else
        {
            achievementTip.SetActive(true);
            completeNumTxt.text = total.ToString();
        }
    }
}
