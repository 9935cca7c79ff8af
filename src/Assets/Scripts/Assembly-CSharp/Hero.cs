/*
 * Hero builds a fighting unit's stats in two layers. Base values come from predefined data for its
 * star value and level. UpdateEquipment then adds equipment, suit and star benefits to them to set
 * the live armor, damage, HP, speed and attack-component rates. Init wires up the hero data, level
 * label, equipment, skill and recall in that order, and UpdateLogic then drives the skill and
 * recall every tick. Attack and skill animation callbacks decide the next state and send it
 * through MessageRouter. Each hit taken is written back into HeroData as HP scaled to the
 * unequipped total.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof(EFSkill))]
public class Hero : Army
{
	public Animator animator;
	public RuntimeAnimatorController groundController;
	public RuntimeAnimatorController flyController;
	
	public RecallConfig	mRecallConfig;
	public SkillConfig	mSkillConfig;

	protected HeroData	mHeroData;
	protected EFSkill	mSkill;
	protected bool		mUseSkill;

	protected Transform mAvatarRoot;
	protected DressSystem mDress;
	
	/// <summary>
	/// The mInit fields hold values before equipment bonuses. UpdateEquipment always recomputes
	/// live stats as init plus bonus, so calling it again does not stack bonuses.
	/// </summary>
	private WorseInt	mInitArmorValue	= (WorseInt)0;
	private WorseInt	mInitDamage		= (WorseInt)0;
	
	/// <summary>
	/// This pair gives the HP ratio that UpdateEquipment keeps when the equipped total changes.
	/// </summary>
	private WorseInt	mInitCurHP		= (WorseInt)0;
	private WorseInt	mInitTotalHP	= (WorseInt)0;
	
	/// <summary>
	/// These are backups taken by HpFillTempStart and written back by HpFillTempEnd. Until
	/// HpFillTempStart runs they stay 0.
	/// </summary>
	private WorseInt	mCurHPBk	= (WorseInt)0;
	private WorseInt	mRecoverStartTimeBK	= (WorseInt)0;
	
	private HeroLevel	mLevelSprite;
	
	private ParticleSystem	mHalo;
	
	private WorseInt	mInitSkill		= (WorseInt)0;
	private float		mInitMovementSpeed;
	private WorseInt	mInitHitRate = (WorseInt)0;
    private WorseInt mInitDodgeRate = (WorseInt)0;
    private WorseInt mInitCritcalRate = (WorseInt)0;
    private WorseInt mInitCritcalDamage = (WorseInt)0;

	
	private float		mFlightHeight;
	
	private HaloSystem haloSystem;
    [System.NonSerialized]
    public EFObjectID PvPArmyID;
    [System.NonSerialized]
    public int PVPStartPos = 0;

    [System.NonSerialized]
    public Hero targetHero;
	
	public bool useSkill
	{
		get
		{
			return mUseSkill;
		}
		set
		{
			mUseSkill	=	value;
		}
	}
	
	public HeroData heroData
	{
		get
		{
			return mHeroData;
		}
	}
	
	public int Armor
	{
		get
		{
			return mArmorValue;
		}
	}
	
	public float Speed
	{
		get
		{
			return mMovementSpeed;
		}
	}
	
	public Vector3 forward
	{
		get
		{
			if(mAvatarRoot == null)
			{
				return Vector3.zero;
			}
			
			return mAvatarRoot.forward;
		}
	}
	
	public Vector3 localEulerAngles
	{
		get
		{
			if(mAvatarRoot == null)
			{
				return Vector3.zero;
			}
			
			return mAvatarRoot.localEulerAngles;
		}
	}
	
	/// <summary>
	/// The result is a fraction of the current total HP. If mTotalHP is 0, float division gives NaN
	/// or infinity rather than an exception.
	/// </summary>
	public float GetHpPercent()
	{
		return (float)mCurHP / (float)mTotalHP;
	}
	
	/// <summary>
	/// Current, init-current and init-total HP all become the same value, so the init ratio is 1.
	/// For example, total 1000 and percent 0.5 set all three to 500. HeroData HP is backed up
	/// first, then friend is reassigned so its setter rebuilds the enemy health bar from the new
	/// init values.
	/// </summary>
	public void HpFillTempStart(float percent)
	{
		mCurHP				= (WorseInt)(mTotalHP * percent);
		
		mInitCurHP			= (WorseInt)(mTotalHP * percent);
		mInitTotalHP		= (WorseInt)(mTotalHP * percent);
		
		mCurHPBk			= mHeroData.hp;
		mRecoverStartTimeBK	= mHeroData.recoverStartTime;
		
		friend = mFriend;
	}
	
	/// <summary>
	/// Call this only after HpFillTempStart. Otherwise the zero-initialised backups are written
	/// into HeroData.
	/// </summary>
	public void HpFillTempEnd()
	{
		mHeroData.recoverStartTime	= mRecoverStartTimeBK;
		mHeroData.hp				= mCurHPBk;
	}
	
	/// <summary>
	/// An enemy hero gets a health bar built from the init HP fields and is allowed through walls.
	/// A friendly hero passes through walls only in XCLowLimitSceneManager scenes.
	/// </summary>
	public override bool friend
	{
		set
		{
			mFriend	= value;
			
			if(!mFriend)
			{
				if(mHealthBar == null)
				{
					mHealthBar		= gameObject.AddComponent<HealthBar>();
				}
				
				mHealthBar.Init(mUIYOffset, mInitTotalHP, this);
				
				mHealthBar.UpdateHP(mInitCurHP);
				
				mThroughWall	= true;
			}
			else
			{
				if(EFCamera.instance.activeSceneManager is XCLowLimitSceneManager)
				{
					mThroughWall	= true;
				}
			}
		}
	}
		
	/// <summary>
	/// The Halo particle system is looked up under the Avatar child and is optional. Both configs
	/// are cleared here so that only UpdateEquipment assigns them.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		mAvatarRoot	= mRoot.FindChild("Avatar");
		
		haloSystem = gameObject.GetComponent<HaloSystem>();
		
		var	halo	= mAvatarRoot.FindChild("Halo");
			
		if(halo != null)
		{
			mHalo	= halo.GetComponent<ParticleSystem>();
		}

		mDress = gameObject.GetComponentInChildren<DressSystem>();
		
		mRecallConfig	= null;
		mSkillConfig	= null;	
	}
		
	/// <summary>
	/// Each call shrinks the halo's start size by one more unit.
	/// </summary>
	public void PutOnUI()
	{
		if(mHalo != null)
		{
			mHalo.startSize--;
		}
	}
	
	public override void Clear()
	{
		base.Clear();
		
		if(mLevelSprite != null)
		{
			mLevelSprite.Clear();
		}
	}
	
	/// <summary>
	/// Upgrade data is chosen by star value, and each stat is read for the current level. In PVP
	/// scenes movement speed is scaled by moveSpeedReduce. The attack component's hit, dodge and
	/// crit values are seeded with the init values so they hold something before UpdateEquipment
	/// overwrites them.
	/// </summary>
	protected override void InitWithPredefinedData()
	{
		var data	= EFUtility.GetHeroPreData().GetData(objectID);
		
		mUIYOffset	= data.uiYOffset;
		mInitMovementSpeed = data.movementSpeed;

        if (EFCamera.instance.activeSceneManager as XCPVPSceneManager)
        {
            mInitMovementSpeed = data.movementSpeed * PvPPredefinedData.Instance.moveSpeedReduce;
        }
        else
        {
            mInitMovementSpeed = data.movementSpeed;
        }

		
		HeroUpgradePredefinedData upgradeData 	= data.GetUpgradeData((int)mHeroData.starValue);
		
		mInitTotalHP	= upgradeData.GetHP((int)mLevel);
		
		mInitSkill		= upgradeData.GetSkillAddDamage((int)mLevel);
		mInitHitRate	= upgradeData.GetHitRate((int)mLevel);
        mInitDodgeRate = upgradeData.GetDodgeRate((int)mLevel);
        mInitCritcalRate = upgradeData.GetCriticalRate((int)mLevel);
        mInitCritcalDamage = upgradeData.GetCriticalDamage((int)mLevel);

		
		mAttackComponent.favoriteTarget 	= data.favoriteTarget;
		mAttackComponent.targets			= data.targets;
		mAttackComponent.damageType			= data.damageType;
		
		mAttackComponent.range				= data.attackRange;
		mAttackComponent.areaRange			= data.areaAttackRange;
		
		mAttackComponent.interval			= data.attackInterval;
		mInitDamage	= upgradeData.GetAttack((int)mLevel);
		
		mAttackComponent.additionalEffect	= data.additionalEffect;
		mAttackComponent.shakeCamera		= data.shakeCamera;
		
		mArmyType		= data.armyType;
		mInitArmorValue	= upgradeData.GetArmor((int)mLevel);

		mFlightHeight	= data.flightHeight;
		
		if(mAnim != null)
		{
			mAnim.AttackDelayTime			= data.attackTriggerTime;
			mAnim.AttackActionCompleteTime	= data.attackInterval;
		}
		mAttackComponent.hitRate = mInitHitRate;
        mAttackComponent.dodgeRate = mInitDodgeRate;
        mAttackComponent.crtRate = mInitCritcalRate;
        mAttackComponent.crtDamagePercent = mInitCritcalDamage;
	}
	
	/// <summary>
	/// mHeroData and mInitCurHP are set before base.Init. UpdateLevel and UpdateEquipment read
	/// mHeroData afterwards. The skill and recall are created last, and UpdateLogic and
	/// StateDestory use them, so Init must run before either.
	/// </summary>
	public override void Init(ObjectData data)
	{
		mHeroData		= data as HeroData;
		
		mInitCurHP	= mHeroData.hp;
		
		base.Init(data);
		
		UpdateLevel();
		
		UpdateEquipment();
		
		mSkill			= GetComponent<EFSkill>();
		mSkill.Init(this);
		
		mRecall	= ReCall.StartNew(this);
	}

    public ReCall mRecall;
	
	/// <summary>
	/// A frozen or hit-fly hero does not strike and drops back to idle. Otherwise the crit roll is
	/// made fresh for each attack.
	/// </summary>
	protected override void AttackDelegate()
	{
		if(mTarget != null)
		{
			if(mCurState != EFStateID.STATE_Ice && mCurState != EFStateID.STATE_HitFly) 				
			{
                bool isCrt = CheckIsCrt();
                mAttackComponent.Attack(isCrt);
				XCMusicManager.instance.PlayFightHitSE(objectID);
			}
			else
			{
				mAnim.ActionChange(AnimationType.Idle);
			}
		}
	}
	
	/// <summary>
	/// No level label is created in PVP scenes. Elsewhere the label is reused if it already exists.
	/// </summary>
	public void UpdateLevel()
	{
        if (!(EFCamera.instance.activeSceneManager is XCPVPSceneManager))
        {
            if (mLevelSprite == null)
            {
                mLevelSprite = gameObject.AddComponent<HeroLevel>();
            }

            mLevelSprite.Init(mUIYOffset, mHeroData.level.ToString());
        }
	}
	
	/// <summary>
	/// With the item system off, every bonus stays zero and live stats equal the init values.
	/// </summary>
	public void UpdateEquipment()
	{

		float	itf				= 0.0f;
		WorseInt	addArmorValue	= (WorseInt)0;	//防御
		WorseInt	addDamage		= (WorseInt)0;
		WorseInt	addHP			= (WorseInt)0;
		float	addSpeed		= 0.0f;
		WorseInt addSkill		= (WorseInt)0;
		WorseInt addHitRate 	= (WorseInt)0;	//命中
        WorseInt addDodgeRate = (WorseInt)0;	//闪避
        WorseInt addCritcalRate = (WorseInt)0;	//暴击几率(百分比)
        WorseInt addCritcalDamage = (WorseInt)0;	//暴击伤害（暴击伤害计算公式，这个值以百分比的形式显示）

		mRecallConfig	= null;
		mSkillConfig	= null;
		string weapon = string.Empty;

        if (GameSettingAssets.Instance.hasItemSystem)
        {
            List<ValvaTix.Item.Benefit> benefits = new List<ValvaTix.Item.Benefit>();

            // The item in position 3 supplies the weapon sprite. Recall and skill config items
            // only set their config and add no benefits.
            foreach (var item in mHeroData.equipment_list)
            {
                if (item == null)
                    continue;

                if (item.position == 3)
                {
                    weapon = item.ItCf.sprite;
                }

                if (item.ItCf is RecallConfig)
                {
                    mRecallConfig = item.ItCf as RecallConfig;
                    mRecallConfig.itemLevel = item.level;
                }
                else if (item.ItCf is SkillConfig)
                {
                    mSkillConfig = item.ItCf as SkillConfig;
                }
                else
                {
                    benefits.AddRange(item.Benefits);
                }
            }

            benefits.AddRange(XCItemDataManager.Instance.GetSuitBenefitConfig(mHeroData.equipment_list));
            benefits.AddRange(EFUtility.GetHeroStarBenefit((int)mHeroData.starValue));

            // Each benefit adds val plus enhanceVal. For integer stats this sum is truncated, so
            // 12.7 adds 12; speed keeps the fraction.
            foreach (var benefit in benefits)
            {
                itf = benefit.val + benefit.enhanceVal;

                switch (benefit.att)
                {
                    case EConfig.Attrs.defense:
                        addArmorValue += (int)itf;
                        break;
                    case EConfig.Attrs.hit:
                        // The hit attribute raises damage. Hit rate comes only from hit_rate.
                        addDamage += (int)itf;
                        break;
                    case EConfig.Attrs.hp:
                        addHP += (int)itf;
                        break;
                    case EConfig.Attrs.speed:
                        addSpeed += itf;
                        break;
                    case EConfig.Attrs.skill:
                        addSkill += (int)itf;
                        break;
                    case EConfig.Attrs.hit_rate:
                        addHitRate += (int)itf;
                        break;
                    case EConfig.Attrs.dodge_rate:
                        addDodgeRate += (int)itf;
                        break;
                    case EConfig.Attrs.critcal_rate:
                        addCritcalRate += (int)itf;
                        break;
                    case EConfig.Attrs.critcal_damage:
                        addCritcalDamage += (int)itf;
                        break;
                    default:
                        break;
                }
            }

            if (mDress != null)
            {
                mDress.UpdateDress(mHeroData.equipment_list);
            }
        }

        mArmorValue = mInitArmorValue + addArmorValue;

        // Maximum damage and damage are set to the same equipped value.
        mAttackComponent.damageMax = mAttackComponent.damage = mInitDamage + addDamage;


        mTotalHP =(WorseInt)( mInitTotalHP + addHP);
		// The current HP keeps the unequipped ratio. For example, init 300 of 600 with an equipped
		// total of 800 gives 400.
		mCurHP = (WorseInt)Mathf.RoundToInt((float)mInitCurHP / (float)mInitTotalHP * mTotalHP);
		
		mMovementSpeed = mInitMovementSpeed + addSpeed;
		
		
		mAttackComponent.skillValue	= (WorseInt)(mInitSkill + addSkill);
		mAttackComponent.hitRate		= (WorseInt)(mInitHitRate + addHitRate);
        mAttackComponent.dodgeRate = (WorseInt)(mInitDodgeRate + addDodgeRate);
        mAttackComponent.crtRate = (WorseInt)(mInitCritcalRate + addCritcalRate);
		mAttackComponent.crtDamagePercent = (WorseInt)(mInitCritcalDamage + addCritcalDamage) ;
		
		if(mHealthBar != null)
		{
			mHealthBar.Init(mUIYOffset, mTotalHP, this);
		}
		
		if(haloSystem != null)
		{
			haloSystem.InitHalo(mHeroData.equipment_list);
		}

		((AnimControl3D)mAnim).SetWeapon(weapon);

		

        // The PVP reduction is applied after all equipment bonuses are in place.
        if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
        {
            ArmyReduce();
        }
	}
	
	public void UpdateWing(bool equip)
	{
		UpdateWing(equip, mFlightHeight);
	}
	
	/// <summary>
	/// Without wings the height is 0 and the ground controller is used. With wings the given height
	/// and the fly controller are used.
	/// </summary>
	public void UpdateWing(bool equip, float height)
	{
		float	flightHeight	= 0.0f;
		
		if(equip)
		{
			flightHeight					= height;
			animator.runtimeAnimatorController	= flyController;
		}
		else
		{
			animator.runtimeAnimatorController	= groundController;
		}
		
		InitHeight(flightHeight);
	}
	
	/// <summary>
	/// The base logic runs first, then the skill, then the recall.
	/// </summary>
	public override void UpdateLogic()
	{
        base.UpdateLogic();

        mSkill.UpdateLogic();

        mRecall.UpdateLogic();
	}
	
	/// <summary>
	/// A re-seek is forced when the target is gone or out of attack range. A skill queued through
	/// useSkill is sent after any Seek message. Both flags are cleared so each request acts once.
	/// </summary>
	protected override void AttackCompleteDelegate()
	{
		if (mTarget == null)
		{
			mNeedReseek = true;
		}
        else if (!mNeedReseek && !EFUtility.InAttackRange(transform.position, mTarget.GetAttackPosition(this, MapPos.Null), mAttackComponent.range))
        {
            mNeedReseek = true;
        }

		if(mNeedReseek)
		{
			MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, uID, uID, 0.0f);
		}
		
		if(mUseSkill)
		{
			MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Skill, uID, uID, 0.0f);
		}
		
		mNeedReseek	= false;
		mUseSkill	= false;
	}
	
	public void TrigSkill()
	{
		MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Skill, uID, uID, 0.0f);
	}
	
	public override void StateIdle()
	{
		if(mAnim != null)
		{
			mAnim.ActionChange(AnimationType.Idle);
		}
		
		// Only low-limit scenes schedule a state change after a random idle delay. Unity's integer
		// Random.Range never returns the maximum.
		if(EFCamera.instance.activeSceneManager is XCLowLimitSceneManager)
		{
			int	delayInt	= Random.Range(mIdleTimeMin, mIdleTimeMax);
			MessageRouter.instance.SendMessage(EFMessageID.MSG_ChangeState, uID, uID, delayInt);
		}
	}

	/// <summary>
	/// On a hit, the base applies the damage. Outside replays, HP is then stored scaled to the
	/// unequipped total: 400 of 800 with an init total of 600 stores 300. The server time is stored
	/// as the recover start, and the data is marked dirty. On a miss, the level sprite is cleared
	/// and a miss tip is shown.
	/// </summary>
	public override void StateAttacked(AttackMsg msg)
	{
        if (CheckIsHit(msg))
        {
            base.StateAttacked(msg);

        	if(!(EFCamera.instance.activeSceneManager is XCReplaySceneManager))
			{
				float	ratio	= (float)mCurHP / (float)mTotalHP;
				mHeroData.hp	= (WorseInt)Mathf.RoundToInt((float)mInitTotalHP * ratio);

				mHeroData.recoverStartTime	= (WorseInt)EFGlobal.ServerTimeStamp;
				
				mHeroData.IsDirty = true;
			}
        }
        else
        {
            if (mLevelSprite != null)
            {
                mLevelSprite.Clear();
            }

            UpdataFightTips(HeroFightTips.FightTipType.miss, 0);
        }
	}

    //命中率计算
    bool CheckIsHit(AttackMsg msg)
    {
        // When this toggle is on, an attack with no hit rate counts as 100, so the defender's
        // dodge still applies.
        if (GameSettingAssets.Instance.HasToggle(GameSettingAssets.ToggleConfig.TType.HasBuildDodge) && msg.hitRate == 0)
        {
            msg.hitRate = 100;
        }
        if(msg.hitRate==0 || mAttackComponent.dodgeRate == 0)
		{
			return true;
		}

        // The hit chance is hit over hit plus dodge, using integer division. Hit 80 against dodge
        // 20 gives 80, so a roll of 80 or less hits.
        int HIT_SECTION = (int)((int)msg.hitRate * 100 / ((int)msg.hitRate + (int)mAttackComponent.dodgeRate));
        int RAND_INT = RandomManager.instance.Get(uID).Rand(0,100);
        if (RAND_INT <= HIT_SECTION)
        {
            return true;
        }
        return false;

    }

    /// <summary>
    /// A crit happens when the roll is no more than crtRate, so 0 never crits.
    /// </summary>
    bool CheckIsCrt()
    {
        if (mAttackComponent.crtRate == 0)
        {
            return false;
        }
        int CRT_RATE = (int)mAttackComponent.crtRate;
        int RAND_INT = RandomManager.instance.Get(uID).Rand(0, 100);
        if (RAND_INT <= CRT_RATE)
        {
            return true;
        }
        return false;
    }

	
	/// <summary>
	/// The recall is stopped when the hero is destroyed.
	/// </summary>
	public override void StateDestory(int senderID)
	{		
		base.StateDestory(senderID);

        if (mLevelSprite != null)
        {
            mLevelSprite.Clear();
        }

        mRecall.Stop();
	}


	/// <summary>
	/// Nothing happens if mAnim is null. In PVP the localized skill name is shown first. Timings
	/// come from mSkill. The delegates are bound only when empty, so repeated skills do not replace
	/// them.
	/// </summary>
	public virtual void StateSkill()
	{
		if(mAnim != null)
		{
            if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
            {
                var data = EFUtility.GetHeroPreData().GetData(objectID);
                UpdataFightMessage(COCLocalization.L.GetString("HM_" + data.skillID.ToString()));
            }
			mAnim.AttackSDelayTime			= mSkill.triggerTime;
			mAnim.AttackSCompleteTime		= mSkill.totalTime;
			
			mAnim.ActionChange(AnimationType.SAttack);
			
			if(mAnim.s_attackActionDelegate == null)
			{
				mAnim.s_attackActionDelegate	= new System.Action(SkillDelegate);
			}
			
			if(mAnim.s_attackAllCompleteDelegate == null)
			{
				mAnim.s_attackAllCompleteDelegate	= new System.Action(SkillCompleteDelegate);
			}
			
			XCMusicManager.instance.PlaySillSE(objectID);
		}	
	}
	
	/// <summary>
	/// This runs at the skill's trigger time during the SAttack animation.
	/// </summary>
	protected virtual void SkillDelegate()
	{
		mSkill.Trigger();
	}
	
	/// <summary>
	/// If no re-seek is pending, the hero goes back to its last state. The exception is a previous
	/// Attack state with the target now out of range and not destroyed, which sends Seek instead.
	/// The skill is reset in every case.
	/// </summary>
	protected virtual void SkillCompleteDelegate()
	{
		if(mNeedReseek)
		{
			MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, uID, uID, 0.0f);
			
			mNeedReseek	= false;
		}
		else
		{
			Vector3	targetPos	= mTarget.GetAttackPosition(this, MapPos.Null);
			
			if(mLastState == EFStateID.STATE_Attack
				&& !EFUtility.InAttackRange(transform.position, targetPos, mAttackComponent.range)
				&& mTarget.State != EFStateID.STATE_Destroy)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, uID, uID, 0.0f);
			}
			else
			{
				MessageRouter.instance.SendSetStateMessage(mLastState, uID, uID, 0.0f);
			}
		}
		
		mSkill.Reset();
	}
}
