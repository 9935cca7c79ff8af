/*
 * Probability-triggered skill that spawns a TornadoBall. Setup reads the speed and, per hero
 * level, the range, sweep and chance, and scales damage down in PvP. Trigger records the hero's
 * facing, creates the ball at the skill position, initialises it from this skill and registers it
 * with the scene so that its UpdateLogic runs.
 */
using UnityEngine;
using ValvaTix;

[RequireComponent(typeof(ProbTrigger))]
public class Tornado : EFSkill
{
    public TornadoBall ballPrefab;

    [SerializeField]
    protected WorseInt mAttackValue;
    [SerializeField]
    protected WorseFloat mAttackRange; // 攻击范围半径
    [SerializeField]
    protected WorseFloat mAttackDistance; // 攻击的角度
    [SerializeField]
    protected WorseFloat mProbability;
    [SerializeField]
    protected WorseFloat mSpeed;

    protected Vector3 mDir;

    protected ProbTrigger mProbTrigger;

	public int attackValue
	{
		get { return mAttackValue; }
	}
	public float attackRange
	{
		get { return mAttackRange; }
	}
	public float attackDistance
	{
		get { return mAttackDistance; }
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
        TornadoPredefinedData tData = EFUtility.GetSkillPreData().tornado;

        mTriggerTime = tData.triggerTime;
        mSpeed = tData.speed;

        int level = mHero.level - 1;
        TornadoUpgradePredefinedData uData = tData.GetUpgradeData(level);

        mAttackValue = mHero.attackComponent.skillValue;
        mAttackRange = uData.attackRange;
        mAttackDistance = uData.attackDistance;
        // For example, probability 10 and upProbability 2 for a level 4 hero (level 3) give 16.
        mProbability = uData.probability + level * uData.upProbability;

		if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
			mAttackValue = (int)(mAttackValue * PvPPredefinedData.Instance.skillAttackReduce);
    }

	public override void Init (Hero hero)
	{
		base.Init(hero);
		
		mProbTrigger = mTrigger as ProbTrigger;
		if(mProbTrigger != null)
		{
			mProbTrigger.probablility = mProbability;
		}
	}
	
	public void TriggerCheck()
	{
			// Needs mTrigger to be a ProbTrigger, which Init sets up.
			mProbTrigger.TriggerCheck();
	}
	
	TornadoBall mBallPrefab;
	public override void Trigger ()
	{
		base.Trigger();
		// Set before the ball's Init, which copies dir.
		mDir = mHero.forward;
		mBallPrefab = Instantiate (ballPrefab, transform.position, Quaternion.identity) as TornadoBall;
		mBallPrefab.Init (mHero, this);
		EFCamera.instance.activeSceneManager.AddLogicObject(mBallPrefab);
	}
}
