/*
 * Probability-triggered skill that delivers its hits in timed batches. Each Trigger records the
 * hero's facing and adds the attack count to a pending total. UpdateLogic then launches batches
 * through the EffectNWayMaker every half second until no hits are pending.
 */
using UnityEngine;
using ValvaTix;

[RequireComponent(typeof(ProbTrigger))]
[RequireComponent(typeof(EffectNWayMaker))]
public class ThunderBolt : EFSkill
{
	public EffectNWayMaker effectMaker;
	public float songTime;
	
    [SerializeField]
    protected WorseInt mAttackValue;
	[SerializeField]
	protected WorseInt mAttackCount;
    [SerializeField]
    protected WorseFloat mAttackRange;
    [SerializeField]
    protected WorseFloat mProbability;
    [SerializeField]
    protected float mSpeed;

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
		IceBallPredefinedData ibData = EFUtility.GetSkillPreData().iceBall;
		
		mTriggerTime = ibData.triggerTime;
		mSpeed = ibData.speed;
		
		int level = mHero.level - 1;
		IceBallUpgradePredefinedData uData = ibData.GetUpgradeData(level);
		
		mAttackRange = uData.attackRange;
		mProbability = uData.probability + level * uData.upProbability;
		mAttackCount = uData.attackCount;
		
		// The total skill damage is split across the hits; for example, 300 over 6 hits gives 50
		// each, before the optional and PvP reductions.
		mAttackValue = mHero.attackComponent.skillValue / mAttackCount;
		if (GameSettingAssets.Instance.HasToggle(GameSettingAssets.ToggleConfig.TType.Hero4Reduce))
			mAttackValue = (int)(mAttackValue * GameSettingAssets.Instance.ReduceHero4Percent);
		if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
			mAttackValue = (int)(mAttackValue * PvPPredefinedData.Instance.skillAttackReduce);

		mleftCount = 0;
    }

	WorseInt mleftCount;
	float time;
	public override void UpdateLogic ()
	{
		base.UpdateLogic ();
		if(mleftCount > 0)
		{
			time += Time.deltaTime;
			// The timer only runs while hits are pending and is zeroed after each batch, so the
			// first batch comes just over 0.5 s after a trigger.
			if(time > 0.5f)
			{
				int c = mleftCount;
					// If more than six are pending, five are launched, otherwise all: 10 pending
					// goes 5 then 5, 7 goes 5 then 2, and 6 goes at once.
					if(mleftCount > 6)
					{
						c = 5;
					}
				effectMaker.CreateWayMotion(mHero, this, mHero.anim.AttackPoint.position, mHero.localEulerAngles, c);
				mleftCount -= c;
				time = 0f;
			}
		}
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
			mProbTrigger.TriggerCheck();
	}

	public override void Trigger()
	{
		base.Trigger();
		mDir = mHero.forward;
		mleftCount += mAttackCount;
	}
}
