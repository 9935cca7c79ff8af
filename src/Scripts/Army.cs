/*
 * Shared behaviour for army units, run as a state machine through MessageRouter messages: seek,
 * move, attack, idle, frozen, knocked-up and destroyed states each send the next state message,
 * often to the unit itself. InitWithPredefinedData fills the attack component from level data,
 * then stacks technology and PVP multipliers onto damage, HP, range and speed. Init assigns the
 * friend flag after the base setup, and for enemies that builds a health bar from the HP computed
 * so far. The attack animation callbacks deal the hit and then decide whether to seek again, and
 * the needReseek flag carries that decision across an ongoing attack. FindTarget takes the first
 * potential target and either attacks at once or asks AStarPath for a route.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 部队
/// </summary>
[RequireComponent(typeof(AttackComponent))]
public abstract class Army : EFAvatar, AttackableObject
{
    /// <summary>
    /// Chooses how an enemy unit's death is reported in StateDestory: Normal consumes it from the
    /// empire castle, Ambush passes it to the AmbArmy component, and any other value does nothing.
    /// </summary>
    internal ArmySource source = ArmySource.Normal;
  
    //友方标记
    protected    bool        mFriend;

    //是否首次寻路
    protected    bool        mFirstTimeSeek = true;

    //部队移动状态
    protected    bool        mMoveRightNow;


    //根节点
    public GameObject objRoot;

    //空闲状态 时间
    protected int mIdleTimeMin = 1;
    /// <summary>
    /// Bounds for the integer UnityEngine.Random.Range in StateIdle, which excludes the maximum, so
    /// the idle hold is 1 to 4 seconds.
    /// </summary>
    protected int mIdleTimeMax = 5;

    //阵营
    protected int mCampID;

    //属性------------------------------------------------------------------   
    // 部队移动状态
    public bool moveRightNow
    {
        get
        {
            return mMoveRightNow;
        }

        set
        {
            mMoveRightNow = value;
        }
    }

    //部队阵营
    public int campID
    {
        get
        {
            return mCampID;
        }
        set
        {
            mCampID = value;
        }
    }

    /// <summary>
    /// Knock-up animator that StateHitFly creates on first use, registers once as a logic object
    /// and reuses afterwards.
    /// </summary>
    private FlyHit hitFlyAnim;

    //友军
    public virtual bool friend
    {
        get
        {
            return mFriend;
        }

        set
        {
            mFriend = value;
            //PVP战斗不绘制血条
            if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
            {
                // In PVP scenes only the flag is stored: no health bar is built and mThroughWall
                // is left unchanged.
                return;
            }
            // An enemy unit gets a health bar, created once and re-initialised on every
            // assignment, filled from mTotalHP and mCurHP as they are at that moment, and may pass
            // through walls.
            if (mFriend == false)
            {
                if (mHealthBar == null)
                {
                    mHealthBar = gameObject.AddComponent<HealthBar>();
                }

                mHealthBar.Init(mUIYOffset, (int)mTotalHP, this);
                mHealthBar.UpdateHP((int)mCurHP);
                mThroughWall = true;
                return;
            }
            // A friendly unit passes through walls only in the low-limit scene; in other scenes
            // mThroughWall keeps its value.
            if (EFCamera.instance.activeSceneManager is XCLowLimitSceneManager)
            {
                mThroughWall = true;
            }
        }
    }

    /// <summary>
    /// 标记是否需要重新的寻找路径
    /// </summary>
    public override bool needReseek
    {
        get
        {
            return mNeedReseek;
        }

        set
        {
            mNeedReseek = value;
            if (mNeedReseek)
            {
                // Setting true outside the Attack and Skill states switches to Seek immediately
                // and clears the flag. During an attack or skill the flag stays set, and
                // AttackCompleteDelegate acts on it once the swing ends.
                if(mCurState != EFStateID.STATE_Attack && mCurState != EFStateID.STATE_Skill)
                {
                    MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, this.uID, this.uID,0);
                    mNeedReseek = false;
                }
                
            }
        }
    }

    //---生命周期函数----------------------------------------------------------
    //初始化，仅执行一次
    protected override void Awake()
    {
        base.Awake();

        //部队攻击组件
        mAttackComponent = GetComponent<AttackComponent>();

        if (EFCamera.instance.activeSceneManager is XCHighLimitSceneManger)
        {
            XCMusicManager.instance.PlayPutSE(this.objectID);
        }
    }

    //初始化预定义数据
    protected override void InitWithPredefinedData()
    {
        base.InitWithPredefinedData();

        //从预定义数据取数据初始化，以Level为索引
        AvatarBasePredefinedData preData = EFUtility.GetAvatarPredefinedData().GetData(objectID);
        AvatarUpgradePredefinedData upggradeData;
        // Levels start at 1, so level n reads entry n-1, and any level past the table reuses the
        // last entry. With 5 entries, level 3 reads index 2 and level 7 reads index 4.
        if (mLevel >= preData.upgradeData.Length + 1)
        {
            upggradeData = preData.upgradeData[preData.upgradeData.Length - 1];
        }
        else
        {
            upggradeData = preData.upgradeData[mLevel - 1];//部队等级从1开始            
        }

        //攻击参数
        mAttackComponent.favoriteTarget = preData.favoriteTarget;
        mAttackComponent.targets = preData.targets;
        mAttackComponent.damageType = preData.damageType;
        mAttackComponent.range = preData.attackRange;
        mAttackComponent.areaRange = preData.areaAttackRange;
        mAttackComponent.interval = preData.attackInterval;
        mAttackComponent.triggerTime = preData.attackTriggerFrame;
        mAttackComponent.damage = (WorseInt)upggradeData.attackValue;
        //取部队满级伤害值用于部队显示
        int maxLevel  = EFUtility.GetAvatarPredefinedData().GetMaxLevel(objectID);
        // damageMax is read before the technology and PVP multipliers below, so it holds the
        // unmodified table value for the max level.
        mAttackComponent.damageMax = (WorseInt)preData.upgradeData[maxLevel].attackValue;        
        mAttackComponent.additionalEffect = preData.additionalEffect;
        mAttackComponent.shakeCamera = preData.shakeCamera;

        //防御参数
        mArmorValue = (WorseInt)upggradeData.armorValue;

        //播放速度
        if (mAnim != null)
        {
            mAnim.SetSpeedScale(1.0f, mAttackComponent);
        }

       
        // The multipliers stack in order, and each result is truncated to int. For example, table
        // damage 100 with a 0.2 attack technology bonus gives 120, a PVP hit entry of 0.5 turns
        // that into 60, and a random factor of 0.9 leaves 54.
        TeckBouns();

        //PVP战士加成
        if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
        {
            ArmyReduce();
            if (PvPPredefinedData.Instance.HasRandomAttack)
            {
                // A float Random.Range picks a factor between the x and y of RandomAttackArea. It
                // is rolled once per unit during this initialisation.
                float randomValue = UnityEngine.Random.Range(PvPPredefinedData.Instance.RandomAttackArea.x, PvPPredefinedData.Instance.RandomAttackArea.y);
                mAttackComponent.damage = (WorseInt)(int)(mAttackComponent.damage * randomValue);
            }

            
        }

        
        
    }

    //PVP伤害减免加成
    public void DamageReduce(float reduceValue)
    {
        // Outside PVP scenes this does nothing. Inside them it multiplies the current damage and
        // truncates to int, so repeated calls compound.
        if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
        {
            mAttackComponent.damage = (WorseInt)(int)(mAttackComponent.damage * reduceValue);
        }
    }

    //部队科技加成
    public void TeckBouns()
    {
        //科技对伤害提供加成        
        mAttackComponent.damage = (WorseInt)(int)(mAttackComponent.damage * (1.0f + XCPlayerManager.instance.Player.GetEmpireTeckBonus(EmpireTeckType.TeckAttack)));
        
        //科技对生命值提供加成
        float empireTeckBonus = 1.0f + XCPlayerManager.instance.Player.GetEmpireTeckBonus(EmpireTeckType.TeckDefence);
        // Current and total HP are scaled by the same defence factor, which keeps their ratio:
        // 200/200 HP with a 0.1 bonus becomes 220/220. Each call applies both bonuses again on top
        // of the current values.
        mCurHP = (WorseInt)(int)(mCurHP*empireTeckBonus);
        mTotalHP = (WorseInt)(int)(mTotalHP * empireTeckBonus);
    }


    //PVP伤害、血量、攻速等减免加成
    public void ArmyReduce()
    {
        if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
        {
            // Every pvpReduce entry whose targetID equals this unit's objectID applies its factor
            // to the attribute it names. Several entries for one attribute compound, and
            // attributes other than attackRange, hp, hit and speed are ignored.
            foreach(var data in PvPPredefinedData.Instance.pvpReduce)
            {
                if(data.targetID == objectID)
                {
                    if (data.att == EConfig.Attrs.attackRange)
                    {
                       mAttackComponent.range = mAttackComponent.range*data.reduceValue;
                    }

                    if (data.att == EConfig.Attrs.hp)
                    {
                        mCurHP =(WorseInt)(int)(mCurHP*data.reduceValue);
                        mTotalHP = (WorseInt)(int)(mTotalHP * data.reduceValue);
                    }

                    if (data.att == EConfig.Attrs.hit)
                    {
                        mAttackComponent.damage = (WorseInt)(int)(mAttackComponent.damage * data.reduceValue);
                    }

                    if (data.att == EConfig.Attrs.speed)
                    {
                        mMovementSpeed = mMovementSpeed * data.reduceValue;
                    }
                    
                }
            }
        }        
    }

    //PVP伤害增幅倍数
    public void ArmyAddition(float addition)
    {
        // Scales damage in PVP scenes only, truncating to int; for example, 54 damage with an
        // addition of 1.5 becomes 81.
        if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
        {
            mAttackComponent.damage = (WorseInt)(int)(mAttackComponent.damage*addition);
        }
    }

    //初始化
    public override void Init(ObjectData data)
    {
        // The friend setter reads mTotalHP and mCurHP for the enemy health bar, so the flag is
        // assigned after the base setup rather than before it.
        base.Init(data);

        //是否是友方
        friend = ((AvatarData)data).friend;

        //由于友方可以升级，因此保存等级信息，初始化时，可能为还存储状态
        LevelChange(mLevel);
    }


    //高度初始化
    protected void InitHeight(float height)
    {
        // Only the y of mRoot's local position changes; x and z keep their values.
        Vector3 position = mRoot.localPosition;
        position.y = height;

        mRoot.localPosition = position;
    }


    /// <summary>
    /// 状态 设置新的寻找路径
    /// </summary>
    public override void StateSeek()
    {
        //手动行军，如果没有下达命令，则一直在表面等待
        XCLowLimitSceneManager lowLimitSceneMng = EFCamera.instance.activeSceneManager as XCLowLimitSceneManager;
        // In the low-limit scene, once reachMoveBurden is set, a unit not yet ordered to move
        // skips seeking and re-sends Enter to itself after one second. It keeps polling this way
        // until moveRightNow is true, and a seek that does run consumes that order by clearing
        // mMoveRightNow.
        if (lowLimitSceneMng != null)
        {
            if (lowLimitSceneMng.reachMoveBurden)
            {
                if (mMoveRightNow == false)
                {
                    //等待1秒钟，在进入
                    MessageRouter.instance.SendMessage(EFMessageID.MSG_RESERVED_Enter, uID, uID, 1);
                    return;
                }
            }
        }

        //调用基类接口实现
        base.StateSeek();

        //是否已经移动
        mMoveRightNow = false;

        
    }
   
    //状态 攻击
    public  virtual void StateAttack()
    {
        // Without an animation the swing, facing, callbacks and sound are skipped, but the target
        // is still handed to the attack component.
        if (mAnim != null)
        {
            //进入攻击动作
            mAnim.ActionChange(AnimationType.Attack, false);

            //朝向目标，这里需要是后调用，因为Anim是按照端点设置的朝向
            Vector3 direction = mTarget.transform.position - transform.position;
            mAnim.DirectChange(direction);

            //动画结束回调
            if (mAnim.attackActionDelegate == null)
            {
                // Each callback is assigned only while it is empty, so re-entering the attack
                // state keeps the delegate already set.
                mAnim.attackActionDelegate = AttackDelegate;
            }

            //动画结束回调
            if (mAnim.attackCompleteDelegate == null)
            {
                mAnim.attackCompleteDelegate = AttackCompleteDelegate;
            }

            //音效
            XCMusicManager.instance.PlayAttackSE(this.objectID);
        }

        //投递攻击消息
        if (mTarget != null)
        {
            // Only the target is passed here. The hit itself is dealt later, from AttackDelegate
            // at the animation's attack frame.
            mAttackComponent.SetTarget(mTarget);            
        }
    }

    //攻击动画回调
    protected virtual void AttackDelegate()
    {
        if (mTarget != null)
        {
            // A frozen or knocked-up unit deals no damage at the attack frame and drops back to
            // the idle pose. With no target, nothing happens at all.
            if(mCurState != EFStateID.STATE_Ice && mCurState != EFStateID.STATE_HitFly)
            {
                //攻击目标           
                mAttackComponent.Attack(false);
                XCMusicManager.instance.PlayFightHitSE(this.objectID);
            }
            else
            {
                //拿不到武器了
                mAnim.ActionChange(AnimationType.Idle, false);
            }
            
        }

    }

    //攻击动画结束回调
    //攻击结束有两种情况
    //1、正常结束，主人已跑到射程以外
    //2、主人打死了，需要重新寻路
    protected virtual void AttackCompleteDelegate()
    {
        // A null target always forces a reseek. Otherwise, unless a reseek is already pending, the
        // distance to the target's attack position is checked again against the attack range.
        if (mTarget == null)
        {
            mNeedReseek = true;
        }
        else if (!mNeedReseek)
        {
            Vector3 direction = mTarget.GetAttackPosition(this);
            if (!EFUtility.InAttackRange(transform.position, direction, mAttackComponent.range))
            {
                //目标已远，跟踪
                mNeedReseek = true;
            }
        }

        // This is where a needReseek that the property setter deferred during the attack is
        // finally acted on: Seek is sent with no delay and the flag is cleared.
        if (mNeedReseek)
        {
            MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, this.uID, this.uID);
            mNeedReseek = false;
        }
    }

    //状态 空闲
    public override void StateIdle()
    {        
        //调用基类接口实现
        base.StateIdle();

        if (mAnim != null)
        {
            //改变动作            
            mAnim.ActionChange(AnimationType.Idle, false);                          
        }
       

        //投递状态机器切换消息，让士兵进入巡逻状态
        int holdTime = UnityEngine.Random.Range(mIdleTimeMin, mIdleTimeMax);
        // The change-state message is delayed by the hold time, so a roll of 3 keeps the idle pose
        // for 3 seconds before the state machine moves on.
        MessageRouter.instance.SendMessage(EFMessageID.MSG_ChangeState,uID,uID, holdTime);
        
    }

    //状态  追击
    public virtual void StateEnterMove()
    {
        // In a normal chase, range is measured to the target's attack position; in a delayed
        // target march it is measured to mMoveTarget. A unit already in range stops at once
        // instead of walking.
        if(!mInTargetMove)
        {
            //是否在攻击范围以内
            Vector3 vDirection = mTarget.GetAttackPosition(this);
            if (EFUtility.InAttackRange(transform.position, vDirection, mAttackComponent.range))
            {
                
                //原地等待，被动防御
                ArriveAtDestination();

            }
        }
        else
        {
            //是否在水晶范围以内
            Vector3 vDirection = mMoveTarget;
            if (EFUtility.InAttackRange(transform.position, vDirection, mAttackComponent.range))
            {

                //原地等待，被动防御
                ArriveAtDestination();

            }
        }

    }//StateEnterMove()

    //状态 追击
    public override void StateMove()
    {
        //调用基类接口，沿路径移动
        base.StateMove();

        //如果目标不为空，并且是上限的关卡，由于水晶的体积搜索范围比较广泛，有可能搜到一个比较远的，因此还是要在判断一下。
        if (mTarget != null && EFCamera.instance.activeSceneManager is XCHighLimitSceneManger)
        {
            //首次寻路时，通知被追击者（这样就可以看到精灵的箭头[作用是标记怪物寻路到水晶]）
            if (mFirstTimeSeek)
            {
                // The building is marked Aimed at most once per unit, and never for the rally
                // point. The flag clears only for a building target, so a non-building target
                // leaves the check pending.
                EFBuilding target = mTarget as EFBuilding;
                if (target != null)
                {
                    if (target.objectID != EFObjectID.BID_RallyPoint)
                    {
                        target.Aimed();
                    }                    
                    mFirstTimeSeek = false;
                }

            }

            //处于mStateMachine的时候是
            //ArmyStateMachine_BuildMode
            //不需要检查是否到达目标位置


            //是否在攻击范围以内
            Vector3 vDirection = mTarget.GetAttackPosition(this);
            // Build-mode units never stop here on reaching range; FindTarget routes them to their
            // camp object instead.
            if (EFUtility.InAttackRange(transform.position, vDirection, mAttackComponent.range)
                && !(mStateMachine is ArmyStateMachine_BuildMode))
            {
                //原地等待，被动防御
                ArriveAtDestination();
            }
        }
    }//StateMove()

    //状态 被攻击
    public override void StateAttacked(AttackMsg msg)
    {
        //调用基类接口
        base.StateAttacked(msg);

        XCSceneManager sceneMgr = EFCamera.instance.activeSceneManager;
        // Positive damage always triggers TellFlamenReseek; zero or negative damage triggers it
        // only when isHealth is true.
        if ((int)msg.damage > 0)
        {
            //通知同城堡所有精灵重新确定攻击对象
            sceneMgr.TellFlamenReseek(this);

            //如果我方英雄攻击了一个敌方部队，那么将召唤决死队
            if (mFriend)
            {
                EFObject obj = sceneMgr.GetObjectFromID(msg.sender);
                if (obj != null)
                {
                    Army attackingArmy = obj as Army;
                    // TellArmyToAttackEnemy fires only when this friendly unit is hit by an enemy
                    // army while targeting a building other than a wall, with FTT_Any as its
                    // favourite target. Hits from non-army senders never trigger it.
                    if (attackingArmy != null && attackingArmy.friend == false)
                    {
                        //决死队召唤
                        //生效的目标：
                        //1、当前的目标是建筑物
                        //2、攻击着是近战兵
                        ////除了城墙(城墙没有主动攻击力)打不死的(近战兵攻击目标优先设置为None)
                        if (mTarget is EFBuilding
                            && mAttackComponent.favoriteTarget ==  FavoriteTarget.FTT_Any
                            && mTarget.objectID != EFObjectID.BID_Wall)
                        {
                            //创造决死队
                            sceneMgr.TellArmyToAttackEnemy(transform.position);
                        }                        
                    }
                }

            }


        }
        else
        {
            if (isHealth)
            {
                sceneMgr.TellFlamenReseek(this);
            }

        }

        //冰结塔
        if (msg.attackID == EFObjectID.BID_IceTower)
        {
            // The freeze time comes from building data and is sent as an Ice state with sender 0.
            // RouteMessageHelper copies it into the Enter message that StateIce reads as
            // floatParam.
            float fFreezetimer = (float)EFUtility.GetBuildingPredefinedData().iceTower.m_FrezzeTime;
            MessageRouter.instance.SendSetStateIceMessage(uID, 0, fFreezetimer);
        }

    }//StateAttacked()

    //状态 冰冻
    public virtual void StateIce(EFMessage msg)
    {
        // msg.floatParam is the freeze duration copied from the set-state message; it is handed to
        // the FrozenCooldown logic object added below.
        if (mAnim != null)
        {
            mAnim.ActionChange(AnimationType.Idle, false);
        }

        //投递冰冻结束消息
        EFCamera.instance.activeSceneManager.AddLogicObject(new ValvaTix.FrozenCooldown(this.uID, msg.floatParam));
    }

    //状态被击飞
    public virtual void StateHitFly(EFMessage msg)
    {
        // Air units are not knocked up and go straight back to Seek.
        if(armyType == ArmyType.AT_Air)
        {
            //如果是飞行兵种，直接进入寻路状态
            MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, this.uID, this.uID, 0);
            return;
        }
        if (mAnim != null)
        {
            mAnim.ActionChange(AnimationType.Idle, false);
        }
        // FlyHit is added and registered once, then reused. StartFly takes its duration from
        // msg.floatParam and calls fitFlyEnd when it finishes.
        if (hitFlyAnim == null)
        {
            hitFlyAnim = gameObject.AddComponent<FlyHit>();
            EFCamera.instance.activeSceneManager.AddLogicObject(hitFlyAnim);
        }
        hitFlyAnim.StartFly(mAnim, objRoot, msg.floatParam, fitFlyEnd);
    }

    void fitFlyEnd()
    {
        
        // After the knock-up ends, the unit re-enters Seek with no delay.
        MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, this.uID, this.uID, 0);
    }
  
    //消灭
    public override void StateDestory(int senderID)
    {
        //调用基类接口
        base.StateDestory(senderID);

        XCMusicManager.instance.PlayDeadSE(this.objectID);


        // The rest runs only in battle scenes; elsewhere only the death sound plays.
        XCBattleSceneManager sceneMng = EFCamera.instance.activeSceneManager as XCBattleSceneManager;
        if (sceneMng == null)
        {
            return;
        }


        // Friendly deaths are reported through SoldierDead, while enemy deaths in local battles
        // are not reported at all.
        if (mFriend)
        {
            sceneMng.SoldierDead((int)objectID);
        }
        else
        {
            //本地战斗不需要做任何处理
            if (EFGameManager.instance.battleType == EFGameManager.BattleType.LocalBattle)
            {
                return;
            }
            // A Normal enemy is consumed from the empire castle's army list and an Ambush enemy is
            // passed to its AmbArmy component. Any other source is ignored.
            switch (source)
            {
                case ArmySource.Normal:
                    {
                        //部队列表
                        EmpireCastle empireCastle = sceneMng.empireCastle;
                        if (empireCastle != null)
                        {
                            empireCastle.ConsumeArmy(this);
                        }
                    }
                    break;
                case ArmySource.Ambush:
                    {
                        AmbArmy ambushingArmy = GetComponent<AmbArmy>();
                        if (ambushingArmy != null)
                        {
                            ambushingArmy.StateDestroy();
                        }
                    }
                    break;
                default:
                    break;
            }
        }

    }//StateDestory()

    //状态 被击退
    public void StateShockBack(ShockBackMsg msg)
    {
       
    }

    //---自定义函数------------------------------------------------------------
    //寻找目标
    protected override void FindTarget()
    {
        XCSceneManager sceneMng = EFCamera.instance.activeSceneManager;

        // This list starts empty. In most branches it is replaced by the scene's candidate list,
        // and only its first element becomes the target.
        List<EFObject> potentialTargetList = new List<EFObject>();
        
        //战术设置:要塞战斗状态
        if (mStateMachine is ArmyStateMachine_BuildMode)
        { 
            // In build mode, campID is looked up as an object ID and becomes the only path target,
            // with no range check and no attack.
            target = sceneMng.GetObjectFromID(campID);
            potentialTargetList.Add(target);

            //调用寻路函数
            AStarPath.instance.FindPath(this, potentialTargetList);

            return;
        }
        else
        {
            //根据类型获取潜在的攻击目标，用于查找最近路径	
            if (sceneMng is XCPVPSceneManager)
            {
                EFObject pointTarget = null;
                // In PVP, a point target that resolves to an object replaces the whole candidate
                // list; otherwise the normal candidate list is used.
                if (mPointTarget != null)
                {
                    pointTarget = sceneMng.GetPotentialTargetSimple(mPointTarget,this);
                }

                if (pointTarget == null)
                {
                    potentialTargetList = sceneMng.GetPotentialTargetList(this);                    
                }
                else
                {
                    potentialTargetList.Clear();
                    potentialTargetList.Add(pointTarget);
                }

            }
            else
            {
                potentialTargetList = sceneMng.GetPotentialTargetList(this);
            }
        }
        

        //具有寻路能力
        if (potentialTargetList.Count != 0)
        {
            // With at least one candidate, subTarget is cleared and the first candidate becomes
            // target. With none, target is left as it was and no message is sent.
            subTarget = null;

            //赋值目标，用于状态投递消息时的判断【先查找,找到了在判断目标是否能看到和乱打】
            target = potentialTargetList[0];

            //是否在攻击范围以内
            Vector3 vDirection = target.GetAttackPosition(this);
            // If the target is already in range, the delayed march state and point target are
            // cleared and Attack is entered immediately.
            if (EFUtility.InAttackRange(transform.position, vDirection, attackComponent.range))
            {
                //重置延时行军状态
                mInTargetMove = false;
                mPointTarget = null;

                //发起攻击
                MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Attack, uID, uID, 0);
            }
            else
            {
                //PVP战斗场景
                if (sceneMng is XCPVPSceneManager)
                {
                    // PVP units never pathfind here; they request a state change with no delay
                    // instead.
                    MessageRouter.instance.SendMessage(EFMessageID.MSG_ChangeState, uID, uID, 0);  
                    return;
                }
                //调用寻路函数找路径
                AStarPath.instance.FindPath(this, potentialTargetList);
            }//if (EFUtility.InAttackRange(                    
        }

    }//FindTarget()

    //到达目的地，等待
    protected override void ArriveAtDestination()
    {
        base.ArriveAtDestination();
        

        // After stopping, build-mode defenders turn to face right; other units keep their facing.
        if (mAnim != null)
        {
            //守城兵种右向【面相出口】
            if (mStateMachine is ArmyStateMachine_BuildMode )
            {            
                mAnim.DirectChange(Vector3.right);
            }
        }
    }
    
    //通知等级改变
    public void LevelChange(int level)
    {
        // Only the animation reflects the new level; attack and defence values are not recomputed
        // here.
        if (mAnim != null)
        {
            mAnim.LevelChange(level);
        }
    }

    
    public void PlayStandByAnim()
    {
        // Does nothing when the unit has no animation component.
        if (mAnim !=null)
        {            
            mAnim.ActionChange(AnimationType.StandBy,false);
        }
    }
}
