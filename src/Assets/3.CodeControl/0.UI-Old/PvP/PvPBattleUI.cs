/*
 * Runs the PvP and city-war battle HUD as a state machine that advances each frame. Init stores
 * the scene manager, and InitFinished fills in names, records the starting fight values and starts
 * the timer. In Battle, Update refreshes the timer, HP bars and skill bars until one side's fight
 * value reaches zero or time runs out. It then reports to the server and waits for the callback,
 * pauses about a second, opens the matching result screen and restores the heroes. CalcFightValue
 * feeds both the HP bars and the win test.
 */
using UnityEngine;
using System.Collections.Generic;

public class PvPBattleUI : MonoBehaviour {
    /// <summary>
    /// Steps run in the declared order; Init and WaitServerCheck hold until InitFinished or a
    /// server callback moves them on, and OnDisable can jump straight to Finish.
    /// </summary>
    public enum UIStep {
        Init,
        Battle,
        BattleEnd,
        WaitServerCheck,
        PauseResult,
        InitResult,
        Result,
        Finish
    }

    public UIGrid LeftGrid;
    //------ 标头栏位
    public UILabel playerName;
    public UILabel enemyName;
    public UISlider playerHP;
    public UISlider enemyHP;
    public UISlider playerSkill;
    public UISlider enemySkill;
    public GameObject heroHPCard;
    //---玩家卡牌
    List<HeroPvPIcon> avaterSkillList = new List<HeroPvPIcon>();
    public UILabelEx lblBattleTime;
    public UILabelEx lblStartTips;
    /// <summary>
    /// Baselines for the HP bars, set in InitFinished; each bar shows the current value over its
    /// baseline.
    /// </summary>
    private int StartFriendFV;
    private int StartEnemyFV;
    private float CurFirendFV;
    private float CurEnemyFV;

    /// <summary>
    /// Only 3 (win) and 0 (loss) are assigned to the star count.
    /// </summary>
    WorseInt mBattleStar;
    WorseInt mBattleScore;

    XCPVPSceneManager mSceneManager;
    public UIStep mStep = UIStep.Init;
    public GameObject mRetreatButton;
    int mBattleTime;
    float mStartTime;
    float mWaitTime;

    /// <summary>
    /// InitFinished must follow this call before Update leaves the Init step.
    /// </summary>
    public void Init(XCPVPSceneManager sceneManager) {
        mSceneManager = sceneManager;
        mStep = UIStep.Init;
        if (PvPPredefinedData.Instance.HasReteat)
            mRetreatButton.SetActive(true);
        else mRetreatButton.SetActive(false);
    }

    public void InitFinished() {
        LeftGrid.Reposition();
        playerName.text = XCPlayerManager.instance.Player.GetNickName();
        enemyName.text = XCPlayerManager.instance.Opponent.GetNickName();
        playerHP.sliderValue = 1.0f;
        enemyHP.sliderValue = 1.0f;
        playerSkill.sliderValue = 0;
        enemySkill.sliderValue = 0;
        if (BrareVioManager.instance.currentMode == GameMode.MODE_PVP) {
            StartFriendFV = CalcFightValue(true);
            StartEnemyFV = CalcFightValue(false);
        } else if (BrareVioManager.instance.currentMode == GameMode.MODE_WAR) {
            // In city war the start value is scaled up by the remaining HP fraction, so the bar
            // opens at that fraction; e.g. fight value 80 with 0.8 left gives a baseline of 100.
            StartFriendFV = (int)(CalcFightValue(true) / CityWar2Data.Instance.mPlayerData.GetHPPercent());
            StartEnemyFV = (int)(CalcFightValue(false) / CityWar2Data.Instance.mPlayerData.GetEnemyHPPercent());
        }

        // The countdown uses real time, so Time.timeScale does not slow it.
        mStartTime = Time.realtimeSinceStartup;
        mStep = UIStep.Battle;
        lblStartTips.gameObject.SetActive(true);

        //如果是攻城战，把当前状态显示给玩家
        if (BrareVioManager.instance.currentMode == GameMode.MODE_WAR) {
            playerHP.sliderValue = CityWar2Data.Instance.mPlayerData.GetHPPercent() * 1.0f;
            enemyHP.sliderValue = CityWar2Data.Instance.mPlayerData.GetEnemyHPPercent() * 1.0f;
        }

        //--------------------- 拉远镜头
        BrareVioManager.SetCameraSize(17);
    }
    public void UpdateSkillNum() {
        foreach (HeroPvPIcon skillIcon in avaterSkillList) {
            if (skillIcon != null) {
                skillIcon.UpdateSkillNum();
            }
        }
        // Flags the grid to lay itself out again on its next update instead of doing it now.
        LeftGrid.repositionNow = true;
    }
    public void ClearSelectIcon() {
        foreach (HeroPvPIcon skillIcon in avaterSkillList) {
            if (skillIcon != null) {
                skillIcon.ClearSelectIcon();
            }
        }
    }
    /// <summary>
    /// Ends the state machine and destroys every spawned skill icon, leaving the list empty for
    /// InitAvaterSkill.
    /// </summary>
    void OnDisable() {
        mStep = UIStep.Finish;
        foreach (HeroPvPIcon skillIcon in avaterSkillList) {
            if (skillIcon != null) {
                Destroy(skillIcon.gameObject);
            }
        }
        avaterSkillList.Clear();
    }
    void Update() {
        switch (mStep) {
            case UIStep.Init:
                break;
            case UIStep.Battle:
                // Remaining seconds are the configured time minus whole seconds elapsed; e.g. 180
                // with 45.7 elapsed gives 135.
                mBattleTime = (int)PvPPredefinedData.Instance.pvpBattleTime - (int)(Time.realtimeSinceStartup - mStartTime);
                lblBattleTime.text = EFUtility.ConvertToStringShort(mBattleTime);
                CurFirendFV = CalcFightValue(true);
                CurEnemyFV = CalcFightValue(false);
                // Max(...,1) avoids dividing by a zero baseline, and the clamp caps the bar at
                // full.
                playerHP.sliderValue = Mathf.Clamp(CurFirendFV / Mathf.Max(StartFriendFV, 1), 0, 1);
                enemyHP.sliderValue = Mathf.Clamp(CurEnemyFV / Mathf.Max(StartEnemyFV, 1), 0, 1);
                playerSkill.sliderValue = mSceneManager.friendSkillValue / mSceneManager.maxSkill;
                enemySkill.sliderValue = mSceneManager.enemySkillValue / mSceneManager.maxSkill;
                // Wiping out the enemy gives 3 stars; losing your own side, even if both fall
                // together, gives 0 because the friend check comes first.
                if (CurEnemyFV == 0f || CurFirendFV == 0f) {     //判定是否有一方阵容全灭
                    if (CurFirendFV == 0f)
                        mBattleStar = 0;
                    else
                        mBattleStar = 3;
                    mStep = UIStep.BattleEnd;
                } else if (mBattleTime <= 0) {                                   //判定是否倒计时结束
                    mBattleStar = 0;
                    mStep = UIStep.BattleEnd;
                }
                break;
            case UIStep.BattleEnd:
                // The step advances first so this block runs only once; a server callback later
                // moves it to PauseResult.
                mStep = UIStep.WaitServerCheck;
                bool flagWin = false;
                if (mBattleStar == 3)
                    flagWin = true;
                else
                    flagWin = false;
                mSceneManager.StopAll(EFStateID.STATE_Idle);
                if (BrareVioManager.instance.currentMode == GameMode.MODE_WAR) {
                    // City war sends both HP bars scaled to 0–10000 (0.4567 becomes 4567); other
                    // modes send only win or loss.
                    new ValvaTix.EvtCityWar2EndAttack((int)(playerHP.sliderValue * 10000), (int)(enemyHP.sliderValue * 10000), CW2EndAttackCallBack);
                } else {
                    new ValvaTix.EvtColosseoChallengeComplete(flagWin, PVPServerCheckCallBack);
                }
                ProcessingMask.Show();
                break;
            case UIStep.WaitServerCheck:
                break;
            case UIStep.PauseResult:
                // Waits about one second of game time after the server replies before building the
                // result screen.
                mWaitTime += Time.deltaTime;
                if (mWaitTime > 1f) {
                    mWaitTime = 0;
                    mStep = UIStep.InitResult;
                }
                break;
            case UIStep.InitResult:
                // Units are destroyed before the result screen is shown, and HP fractions are
                // passed as 0–100.
                mSceneManager.StopAll(EFStateID.STATE_Destroy);
                if (BrareVioManager.instance.currentMode == GameMode.MODE_WAR) {
                    CW2ResultUI.instance.Init((int)mBattleStar, playerHP.sliderValue * 100, enemyHP.sliderValue * 100);
                    CW2ResultUI.instance.AfterInit((int)CityWar2Data.Instance.mPlayerData.mGetMedal);
                } else {
                    PvPResultUI.instance.Init((int)mBattleStar, playerHP.sliderValue * 100, enemyHP.sliderValue * 100);
                    PvPResultUI.instance.AfterInit((int)mBattleScore);
                }
                mStep = UIStep.Result;
                break;
            case UIStep.Result:
                // Runs for a single frame after the result screen is set up.
                mSceneManager.RecoverHeroHP();		//把英雄状态恢复
                mSceneManager.isBattleStart = false;
                mStep = UIStep.Finish;
                break;
            case UIStep.Finish:
                break;
        }
    }
    /// <summary>
    /// ret is not checked: any reply moves on to the pause and stores the server score for the
    /// result screen.
    /// </summary>
    void PVPServerCheckCallBack(bool ret, int score) {
        mWaitTime = 0;
        mStep = UIStep.PauseResult;
        mBattleScore = score;
        ProcessingMask.Hide();
    }
    /// <summary>
    /// Also returns the local city-war avatar to Idle before the pause.
    /// </summary>
    void CW2EndAttackCallBack(bool ret) {
        BattleChooseUI.instance.m_CityWar2Root.mLocalAvaterStatus = CW2CityManager.LocalAvaterStatus.Idle;
        mWaitTime = 0;
        mStep = UIStep.PauseResult;
        ProcessingMask.Hide();
    }

    /// <summary>
    /// Adds the housing space of every summoned army unit that is not destroyed, plus 20 times
    /// GetHpPercent for each living hero. A hero's summoned units still count after the hero is
    /// destroyed; e.g. a destroyed hero with two live units of space 5 adds 10.
    /// </summary>
    int CalcFightValue(bool isFriend) {
        int value = 0;
        List<Hero> HerosForCalc = null;
        if (isFriend)
            HerosForCalc = mSceneManager.mFriendHeros;
        else
            HerosForCalc = mSceneManager.mEnemyHeros;

        for (int i = 0; i < HerosForCalc.Count; i++) {
            if (HerosForCalc[i].mRecall != null) {
                EFObject[] army = HerosForCalc[i].mRecall.mCallArmyList;
                for (int j = 0; j < army.Length; j++) {
                    if (army[j].State != EFStateID.STATE_Destroy) {
                        value += (army[j] as Army).housingSpace;
                    }
                }
            }
            if (HerosForCalc[i].State != EFStateID.STATE_Destroy) {
                value += (int)(20 * HerosForCalc[i].GetHpPercent());
            }
        }
        return value;
    }
    /// <summary>
    /// Makes one icon for each arranged skill id that resolves to a SkillConfig and places it under
    /// LeftGrid with unit scale, zero position and the grid's layer; ids that don't resolve are
    /// skipped.
    /// </summary>
    public void InitAvaterSkill() {
        foreach (string itId in XCPlayerManager.instance.Player.mSkillAvaterData.mArrangedSkillList) {
            SkillConfig skill = ItemAssets.Instance.getItemConfig(itId) as SkillConfig;
            if (skill != null) {
                GameObject obj = Object.Instantiate(heroHPCard) as GameObject;
                HeroPvPIcon skillIcon = obj.GetComponent<HeroPvPIcon>();
                obj.transform.parent = LeftGrid.transform;
                skillIcon.Init(skill);
                avaterSkillList.Add(skillIcon);
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;
                obj.layer = LeftGrid.gameObject.layer;
            }
        }
    }
    /// <summary>
    /// Opens a confirm dialog, and RetreatHandle acts on the answer.
    /// </summary>
    public void OnClickEnd() {
        EFGlobal.instance.dialogUI.InitComplex(RetreatHandle, COCLocalization.L.IBT_PVPBattleRetreat);
    }
    void RetreatHandle(bool ret) {
        // A confirmed retreat counts as a zero-star loss; a confirm that arrives after the battle
        // has ended is ignored.
        if (ret && mStep == UIStep.Battle) {
            mBattleStar = 0;
            mStep = UIStep.BattleEnd;
        }
    }
}
