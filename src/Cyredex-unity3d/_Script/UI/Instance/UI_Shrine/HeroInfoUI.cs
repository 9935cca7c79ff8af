/*
 * Shows a hero's stat sheet: base values for its level and star grade, plus a "+bonus" label for
 * each stat. Init needs an owned hero and fills the base stats. UpdateAppendAttri then sums
 * bonuses from equipped items, suit sets and the star grade, updates the dressed model and halo,
 * and passes a gear score to HeroUI. The drop-cell overload also plays the dress animation for the
 * changed part. On disable the scene's hero object reloads its equipment, and the ID is cleared.
 */
using UnityEngine;
using System.Collections.Generic;
using ValvaTix;

public class HeroInfoUI : MonoBehaviour 
{
	public UILabel damageTitle;
	public UILabel damage;
	public UILabel damageAppend;

	public UILabel hpTitle;
	public UILabel hp;
	public UILabel hpAppend;

	public UILabel armorTitle;
	public UILabel armor;
	public UILabel armorAppend;

	public UILabel movementPrefix;
	public UILabel movementValue;
	public UILabel movementValueAppend;

	public UILabel recoverPerPrefix;
	public UILabel recoverPerValue;

	public UILabel skillTitle;
	public UILabel skill;
	public UILabel skillAppend;

	public UILabel hitTitle;
	public UILabel hit;
	public UILabel hitAppend;

	public UILabel dodgeTitle;
	public UILabel dodge;
	public UILabel dodgeAppend;

	public UILabel critcalTitle;
	public UILabel critcal;
	public UILabel critcalAppend;

	public UILabel critcalDTitle;
	public UILabel critcalD;
	public UILabel critcalDAppend;


	private EFObjectID mObjectID;
	
	/// <summary>
	/// Optional dressing component on the shown hero model; a null value skips model updates.
	/// </summary>
	private DressSystem mDress;
	
	/// <summary>
	/// Base stats for the current level, stored for the gear-score sum.
	/// </summary>
	private int mHP;
	private int mArmor;
	private int mDamage;
	private int mSkill;
	private int mHit;
	private int mDodge;
	private int mCritcal;
	private int mCritcalD;
	
	
	
	/// <summary>
	/// Bonus totals, rebuilt from zero on each UpdateAppendAttri call.
	/// </summary>
	private int mHPBF;
	private int mArmorBF;
	private int mDamageBF;
	private float mSpeedBF;
	private int mSkillBF;
	private int mHitBF;
	private int mDodgeBF;
	private int mCritcalBF;
	private int mCritcalDBF;

	private HeroData mHeroData;
	private HeroUI mHeroUI;

	public void Init(EFObjectID objectID, Transform hero, HeroUI heroUI)
	{
		mObjectID = objectID;
		mHeroUI = heroUI;
		
		if(hero!=null)
			mDress = hero.GetComponentInChildren<DressSystem>();
		
		HeroData hData = null;
		// A hero the player does not own leaves every label unchanged.
		if(!XCPlayerManager.instance.Player.heroDict.TryGetValue(mObjectID, out hData))
			return;

		mHeroData = hData;
		
		HeroPredefinedData heroPredefinedData = EFUtility.GetHeroPreData();
		HeroBasePredefinedData basedData = heroPredefinedData.GetData(objectID);
		// Stat curves are chosen by star grade and then evaluated at the hero's level.
		HeroUpgradePredefinedData heroUpgradeData = basedData.GetUpgradeData((int)(hData.starValue));
		

		
		movementPrefix.text = COCLocalization.L.ITT_MOVEMENT+":";
		movementValue.text = basedData.movementSpeed.ToString();
		
		int lv = (int)hData.level;
		
		damageTitle.text = COCLocalization.L.ITT_DAMAGE+":";
		mDamage = heroUpgradeData.GetAttack(lv);
		damage.text = mDamage.ToString();
		
		hpTitle.text = COCLocalization.L.ITT_HP+":";
		mHP = heroUpgradeData.GetHP(lv);
		hp.text = mHP.ToString();
		
		armorTitle.text = COCLocalization.L.ITT_ARMOR+":";
		mArmor = heroUpgradeData.GetArmor(lv);
		armor.text = mArmor.ToString();
		
		// Recovery is rounded to whole units before being formatted as a time.
		int recoverValue = Mathf.RoundToInt(heroUpgradeData.GetRecover(lv));
		recoverPerPrefix.text = COCLocalization.L.ITT_REGTIME+":";
		recoverPerValue.text = EFUtility.ConvertToString(recoverValue);

		skillTitle.text = COCLocalization.L.ITT_SKILL+":";
		mSkill = heroUpgradeData.GetSkillAddDamage(lv);
		skill.text = mSkill.ToString();

		hitTitle.text = COCLocalization.L.ITT_HIT+":";
		mHit = heroUpgradeData.GetHitRate(lv);
		hit.text = mHit.ToString();

		dodgeTitle.text = COCLocalization.L.ITT_DODGE+":";
		mDodge = heroUpgradeData.GetDodgeRate(lv);
		dodge.text = mDodge.ToString();

		critcalTitle.text = COCLocalization.L.ITT_CRTICAL+":";
		mCritcal = heroUpgradeData.GetCriticalRate(lv);
		critcal.text = mCritcal.ToString();

		critcalDTitle.text = COCLocalization.L.ITT_CRTICALD+":";
		mCritcalD = heroUpgradeData.GetCriticalDamage(lv);
		critcalD.text = mCritcalD.ToString();

		UpdateAppendAttri();
	}

	void OnEnable()
	{
	}
	
	void OnDisable()
	{
		// Pushes equipment changes made on this screen to the shrine's scene hero before the ID is
		// cleared.
		UpdateSceneHero();
		mObjectID = EFObjectID.ID_None;
	}
	
	public void UpdateSceneHero()
	{
		Hero hero = null;

		Shrine shrine = EFCamera.instance.activeSceneManager.shrine;
		if(shrine != null)
		{
			if(shrine.heroDict.TryGetValue(mObjectID, out hero))
			{
				hero.UpdateEquipment();
			}
		}
	}

	public void UpdateAppendAttri(UICell dropCell)
	{
		UpdateAppendAttri();
		if(mDress != null && dropCell!=null)
		{
			// The equipment part enum name selects the animation to play.
			mDress.UpdateAnim(dropCell.mParts.ToString());
		}
	}

	public void UpdateAppendAttri()
	{
		mDamageBF = 0;
		mHPBF = 0;
		mArmorBF = 0;
		mSpeedBF = 0;
		mSkillBF = 0;
		mHitBF = 0;
		mDodgeBF = 0;
		mCritcalBF = 0;
		mCritcalDBF = 0;

		float attack = 0f;
		HeroData h = null;
		// With the item system off, the totals are reset to zero but the bonus labels and gear
		// score are not updated.
		if(!GameSettingAssets.Instance.hasItemSystem)
		{
			return;
		}
		if(XCPlayerManager.instance.Player.heroDict.TryGetValue(mObjectID, out h))
		{
			List<ValvaTix.Item.Benefit> list = new List<ValvaTix.Item.Benefit>();
			
			foreach(Item equipment in h.equipment_list)
			{
				if(equipment == null)
					continue;
				
				// Null equipment entries are skipped.
				list.AddRange(equipment.Benefits);
			}
			
			// Suit-set and star bonuses are added on top of the per-item benefits.
			list.AddRange(XCItemDataManager.Instance.GetSuitBenefitConfig(h.equipment_list));
			
			list.AddRange(EFUtility.GetHeroStarBenefit((int)mHeroData.starValue));
			
			foreach(ValvaTix.Item.Benefit bf in list)
			{
				// Each benefit is its base value plus its enhancement. The total is truncated to
				// int one benefit at a time, so two benefits of 2.7 add 4, not 5.
				attack = bf.val + bf.enhanceVal;
				
				switch((EConfig.Attrs)bf.att)
				{
				case EConfig.Attrs.defense:
					mArmorBF += (int)attack;
					break;
				// The hit attribute feeds the damage bonus; hit_rate is the separate accuracy
				// stat.
				case EConfig.Attrs.hit:
					mDamageBF += (int)attack;
					break;
				case EConfig.Attrs.hp:
					mHPBF += (int)attack;
					break;
				case EConfig.Attrs.speed:
					mSpeedBF += attack;
					break;
				case EConfig.Attrs.skill:
					mSkillBF += (int)attack;
					break;
				case EConfig.Attrs.hit_rate:
					mHitBF += (int)attack;
					break;
				case EConfig.Attrs.dodge_rate:
					mDodgeBF += (int)attack;
					break;
				case EConfig.Attrs.critcal_rate:
					mCritcalBF += (int)attack;
					break;
				case EConfig.Attrs.critcal_damage:
					mCritcalDBF += (int)attack;
					break;
				default:
					break;
				}
			}
			
			if(mDress!=null)
			{
				mDress.UpdateDress(h.equipment_list, true);
			}
			
		}

		mHeroUI.ReInitHalo(h.equipment_list);

		damageAppend.text = mDamageBF == 0 ? string.Empty : "+"+mDamageBF.ToString();
		hpAppend.text = mHPBF == 0 ? string.Empty : "+"+mHPBF.ToString();
		armorAppend.text = mArmorBF == 0 ? string.Empty : "+"+mArmorBF.ToString();
		// Speed is a float, so values within Epsilon of zero count as no bonus.
		movementValueAppend.text = Mathf.Abs(mSpeedBF) < Mathf.Epsilon ? string.Empty : "+"+mSpeedBF.ToString();
		skillAppend.text = mSkillBF == 0 ? string.Empty : "+"+mSkillBF.ToString();
		hitAppend.text = mHitBF == 0 ? string.Empty : "+"+mHitBF.ToString();
		dodgeAppend.text = mDodgeBF == 0 ? string.Empty : "+"+mDodgeBF.ToString();
		critcalAppend.text = mCritcalBF == 0 ? string.Empty : "+"+mCritcalBF.ToString();
		critcalDAppend.text = mCritcalDBF == 0 ? string.Empty : "+"+mCritcalDBF.ToString();

		// The gear score uses base plus bonus for HP, armor, damage, critical damage, critical
		// rate and dodge only; speed, skill and hit rate are not included.
		int tempGsValue = EFUtility.GetGSValue(mHP+mHPBF,mArmor+mArmorBF,mDamage+mDamageBF,mCritcalD+mCritcalDBF,mCritcal+mCritcalBF,mDodge+mDodgeBF);
		mHeroUI.UpdateGsValue(tempGsValue);
	}

}
