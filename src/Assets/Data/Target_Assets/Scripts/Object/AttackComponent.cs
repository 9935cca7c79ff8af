/*
 * Holds a unit's attack settings, serialized on the component and exposed through matching
 * properties, plus the owner, attack type and target set at runtime. Attack either deals damage at
 * once for melee or spawns a projectile and registers it as a logic object for ranged attacks.
 * Damage builds the list of targets, skips immune ones, applies the trapper's space limit, the
 * favourite-target multiplier and PvP scaling, then sends one attack message per target. Init must
 * run before Attack, and melee also needs SetTarget, because each branch reads the owner, target
 * or attack transform.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackComponent : MonoBehaviour
{
    public enum AttackType
    {
        Fight = 0,
        Shoot = 1,
    }

    [SerializeField]
    protected FavoriteTarget mFavoriteTarget;
    [SerializeField]
    protected Targets mTargets;
    [SerializeField]
    protected DamageType mDamageType;
    [SerializeField]
    protected float mAttackRange;
    [SerializeField]
    protected float mForbidRange;
    [SerializeField]
	protected float mAreaAttackRange;
    [SerializeField]
    protected float mAttackInterval;
    [SerializeField]
    protected float mAttackTriggerTime;
    [SerializeField]
	protected WorseInt mAttackValue = 0;
    [SerializeField]
	protected WorseInt mAttackValueMax = 0;
    [SerializeField]
	protected int mAdditionalEffect;
    [SerializeField]
	protected bool mShakeCamera;
    [SerializeField]
	protected List<EFObjectID> mImmunityID;
    /// <summary>
    /// The default of int.MaxValue means no limit. Only a TID_Trapper owner checks it.
    /// </summary>
    [SerializeField]
    protected int mMaxAttackSpace = int.MaxValue;
    [SerializeField]
    protected WorseInt mHitRate;
    [SerializeField]
    protected WorseInt mDodgeRate;
    [SerializeField]
    protected WorseInt mCrtRate;
    [SerializeField]
    protected WorseInt mCrtDPercent;
    [SerializeField]
    protected WorseInt mSkillValue;

    private EFObject mOwner;
    private EFObject mTarget;

    private AttackType mAttackType;
    private Transform mAttackTrans;// 攻击位置，激光枪为 lightgunExtreme 下的 default_default
    private GameObject mArrow;
    /// <summary>
    /// The effect component of the most recently fired projectile.
    /// </summary>
    private EFShootEffectBase ptrShoot;

    public FavoriteTarget favoriteTarget
    {
        get { return mFavoriteTarget; }
        set { mFavoriteTarget = value; }
    }

    public DamageType damageType
    {
        get { return mDamageType; }
        set { mDamageType = value; }
    }

    public Targets targets
    {
        get { return mTargets; }
        set { mTargets = value; }
    }

    public float range
    {
        get { return mAttackRange; }
        set { mAttackRange = value; }
    }

    public float forbidRange
    {
        get { return mForbidRange; }
        set { mForbidRange = value; }
    }

    public float areaRange
    {
        get { return mAreaAttackRange; }
        set { mAreaAttackRange = value; }
    }

    public float interval
    {
        get { return mAttackInterval; }
        set { mAttackInterval = value; }
    }

    public float triggerTime
    {
        get { return mAttackTriggerTime; }
        set { mAttackTriggerTime = value; }
    }

    public WorseInt damage
    {
        get { return mAttackValue; }
        set { mAttackValue = value; }
    }

    public WorseInt damageMax
    {
        get { return mAttackValueMax; }
        set { mAttackValueMax = value; }
    }

    public int additionalEffect
    {
        get { return mAdditionalEffect; }
        set { mAdditionalEffect = value; }
    }

    public bool shakeCamera
    {
        get { return mShakeCamera; }
        set { mShakeCamera = value; }
    }

    public int damagePerSec
    {
        get
        {
            // The attack value is divided by the interval and truncated. For example, 100 / 1.5
            // gives 66.
            return (int)((int)mAttackValue / mAttackInterval);
        }
    }

    public int damagePerSecMax
    {
        get
        {
            return (int)((int)mAttackValueMax / mAttackInterval);
        }
    }

    public List<EFObjectID> immunityID
    {
        get { return mImmunityID; }
        set { mImmunityID = value; }
    }

    /// <summary>
    /// Write-only: the limit is read only inside Damage.
    /// </summary>
    public int maxAttackSpace
    {
        set { mMaxAttackSpace = value; }
    }

    public WorseInt hitRate
    {
        get => mHitRate;
        set => mHitRate = value;
    }

    public WorseInt dodgeRate
    {
        get => mDodgeRate;
        set => mDodgeRate = value;
    }

    public WorseInt crtRate
    {
        get => mCrtRate;
        set => mCrtRate = value;
    }

    public WorseInt crtDamagePercent
    {
        get => mCrtDPercent;
        set => mCrtDPercent = value;
    }
    
    public WorseInt skillValue
    {
        get => mSkillValue;
        set => mSkillValue = value;
    }
    
    public void Init(EFObject owner, AttackType type, Transform attackTrans)
    {
        mOwner = owner;
        mAttackType = type;
        mAttackTrans = attackTrans;
    }

    public void SetTarget(EFObject target)
    {
        mTarget = target;
    }

    // 播放攻击动画 -> 服务器OnAttackHit消息 -> AttackCompplete -> 下次发起攻击 
    public void Attack(bool isCrt = false)
    {
        switch (mAttackType)
        {
            case AttackType.Fight:
                // Melee damage is dealt at once at the target's position, so mTarget must be set.
                Damage(mTarget.transform.position, isCrt);
                if (mShakeCamera)
                {
                    EFCamera.instance.Shake();
                }
                break;
            case AttackType.Shoot:
                // Arrow被创建后就飞向目标
                mArrow = XCEffectManager.instance.NewArrow(mAttackTrans.position, mOwner.objectID);
                ptrShoot = mArrow.GetComponent<EFShootEffectBase>();
                ptrShoot.Shoot(mOwner, isCrt);

                // Registering the projectile with the scene manager makes it get logic updates.
                EFCamera.instance.activeSceneManager.AddLogicObject(ptrShoot);
                break;
            default:
                break;
        }
    }

    // 逻辑层造成伤害
    public void Damage(Vector3 pos, bool isCrt)
    {
        // A new list is built on each call.
        List<EFObject> targetList = new List<EFObject>();
        // Area attacks take every target that the scene manager finds within mAreaAttackRange of
        // pos. Otherwise only mTarget is hit.
        if (mDamageType == DamageType.DAMAGE_Area)
        {
            EFCamera.instance.activeSceneManager.GetAreaAttackTargetList(mOwner, pos, mAreaAttackRange, targetList);
        }
        else if (mTarget != null && targetList.Contains(mTarget) == false)
        {
            targetList.Add(mTarget);
        }

        // Space is summed across avatar targets. Once the running total exceeds the cap, that
        // avatar and every later one are skipped. For example, with cap 10 and spaces 6, 5, 3,
        // only the first is hit, because the totals are 6, 11 and 14.
        int housingSpace = 0;
        foreach (var target in targetList)
        {
            // Immune targets are skipped before their space is counted.
            if (mImmunityID.Contains(target.objectID))
            {
                //免疫
                continue;
            }
            if (mOwner.objectID == EFObjectID.TID_Trapper)
            {
                EFAvatar avatar = target as EFAvatar;
                if (avatar != null)
                {
                    housingSpace += avatar.housingSpace;
                    if (housingSpace > mMaxAttackSpace)
                    {
                        continue;
                    }
                }
            }
            // A favourite target multiplies the damage by mAdditionalEffect; for example, 40 with
            // an effect of 2 gives 80.
            int attackValue = (int)mAttackValue;
            if (EFUtility.IsFavoriteType(mFavoriteTarget, target.objectID))
            {
                attackValue *= mAdditionalEffect;
            }
            // In PvP, owners whose type lies strictly between BID_MainBuilding and BID_Max divide
            // damage by 15, and all others by 6, using integer division. For example, 80 becomes 5
            // or 13.
            if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
            {
                // 城墙和城主城
                if ((mOwner.objectID > EFObjectID.BID_MainBuilding && mOwner.objectID < EFObjectID.BID_Max))
                {
                    attackValue /= 15;
                }
                else
                {
                    attackValue /= 6;
                }
            }
            // True only when the owner is the Jupiter statue.
            bool fromFairy = mOwner.objectID == EFObjectID.BID_JupiterStatue ? true : false;
            // The crit flag is passed through as given; no crit roll happens here.
            MessageRouter.instance.SendAttackMessage(attackValue, target.uID, mOwner.uID, fromFairy,
                mOwner.objectID, mHitRate, mCrtDPercent, 0, isCrt);
        }
    }

    // 炮弹碰到目标 服务器消息调用
    public void Hit()
    {
        // Only drops the reference to the last projectile.
        if (mArrow != null)
        {
            mArrow = null;
        }
    }
}
