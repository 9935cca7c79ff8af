/*
 * Probability-triggered skill that sends a line of ground strikes forward from the hero. Stats are
 * loaded per hero level in InitWithPredefinedData during base.Init, and the probability is then
 * handed to the ProbTrigger. Trigger spawns an EarthShatteringBall at this object's position and
 * registers it with the scene manager. The ball copies count, range, damage, interval and distance
 * from the properties here.
 */
using ValvaTix;
using UnityEngine;

[RequireComponent(typeof (ProbTrigger))]
public class EarthShattering : EFSkill
{
    public EarthShatteringBall ballPrefab;

    private WorseInt mAttackCount;
    private WorseInt mAttackValue;
    private WorseFloat mAttackRange;
    private WorseFloat mProbability;
    private ProbTrigger mProbTrigger;
    /// <summary>
    /// Step length and delay between strikes are stored as float and returned through WorseFloat
    /// properties.
    /// </summary>
    private float mDistance;
    private float mInterval;

    public WorseInt attackValue
    {
        get { return mAttackValue; }
    }

    public WorseFloat attackRange
    {
        get { return mAttackRange; }
    }

    public WorseInt attackCount
    {
        get { return mAttackCount; }
    }

    public WorseFloat distance
    {
        get { return mDistance; }
    }

    public WorseFloat interval
    {
        get { return mInterval; }
    }

    protected override void InitWithPredefinedData()
    {
        #region 技能数据

        EarthShatteringPredefinedData data = EFUtility.GetSkillPreData().earthShattering;
        mTriggerTime = data.triggerTime;
        mTotalTime = data.totalTime;
        mDistance = data.distance;
        mInterval = data.interval;

        // Zero-based upgrade index: hero level 1 reads row 0 and adds no per-level probability.
        int nHeroLv = mHero.level - 1;

        EarthShatteringUpgradePredefinedData upgrade = data.GetUpgradeData(nHeroLv);

        mAttackValue = mHero.attackComponent.skillValue;
        mAttackCount = upgrade.attackCount;
        mAttackRange = upgrade.attackRange;
        // Example: base 0.2 plus 0.05 per level at hero level 3 (nHeroLv 2) gives 0.3.
        mProbability = upgrade.probability + (upgrade.upProbability*(float) nHeroLv);

        //PVP
        if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
        {
            // PvP damage is scaled and truncated to int.
            mAttackValue = (int) (mAttackValue*PvPPredefinedData.Instance.skillAttackReduce);
        }

        #endregion
    }

    public override void Init(Hero hero)
    {
        base.Init(hero);

        mProbTrigger = mTrigger as ProbTrigger;
        if (mProbTrigger != null)
        {
            mProbTrigger.probablility = mProbability;
        }
    }

    public void TriggerCheck()
    {
        mProbTrigger.TriggerCheck();
    }

    public override void Trigger()
    {
        base.Trigger();

        EarthShatteringBall ball = Instantiate(ballPrefab, transform.position, Quaternion.identity) as EarthShatteringBall;
        ball.Init(mHero, this);

        EFCamera.instance.activeSceneManager.AddLogicObject(ball);
    }
}
