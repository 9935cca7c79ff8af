/*
 * Base component for battle and build objects. It holds level, hit points, upgrade cost and armor
 * as WorseInt values, along with the current and previous state and a two-way attack relation.
 * Setting target or subTarget removes this object from the old target's attacker list and adds it
 * to the new one's, so each object knows who is attacking it. Damage arrives through
 * StateAttacked, which creates the health bar on first use, applies crit and armor, and asks the
 * message router to destroy the object at zero HP. StateDestory then flags every attacker to
 * reseek and empties both attacker collections.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ValvaTix;

public abstract class EFObject : MonoBehaviour, ILogicObject
{
	public EFObjectID objectID;
    /// <summary>
    /// Key in attackers' ID dictionaries and the value targetID reports; it stays 0 until assigned.
    /// </summary>
    internal int uID = 0;
    
    protected EFStateID mCurState;
    protected Resource mUpgradeResource;

    protected WorseInt mLevel = 0;
    protected WorseInt mTotalHP = 0;
    protected WorseInt mCurHP = 0;
    protected WorseInt mUpgradeCost = 0;
    protected WorseInt mUpgradeTime = 0;
    protected WorseInt mArmorValue = 0;

    protected string mName;
    protected float mUIYOffset;
    protected EFStateMachine mStateMachine;

    protected List<EFObject> mAttackerList = new List<EFObject>();
    /// <summary>
    /// Keyed by attacker uID with MapPos.Null values; in this class it is filled by AddAttacker and
    /// cleared only in StateDestory.
    /// </summary>
    protected Dictionary<int, MapPos> mAttackerIDDict = new Dictionary<int, MapPos>();

    protected HealthBar mHealthBar;
    protected EFObject mTarget;
    protected EFObject mSubTarget;
    protected AttackComponent mAttackComponent;

    protected bool mNeedReseek;
    
    /// <summary>
    /// Only the State setter updates this; StateIdle, StateSeek, StateDestory and TestRobReset
    /// write mCurState directly and leave it as it was.
    /// </summary>
    protected EFStateID mLastState;

    protected HeroFightTips heroFightTips;

    int ILogicObject.MangerIndex
    {
        get;
        set;
    }

    public EFStateID State
    {
        get { return mCurState; }
        set 
        {
            mLastState = mCurState;
            mCurState = value;
        }
    }

    public Resource upgradeResource
    {
        get { return mUpgradeResource; }
        set { mUpgradeResource = value; }
    }
    public int upgradeCost
    {
        get { return mUpgradeCost; }
        set { mUpgradeCost = value; }
    }
    public int upgradeTime
    {
        get { return mUpgradeTime; }
    }
    public int level
    {
        get { return mLevel; }
        set { mLevel = value; }
    }
    public int totalHP
    {
        get { return mTotalHP; }
        set { mTotalHP = value; }
    }
    public int curHP
    {
        get { return mCurHP; }
        set { mCurHP = value; }
    }
    public string name
    {
        get { return mName; }
    }

    public virtual EFObject target
    {
        get { return mTarget; }
        set
        {
            // Detach from the old target first, so it stops counting this object among its
            // attackers before the new one takes it.
            if (mTarget != null)
            {
                mTarget.RemoveAttacker(this);
            }
            mTarget = value;
            if (mTarget != null)
            {
                mTarget.AddAttacker(this);
            }
        }
    }

    public EFObject subTarget
    {
        get { return mSubTarget; }
        set
        {
            //由于定身炸弹的目标是唯一的，所以防御建筑的attackerList只会增加一个而且不能删减。
            //加一个判断作为特例处理
            if (objectID == EFObjectID.AID_BombTrojans)
            {
                return;
            }
            if (mSubTarget != null)
            {
                mSubTarget.RemoveAttacker(this);
            }
            mSubTarget = value;
            if (mSubTarget != null)
            {
                mSubTarget.AddAttacker(this);
            }
        }
    }
    public int targetID
    {
        get
        {
            // 0 stands for no target, which is also the initial uID value.
            int ret = 0;
            if (mTarget != null)
            {
                ret = mTarget.uID;
            }
            return ret;
        }
    }

    public bool isHealth
    {
        // True only at full health, so 80 of 100 HP gives false.
        get { return mCurHP == mTotalHP; }
    }

    public AttackComponent attackComponent { get { return mAttackComponent; } }
    public virtual bool needReseek { get { return mNeedReseek; } set { mNeedReseek = value; } }

    public virtual int LogicState
	{
		get
		{
			// Unity's overloaded null check makes this 1 once the component is destroyed; 0 means
			// live, which needs an active GameObject and a state other than STATE_Destroy.
			return ((this != null) && gameObject.activeSelf && (mCurState != EFStateID.STATE_Destroy)) ? 0 : 1;
		}
	}

    protected virtual void Awake()
    {

    }

	/// <summary>
	/// Unity calls this when the component goes away, so the health bar is cleared even if
	/// StateDestory never ran.
	/// </summary>
	protected void OnDestroy()
	{
		Clear();
	}

	public virtual void Clear()
	{
		if (mHealthBar != null)
		{
			mHealthBar.Clear();
		}
	}
	
	abstract public void Init(ObjectData data);

	protected virtual void InitWithPredefinedData()
	{
		
	}

	public virtual void UpdateLogic()
	{
		
	}
    
    public void OnLogicClear()
    {
    }
    
    /// <summary>
    /// Each collection is guarded separately, so a repeated call neither duplicates the list entry
    /// nor throws on an existing dictionary key.
    /// </summary>
    public void AddAttacker(EFObject obj)
    {
        if (!mAttackerList.Contains(obj))
        {
            mAttackerList.Add(obj);
        }

        if (!mAttackerIDDict.ContainsKey(obj.uID))
        {
            mAttackerIDDict.Add(obj.uID, MapPos.Null);
        }
    }

    /// <summary>
    /// Removes the object from the list only; its uID entry stays in mAttackerIDDict until
    /// StateDestory clears it.
    /// </summary>
    public void RemoveAttacker(EFObject obj)
    {
        mAttackerList.Remove(obj);
    }

    public void ClearAttackerList()
    {
        mAttackerList.Clear();
    }

    protected NavMeshAgent mNavAgent;

    public void SetNavMashAgent(NavMeshAgent agent)
    {
        mNavAgent = agent;
    }

    abstract public Vector3 GetAttackPosition(EFObject obj, MapPos startPos = null);

    virtual protected void FindTarget()
    {
        
    }

    /// <summary>
    /// Both targets are cleared through their setters so that this object also leaves their
    /// attacker lists.
    /// </summary>
    virtual public void StateIdle()
    {
        mCurState = EFStateID.STATE_Idle;
        if (target != null)
        {
            target = null;
        }
        if (subTarget != null)
        {
            subTarget = null;
        }
    }

    virtual public void StateSeek()
    {
        mCurState = EFStateID.STATE_Seek;
        FindTarget();
    }

    /// <summary>
    /// Adds the HeroFightTips component on first use and places tips 0.6 above mUIYOffset; the two
    /// methods below follow the same pattern.
    /// </summary>
    public void UpdataFightTips(HeroFightTips.FightTipType type, int value = 0)
    {
        if (heroFightTips == null)
        {
            heroFightTips = gameObject.AddComponent<HeroFightTips>();
        }
        heroFightTips.SetFightTips(type, mUIYOffset + 0.6f, value, string.Empty);
    }

    public void UpdataFightMessage(string message)
    {
        if (heroFightTips == null)
        {
            heroFightTips = gameObject.AddComponent<HeroFightTips>();
        }
        heroFightTips.SetFightTips(HeroFightTips.FightTipType.message, mUIYOffset + 0.6f, 0, message);
    }

    public void UpdataFightAttUp(string message)
    {
        if (heroFightTips == null)
        {
            heroFightTips = gameObject.AddComponent<HeroFightTips>();
        }
        heroFightTips.SetFightTips(HeroFightTips.FightTipType.AttUp, mUIYOffset + 0.6f, 0, message);
    }

    /// <summary>
    /// Crit is applied before armor, then the rounded result is subtracted and clamped, and
    /// msg.damage is overwritten at each step. Example: damage 100 with crtDamage 150 gives
    /// 100*150/100 = 150, and a reduction of 0.2 then gives CeilToInt(120) = 120. A reduction of
    /// 0.25 on 101 gives CeilToInt(75.75) = 76.
    /// </summary>
    virtual public void StateAttacked(AttackMsg msg)
    {
		if (mHealthBar == null)
		{
			// The bar is created on the first hit and takes mTotalHP as it is at that moment, so
			// objects that are never hit carry no bar.
			mHealthBar = gameObject.AddComponent<HealthBar>();
			mHealthBar.Init(mUIYOffset, mTotalHP, this);
		}

        if (msg.isCrtical)
        {
            //暴击后伤害处理
            msg.damage = msg.damage * msg.crtDamage / 100;
            // The tip shows the crit-scaled damage before armor reduction, with integer division
            // truncating the percentage result.
            UpdataFightTips(HeroFightTips.FightTipType.crtical, msg.damage);
        }
        // With ignoreArmor set, DamageReduction is not consulted and the full damage goes through.
        float reduction = msg.ignoreArmor ? 0f : EFUtility.DamageReduction(mArmorValue);
        //伤害应该是浮点数，当伤害出现小数，则转为数字显示时候会有不同的值。没有转变前，服务器和客户端的伤害数值
        //都是正确的，转变后就会出现误差。
        msg.damage = Mathf.CeilToInt(msg.damage * (1 - reduction));

        mCurHP -= msg.damage;
        // Clamping keeps HP within 0..mTotalHP, so overkill stops at 0 and negative damage cannot
        // raise HP above the total.
        mCurHP = Mathf.Clamp(mCurHP, 0, mTotalHP);

        mHealthBar.UpdateHP(mCurHP);
        
        // The object is not destroyed here; the router delivers STATE_Destroy to msg.receiver,
        // passing msg.sender as sender.
        if (mCurHP == 0)
        {
            MessageRouter.instance.SendSetStateMessage(
                EFStateID.STATE_Destroy,
                msg.receiver, msg.sender);
        }
    }

    /// <summary>
    /// Marks the object destroyed, clears its UI and makes every current attacker seek a new
    /// target.
    /// </summary>
    virtual public void StateDestory(int senderID)
    {
        mCurState = EFStateID.STATE_Destroy;
        if (mHealthBar != null)
        {
            mHealthBar.Clear();
        }
        if (heroFightTips != null)
        {
            heroFightTips.Clear();
        }
        // A single attacker is flagged directly. Otherwise flagging runs over an array copy, so an
        // override of needReseek that changes this list cannot break the loop.
        int count = mAttackerList.Count;
        if (count == 1)
        {
            mAttackerList[0].needReseek = true;
        }
        else
        {
            EFObject[] objs = new EFObject[count];
            mAttackerList.CopyTo(objs, 0);

            foreach (EFObject obj in objs)
            {
                obj.needReseek = true;
            }
        }
        mAttackerList.Clear();
        mAttackerIDDict.Clear();
    }

    public void SetStateMachine(EFStateMachine machine)
    {
        mStateMachine = machine;
    }

    public EFStateMachine GetStateMachine()
    {
        return mStateMachine;
    }

    /// <summary>
    /// Returns false if SetStateMachine has not supplied a machine; otherwise it returns whatever
    /// Process reports.
    /// </summary>
    public bool ProcessStateMachine(EFStateID stateID, EFMessage msg)
    {
        if (mStateMachine == null)
        {
            return false;
        }

        return mStateMachine.Process(stateID, msg);
    }

    /// <summary>
    /// Restores full HP and Idle directly, without messages or a health bar update, and leaves the
    /// attacker collections alone.
    /// </summary>
    public void TestRobReset()
    {
        mCurHP = mTotalHP;
        mCurState = EFStateID.STATE_Idle;
    }
}
