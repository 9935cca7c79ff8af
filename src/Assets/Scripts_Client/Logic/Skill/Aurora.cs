/*
 * Probability-triggered skill that fires a travelling AuroraBall in the hero's facing direction.
 * base.Init loads the level-based stats through InitWithPredefinedData, and this class then hands
 * the computed probability to the ProbTrigger. Trigger stores the current facing first, because
 * the ball copies damage, range, speed and direction from this skill's properties in its own Init.
 * The ball is then registered with the active scene manager.
 */
using ValvaTix;
using UnityEngine;

[RequireComponent(typeof (ProbTrigger))]
public class Aurora : EFSkill
{
    public AuroraBall ballPrefab;

    [SerializeField] protected WorseInt mAttackValue;
    [SerializeField] protected WorseFloat mAttackRange;
    [SerializeField] protected WorseFloat mProbability;
    [SerializeField] protected WorseFloat mSpeed;

    protected Vector3 mDir;
    protected ProbTrigger mProbTrigger;

    private AuroraBall ball;
    
    public int attackValue
    {
        get { return mAttackValue; }
    }

    public float attackRange
    {
        get { return mAttackRange; }
    }

    public float speed
    {
        get { return mSpeed; }
    }

    public Vector3 dir
    {
        get { return mDir; }
    }

    protected override void InitWithPredefinedData()
    {
        #region 技能数据

        var preData = EFUtility.GetSkillPreData(); 
        var data = preData.aurora;
        mTriggerTime = data.triggerTime;
        mSpeed = data.speed;

        // Hero levels start at 1, so this zero-based value selects the upgrade row and scales the
        // per-level probability bonus.
        int nHeroLv = mHero.level - 1;

        AuroraUpgradePredefinedData auroraupdate = data.GetUpgradeData(nHeroLv);

        mAttackValue = mHero.attackComponent.skillValue;
        mAttackRange = auroraupdate.attackRange;
        int num = nHeroLv;
        // Example: probability 0.1 and upProbability 0.02 at hero level 4 (num 3) give 0.16.
        mProbability = auroraupdate.probability + num*auroraupdate.upProbability;

        //PVP
        if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
        {
            // The cast truncates: a skill value of 105 with a reduce factor of 0.5 becomes 52.
            mAttackValue = (int) (mAttackValue * PvPPredefinedData.Instance.skillAttackReduce);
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
        mDir = mHero.forward;

        if (ball != null)
        {
            // Destroy is called on the previous ball component before the field is replaced by the
            // new ball.
            Destroy(ball);
        }

        ball = Instantiate(ballPrefab, transform.position, Quaternion.identity) as AuroraBall;
        ball.Init(mHero, this); 

        EFCamera.instance.activeSceneManager.AddLogicObject(ball);
    }
}
