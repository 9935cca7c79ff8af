/*
 * Ice-mountain skill whose setup reads its times, range and hit chance from predefined data, with
 * the chance growing per hero level. A ProbTrigger decides when it fires. Firing damages every
 * area target in range and spawns eight ice prefabs: four scattered across the quadrants and four
 * on the range edge.
 */
using UnityEngine;
using ValvaTix;
using System.Collections.Generic;

[System.Serializable]
public class IceMountain : EFSkill
{
    public GameObject icePrefab;

    private WorseInt mAttackValue;
    private WorseFloat mAttackRange;
    private WorseFloat mProbability;

    private ProbTrigger mProbTrigger;

    protected override void InitWithPredefinedData()
    {
        IceMountainPredefData data = EFUtility.GetSkillPreData().iceMountain;

        mTriggerTime = data.triggerTime;
        mTotalTime = data.totalTime;
        mAttackRange = data.attackRange;

        // The level is the hero level minus one, so a level 1 hero reads index 0 and gets no
        // probability growth.
        int level = mHero.level - 1;
        IceMountainUpgradePredefData uData = data.GetUpgradeData(level);

        mAttackValue = mHero.attackComponent.skillValue;

        mProbability = uData.probability + uData.upProbability * level;

		// In PvP the damage is scaled and truncated to int; for example, 100 with a 0.7 reduction
		// gives 70.
		if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
			mAttackValue = (int)(mAttackValue * PvPPredefinedData.Instance.skillAttackReduce);
    }

    public override void Init(Hero hero)
    {
        base.Init(hero);

        // This relies on InitWithPredefinedData having filled mProbability first, and TriggerCheck
        // needs mTrigger to be a ProbTrigger.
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

	static readonly float PERCENT = 0.5f; // 范围的百分之50
    public override void Trigger()
    {
        base.Trigger();

        var xCsceneManager = EFCamera.instance.activeSceneManager;
        //伤害为群体
        List<EFObject> objList = xCsceneManager.GetAreaAttackTargetList(
		                                                                mHero, transform.position, mAttackRange);
        foreach (EFObject obj in objList)
        {
            MessageRouter.instance.SendAttackMessage(mAttackValue, obj.uID, mHero.uID);
        }

		// 创造冰山，不用时间，直接一起创建
		var line = PERCENT * 90;
		var lengthInLine = 1 - PERCENT;
		// With PERCENT at 0.5, each quadrant uses a 45 degree arc starting 22.5 degrees in, and
		// distances from 0.25 to 0.75 of the range; for example, range 4 gives 1 to 3.
		var angleFrom = (90 - line) / 2;
		var lengthFrom = (mAttackRange * lengthInLine) / 2;
		
		for(int i = 0; i < 4; ++i)
		{
			var targetAngle = Random.Range(0, line);
			var targetLength = Random.Range(0, mAttackRange * PERCENT);
			var worldAngle = angleFrom + targetAngle + 90 * i; // => worldPos
			var worldLength = lengthFrom + targetLength; // => worldPos
			var worldDirection = Quaternion.Euler(0, worldAngle, 0) * Vector3.forward;
			Vector3 pos = transform.position + worldDirection * worldLength + mHero.forward * 2;
			Instantiate(icePrefab, pos, Quaternion.identity);
		}
		
		// 4个边际上
		for(int i = 0; i < 4; ++i)
		{
			// The second set puts one piece exactly at the range on each 90 degree axis, shifted
			// two units along the hero's facing like the first.
			Vector3 worldDirection = Quaternion.Euler(0, i * 90, 0) * Vector3.forward;
			Vector3 pos = transform.position + worldDirection * mAttackRange + mHero.forward * 2;
			Instantiate(icePrefab, pos, Quaternion.identity);
		}
    }

    void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere(transform.position, mAttackRange);
	}
}
