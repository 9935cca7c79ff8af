/*
 * Probability-triggered skill that drops a FireStormBall from above the hero onto a point ahead of
 * it. Stats load in InitWithPredefinedData during base.Init, and the descent angle is then derived
 * from height and distance. Trigger places the ball mHeight above this object, aims it at the
 * point mDistance along the hero's facing, and registers it with the scene manager. The ball reads
 * attackValue, attackRange, dir and radian from here.
 */
using ValvaTix;
using UnityEngine;

[RequireComponent(typeof (ProbTrigger))]
public class FireStorm : EFSkill
{
    public FireStormBall ballPrefab;

    private WorseInt mAttackValue;
    private WorseFloat mAttackRange;
    private WorseFloat mProbability;
    private ProbTrigger mProbTrigger;
    private float mDistance;
    private float mHeight;

    private Vector3 mDir;
    private Vector3 mBirthPos;
    private Vector3 mDestPos;
    private float mRadian; 

    public WorseInt attackValue
    {
        get { return mAttackValue; }
    }

    public WorseFloat attackRange
    {
        get { return mAttackRange; }
    }


    public Vector3 dir
    {
        get { return mDir; }
    }

    public float radian
    {
        get { return mRadian; }
    }

    protected override void InitWithPredefinedData()
    {
        #region 技能数据

        FireStormPredefinedData data = EFUtility.GetSkillPreData().fireStorm;
        mTriggerTime = data.triggerTime;
        mTotalTime = data.totalTime;
        mDistance = data.distance;
        mHeight = data.height;
        mAttackRange = data.attackRange;

        int nHeroLv = mHero.level - 1;

        FireStormUpgradePredefinedData upgrade = data.GetUpgradeData(nHeroLv);

        mAttackValue = mHero.attackComponent.skillValue;
        mProbability = upgrade.probability + upgrade.upProbability*nHeroLv;

        //PVP
        if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
        {
            mAttackValue = (int)(mAttackValue * PvPPredefinedData.Instance.skillAttackReduce);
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

        // Angle of descent below horizontal. Example: height 6 and distance 8 give about 0.64
        // radians, whose sine is 0.6.
        mRadian = Mathf.Atan2(mHeight, mDistance);
    }

    public void TriggerCheck()
    {
        mProbTrigger.TriggerCheck();
    }

    public override void Trigger()
    {
        base.Trigger();

        mBirthPos = this.transform.position + new Vector3(0, mHeight, 0);

        //根据技巧触发时的方向计算最终目标点
        mDestPos = this.transform.position + mHero.forward*mDistance;
        // Normalized so the ball can scale it by its own speed; when the hero's facing is
        // horizontal, the slope below horizontal equals mRadian.
        mDir = (mDestPos - mBirthPos).normalized;

        FireStormBall ball = Instantiate(ballPrefab, mBirthPos, Quaternion.identity) as FireStormBall; 
        ball.Init(mHero, this);

        EFCamera.instance.activeSceneManager.AddLogicObject(ball);
    }
}
