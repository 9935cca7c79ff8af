using UnityEngine;

// 防御建筑基类：搜索射程内的敌军并按攻击间隔攻击；陷阱、雕像、旋转炮塔由此派生
public class Defence : EFBuilding
{
	protected TowerAnim mTowerAnim;		// 带攻击动作的建筑动画，没有时按配置的时间攻击

	protected override void Awake()
	{
		base.Awake();

		attackRanageBG = transform.FindChild("AttackRangeRoot");
		mAttackComponent = GetComponent<AttackComponent>();
		if (mAttackComponent != null)
		{
			mAttackComponent.Init(this, AttackComponent.AttackType.Shoot, buildingRoot);
		}
		mTowerAnim = mAnim as TowerAnim;
	}

	protected override void InitWithPredefinedData()
	{
		base.InitWithPredefinedData();

		BuildingPredefinedData buildingPre = EFUtility.GetBuildingPredefinedData();
		DefenceBasePredefinedData data = buildingPre.GetData(objectID) as DefenceBasePredefinedData;
		if (data == null || mAttackComponent == null)
		{
			return;
		}

		mAttackComponent.favoriteTarget = data.favoriteTarget;
		mAttackComponent.additionalEffect = data.additionalEffect;
		mAttackComponent.targets = data.targets;
		mAttackComponent.damageType = data.damageType;
		mAttackComponent.range = data.attackRange;
		mAttackComponent.forbidRange = data.forbidRange;
		mAttackComponent.areaRange = data.areaAttackRange;
		mAttackComponent.interval = data.attackInterval;
		mAttackComponent.triggerTime = data.attackTriggerTime;
		mAttackComponent.shakeCamera = data.shakeCamera;

		DefenceUpgradePredefinedData upgradeData = buildingPre.GetUpgradeData(objectID, (int)mLevel) as DefenceUpgradePredefinedData;
		if (upgradeData != null)
		{
			mAttackComponent.damage = upgradeData.attackValue;
		}
		DefenceUpgradePredefinedData maxData = buildingPre.GetUpgradeData(objectID, buildingPre.GetMaxLevel(objectID)) as DefenceUpgradePredefinedData;
		if (maxData != null)
		{
			mAttackComponent.damageMax = maxData.attackValue;
		}

		if (attackRanageBG != null)
		{
			attackRanageBG.localScale = new Vector3(mAttackComponent.range * 2.0f, 1.0f, mAttackComponent.range * 2.0f);
		}
		if (mTowerAnim != null)
		{
			mTowerAnim.AttackTriggerTime = mAttackComponent.triggerTime;
			mTowerAnim.AttackCoolDownTime = mAttackComponent.interval;
		}
	}

	public override void UpdateLogic()
	{
		MessageRouter.instance.SendMessage(EFMessageID.MSG_RESERVED_Update, uID, uID, 0.0f);

		if (mAnim != null)
		{
			mAnim.UpdateLogic();
		}
	}

	protected override void FindTarget()
	{
		EFObject found = EFCamera.instance.activeSceneManager.GetTarget(this);
		if (found != mTarget)
		{
			target = found;
		}
	}

	public override void StateSeek()
	{
		base.StateSeek();

		if (mTarget != null)
		{
			MessageRouter.instance.SendMessage(EFMessageID.MSG_ChangeState, uID, uID, 0.0f);
		}
	}

	// 状态 攻击：有攻击动作时由动画回调，否则按触发时间和攻击间隔回调
	public virtual void StateAttack()
	{
		mCurState = EFStateID.STATE_Attack;

		if (mTarget == null)
		{
			MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, uID, uID);
			return;
		}

		mAttackComponent.SetTarget(mTarget);

		if (mTowerAnim != null)
		{
			mTowerAnim.attackActionDelegate = AttackDelegate;
			mTowerAnim.attackCompleteDelegate = AttackCompleteDelegate;
			mTowerAnim.SetAttack();
		}
		else
		{
			ScheduleAttack();
		}
	}

	void ScheduleAttack()
	{
		Invoke("AttackDelegate", mAttackComponent.triggerTime);
		Invoke("AttackCompleteDelegate", Mathf.Max(mAttackComponent.interval, mAttackComponent.triggerTime));
	}

	// 攻击动作回调：对目标造成伤害或发射炮弹
	public virtual void AttackDelegate()
	{
		if (mCurState != EFStateID.STATE_Attack || mTarget == null || mTarget.State == EFStateID.STATE_Destroy)
		{
			return;
		}

		mAttackComponent.SetTarget(mTarget);
		mAttackComponent.Attack();
	}

	// 一次攻击结束：目标失效或离开射程时重新搜索
	protected virtual void AttackCompleteDelegate()
	{
		if (mCurState != EFStateID.STATE_Attack)
		{
			return;
		}

		bool lost = mTarget == null || mTarget.State == EFStateID.STATE_Destroy || mNeedReseek
			|| !EFUtility.InAttackRange(transform.position, mTarget.transform.position, mAttackComponent.range)
			|| (mAttackComponent.forbidRange > 0 && EFUtility.InAttackRange(transform.position, mTarget.transform.position, mAttackComponent.forbidRange));
		if (lost)
		{
			mNeedReseek = false;
			if (mAnim != null)
			{
				mAnim.SetIdle();
			}
			MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, uID, uID);
		}
		else if (mTowerAnim == null)
		{
			ScheduleAttack();
		}
	}

	// 状态 冰冻：停止攻击，冷却结束后重新搜索
	public virtual void StateIce(EFMessage msg)
	{
		mCurState = EFStateID.STATE_Ice;
		CancelInvoke();
		if (mAnim != null)
		{
			mAnim.SetIdle();
		}
		EFCamera.instance.activeSceneManager.AddLogicObject(new ValvaTix.FrozenCooldown(uID, msg.floatParam));
	}

	public override void StateDestory(int senderID)
	{
		CancelInvoke();
		base.StateDestory(senderID);
	}
}
