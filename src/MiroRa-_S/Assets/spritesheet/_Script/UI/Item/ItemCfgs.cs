/*
 * Fills an item detail panel for one item. refreshUI takes the item, and optionally a second item
 * to compare against, and shows its quality-colored name, level requirements, classes, category
 * and enhancement level. It then builds the property text in txtProperty from the equipment,
 * consumable or gift builder, followed by setDescription. For equipment it computes two power
 * scores, one from current stats and one from stats projected to the quality's max level, and
 * shows how they differ from the compared item. uiRef.itRef holds the shown item; Update reads it
 * for the enhancement countdown each frame, and the lock callback writes the new place back onto
 * it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ValvaTix;

/// <summary>
/// Some fields are used only after a null check on themselves or on a related field, so they may be
/// left unassigned. Labels that refreshUI uses unconditionally, such as itName, txtLv, txtHLv,
/// txtClasses, txtCategory, txtEnhanceLv, txtArmed and txtProperty, must be set.
/// </summary>
public class ItemCfgs : MonoBehaviour 
{
	public GameObject rootUI;
	/// <summary>
	/// refreshUI sets itRef here; Update, OnClickLock, LockItemCallBack and UpdateLockInfo read it
	/// afterwards.
	/// </summary>
	public UIItemRef uiRef;
	public UILabel itName;
	public UILabel txtArmed;
	public UILabel txtLv;
	public UILabel txtHLv;
	public UILabel txtClasses;
	public UILabel txtCategory;
	public UILabel txtEnhanceLv;
	public UILabel txtProperty;
	public GameObject btnInfo;
	public UILabelEx txtQuality;
	public UIInfoClick infoClick;
	public UILabelEx txtSuitTile;
	public UILabelEx txtSuitDesc;
	public UILabelEx txtSuitInfo;
	public GameObject gridInfoSuitList;
	/// <summary>
	/// refreshUI hides every entry, then fills and shows the first target_items.Count of them, so
	/// the array needs at least as many labels as the largest suit has pieces.
	/// </summary>
	public UILabelEx[] txtInfoSuitList;
	/// <summary>
	/// Only when this is set does setGSProperties compute the scores and write txtGS and txtGSV.
	/// </summary>
	public GameObject GSObject;//战力object
	public UILabelEx txtGS;//战力
	public UILabelEx txtGSV;//战略力

	/// <summary>
	/// Shown only for equipment; UpdateLockInfo picks its sprite from the item's place.
	/// </summary>
	public UISprite sprLock;

    /// <summary>
    /// Enhancement countdown, written by refreshUI and then again every frame by Update.
    /// </summary>
    public UILabelEx leftEnhanceTime = null;

    /// <summary>
    /// Hidden at the start of each refresh. The benefit comparison shows it when any attribute
    /// differs, and the last differing attribute decides whether it is green or red.
    /// </summary>
    public UILabelEx lblUpTipes;//提升悬疑
    /// <summary>
    /// Shown when any benefit carries a nonzero enhanceVal.
    /// </summary>
    public UILabelEx lblEnhanceTipes;//三级面板悬疑

    /// <summary>
    /// Polls each frame once an item is shown. While the item is enhancing, the remaining time is
    /// rif minus the server timestamp, truncated to int; for example, rif 1000 at server time 940
    /// passes 60 to ConvertToStringShort. The cast to Equipment requires CheckInEnhancement to be
    /// true only for Equipment items.
    /// </summary>
    private void Update()	
    {
        if(leftEnhanceTime != null && uiRef != null)
        {
            if(EFUtility.CheckInEnhancement(uiRef.itRef))
            {
                this.leftEnhanceTime.gameObject.SetActive(true);
                
                leftEnhanceTime.text = string.Format(COCLocalization.L.ITEM_EnhanceLeftTime, EFUtility.ConvertToStringShort((int)(((ValvaTix.Equipment)uiRef.itRef).rif - EFGlobal.ServerTimeStamp)));
            }
            else
            {
                this.leftEnhanceTime.gameObject.SetActive(false);
            }
        }
	}
	
	/// <summary>
	/// Hides the panel root; the next refreshUI shows it again.
	/// </summary>
	public void disable()
	{
        rootUI.SetActive(false);
	}

	/// <summary>
	/// Sends a lock request only for equipment whose place is 0, 1, 8 or 9; other places and
	/// non-equipment items are ignored. LockItemCallBack receives the place that comes back.
	/// </summary>
	void OnClickLock()
	{
		if (uiRef.itRef.ItCf is EquipmentConfig)
		{
			if (uiRef.itRef.place == 8
			    || uiRef.itRef.place == 9
			    || uiRef.itRef.place == 0
				|| uiRef.itRef.place == 1)
			{
				new EvtlockItem(uiRef.itRef.item_guid,LockItemCallBack);
			}
		}

    }

    /// <summary>
    /// Writes the returned place onto the shown item before refreshing, because UpdateLockInfo and
    /// RefreshSelectItem both read it. For example, a returned 8 switches the sprite to V2-Locked.
    /// </summary>
    void LockItemCallBack(int place)
    {
        uiRef.itRef.place = (WorseInt)place;
        UpdateLockInfo();
        UIHerosAndBags.sInstance.RefreshSelectItem(uiRef.itRef.place);
    }

    /// <summary>
    /// The sprite is hidden when there is no UIHerosAndBags instance or when the item is not
    /// equipment. Otherwise place 8 or 9 shows V2-Locked and any other place shows V2-UnLocked.
    /// </summary>
    private void UpdateLockInfo()
    {
        if (sprLock == null)
        {
            return;
        }
       
        if (UIHerosAndBags.sInstance == null)
        {
            sprLock.gameObject.SetActive(false);
            return;
        }

		if (uiRef.itRef.ItCf is EquipmentConfig)
		{
			if (sprLock != null)
			{
				sprLock.gameObject.SetActive(true);

				if (uiRef.itRef.place == 8
                || uiRef.itRef.place == 9)
				{
					sprLock.spriteName = "V2-Locked";
				}
				else
				{
					sprLock.spriteName = "V2-UnLocked";
				}
				// Resizes the sprite so it matches whichever sprite name was just chosen.
				sprLock.MakePixelPerfect();
			}
		}
		else
		{
			if (sprLock != null)
			{
				sprLock.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Rebuilds the whole panel for itRef. comRef is used only for equipment, as the item whose
	/// benefits and power scores are compared against. isArmed hides the suit bonus text and
	/// txtSuitInfo, and isGet prefixes the name with the 'get' text. Order matters: txtProperty is
	/// cleared before the type-specific builders run, and setDescription appends after them.
	/// </summary>
	public void refreshUI(ValvaTix.Item itRef, ValvaTix.Item comRef = null,bool isArmed = false,bool isGet = false)
	{
		rootUI.SetActive(true);

		EquipmentConfig eCf = null;

        // Both hint labels are reset here, so hints from the previous item do not remain when the
        // new item is not equipment and no comparison runs.
        if (lblUpTipes != null)
        {
            lblUpTipes.gameObject.SetActive(false);
        }

        if (lblEnhanceTipes != null)
        {
            lblEnhanceTipes.gameObject.SetActive(false);
        }

		// Stored first, because uiRef.refresh and UpdateLockInfo at the end read it.
		uiRef.itRef = itRef;
		
		// Wraps the localized name in an NGUI color tag built from the quality color and closed by
		// [-].
		itName.text = "[" + EFUtility.ColorToString(ItemAssets.Instance.getQualityColor(itRef.ItCf))+"]" + COCLocalization.L.GetString(itRef.ItCf.sprite)+ "[-]";
		
		if (isGet) {
			
			itName.text = COCLocalization.L.ITEM_Get + " " + itName.text;

		}
		
		eCf = itRef.ItCf as EquipmentConfig;

		// Cleared here because setTextProperties and setDescription only append to this text.
		this.txtProperty.text = string.Empty;

		if (eCf != null) 
		{
			int lv = eCf.PlayerLevelRequirement;
			// Green when the player's level meets the requirement, red otherwise; for example,
			// requirement 20 at player level 25 gives [00FF00]20.
			txtLv.text = (lv <= XCPlayerManager.instance.Player.GetLevel() ? "[00FF00]" : "[FF0000]" )+ lv;
			
			txtHLv.text = eCf.HeroLevelRequirement.ToString();
			
			setClasses(eCf,(int)itRef.level);
			
			setEquipmentProperties(itRef,comRef);
			
			if(GSObject != null)
			{
				GSObject.SetActive(true);
			}
		} else {
			
			// For non-equipment, the level, hero level and class fields show the 'none' text, the
			// category shows the consumable text, and the enhancement row is hidden.
			txtLv.text = COCLocalization.L.ITEM_None;
			
			txtHLv.text = COCLocalization.L.ITEM_None;
			
			txtClasses.text = COCLocalization.L.ITEM_None;
			
			txtCategory.text = COCLocalization.L.ITEM_CConsumable;
			
			txtEnhanceLv.transform.parent.gameObject.SetActive(false);
			
			if (itRef.ItCf is ConsumableConfig) 
			{	
				setConsumableProperties(itRef);
				
				// A consumable's tclevel replaces the 'none' level text only when it is above
				// zero.
				int lv = (((ConsumableConfig)itRef.ItCf).tclevel);

				if(lv > 0)
				{
					txtLv.text = lv.ToString();
				}
			}
			else if (itRef.ItCf is GiftConfig)
			{
				setGiftProperties (itRef);
			}

			if(GSObject != null)
			{
				GSObject.SetActive(false);
			}
		}
		
		setDescription(itRef);

		// The armed label appears only for place 1 or 9.
		if(1 == itRef.place || 9 == itRef.place)
		{
			txtArmed.gameObject.SetActive(true);
		}
		else
		{
			txtArmed.gameObject.SetActive(false);
		}

		if (infoClick != null)
		{
			infoClick.Init();
		}

		// Suit handling runs only when the panel has a suit title label; without one, only btnInfo
		// is hidden.
		if(txtSuitTile != null)
		{
			// Every suit line is hidden first, so a suit with fewer pieces than the previous one
			// leaves no stale lines.
			for(int i=0;i < txtInfoSuitList.Length;i ++)
			{
				txtInfoSuitList[i].gameObject.SetActive(false);
			}

			SuitConfig cfg = ItemAssets.Instance.GetSuitByCode(itRef.item_code);

			if(cfg != null)
			{
				// Collects the item codes of the equipment returned for category 101 and passes
				// them to GetSuitMatchNumber, which gives the matched count shown in the title.
				List<string> owneds = new List<string>();
				List<ValvaTix.Item> equipList = XCItemDataManager.Instance.getCategories<ValvaTix.Equipment>(101);

				foreach(ValvaTix.Item item in equipList)
				{
					owneds.Add(item.item_code);
				}

				int matchNum = ItemAssets.Instance.GetSuitMatchNumber(itRef.item_code, owneds);

				// The title shows the localized suit name followed by matched/total; for example,
				// 2 matches in a 4-piece suit give '  (2/4)'.
				txtSuitTile.text = COCLocalization.L.GetString("ITEM_"+cfg.ID.ToString()) +"  ("+matchNum +"/"+cfg.target_items.Count+")";

				if(btnInfo != null && txtQuality != null)
				{
					txtQuality.text = txtSuitTile.text;
				}
				
				// Fills txtSuitDesc with the suit bonuses scaled by the percent that matches
				// matchNum.
				setTextProperties(cfg,txtSuitDesc,matchNum,isArmed);

				for(int i=0;i < cfg.target_items.Count;i ++)
				{
					string code = cfg.target_items[i].item_code;
					string name = COCLocalization.L.GetString(ItemAssets.Instance.getItemConfig(code).sprite);
					string quality = COCLocalization.L.GetString("ITEM_Quality_"+ItemAssets.Instance.getItemConfig(code).quality.ToString());
					
					// Pieces that HasItemInHero reports are green; all others are white.
					if(XCItemDataManager.Instance.HasItemInHero(code))
					{
						txtInfoSuitList[i].color = Color.green;
					}
					else
					{
						txtInfoSuitList[i].color = Color.white;
					}
					
					txtInfoSuitList[i].text = quality + name;
					
					txtInfoSuitList[i].gameObject.SetActive(true);
				}

				txtSuitTile.gameObject.SetActive(true);
				txtSuitDesc.gameObject.SetActive(true);

				// The suit info label shows only when isArmed is false.
				if(!isArmed)
				{
					txtSuitInfo.gameObject.SetActive(true);
				}
				else
				{
					txtSuitInfo.gameObject.SetActive(false);
				}

				gridInfoSuitList.SetActive(true);
				btnInfo.SetActive(true);
			}
			else
			{
				txtSuitTile.gameObject.SetActive(false);
				txtSuitDesc.gameObject.SetActive(false);
				txtSuitInfo.gameObject.SetActive(false);
				gridInfoSuitList.SetActive(false);
				btnInfo.SetActive(false);
			}
		}
		else if(btnInfo != null)
		{
			btnInfo.SetActive(false);
		}

		uiRef.refresh(false);

		UpdateLockInfo();

        // Same countdown as Update, computed here so the label is correct as soon as the panel is
        // filled. Unlike Update, it uses the itRef argument.
        if (leftEnhanceTime != null)
        {
            if (EFUtility.CheckInEnhancement(itRef))
            {
                this.leftEnhanceTime.gameObject.SetActive(true);

                leftEnhanceTime.text = string.Format(COCLocalization.L.ITEM_EnhanceLeftTime, EFUtility.ConvertToStringShort((int)(((ValvaTix.Equipment)itRef).rif - EFGlobal.ServerTimeStamp)));
            }
            else
            {
                this.leftEnhanceTime.gameObject.SetActive(false);
            }
        }
	}
	
	/// <summary>
	/// Each occupation requirement maps to sHeroClass[value - 1], so class values start at 1. A
	/// value of 0 replaces everything built so far with the 'none' text and stops the loop. For
	/// example, requirements {1, 3} give the ITEM_Centurion and HM_Panda strings, each followed by
	/// a space.
	/// </summary>
	void setClasses(EquipmentConfig eCf,int level)
	{
		QualityConfig qCf = null;
		
		string[] sHeroClass = {
			COCLocalization.L.ITEM_Centurion,
			COCLocalization.L.ITEM_Athena,
			COCLocalization.L.HM_Panda,
			COCLocalization.L.HM_Aphrodite,
			COCLocalization.L.HM_Spartacus,
			COCLocalization.L.HM_Artemis,
			COCLocalization.L.HM_Zeus};
		
		// Indexed directly by eCf.part, so part must be from 0 to 8; part 6 gives an empty
		// category.
		string[] sCategory = {
			COCLocalization.L.ITEM_CFeet, 
			COCLocalization.L.ITEM_CChest,  
			COCLocalization.L.ITEM_CShield, 
			COCLocalization.L.ITEM_CWeapon, 
			COCLocalization.L.ITEM_CNecklace,
			COCLocalization.L.ITEM_CHead, 
			string.Empty,
			COCLocalization.L.ITEM_CSkill,
            COCLocalization.L.ITEM_CRecall
		};

		string classesStr = string.Empty;
		
		qCf = ItemAssets.Instance.getQualityConfig(eCf);
		
		foreach (EConfig.HeroClass hClass in eCf.occupation_requirements) {
			
			if ((int)hClass == 0) {
				
				classesStr = COCLocalization.L.ITEM_None;
				break;
			}

			classesStr += sHeroClass[((int)hClass)-1] + " ";
		}
		
		txtClasses.text = classesStr;
		
		txtCategory.text = sCategory[((int)eCf.part)];
		
		txtEnhanceLv.transform.parent.gameObject.SetActive(true);
		
		// Current level over the quality's max_level; for example, level 3 with max_level 10 shows
		// 3/10.
		txtEnhanceLv.text = level+"/"+qCf.max_level;
	}
	
	/// <summary>
	/// Appends the benefit lines and power scores, comparing against comItRef when it is given.
	/// Recall items get one more line: the localized text for their desc plus _desp, formatted with
	/// objectLevel.
	/// </summary>
	void setEquipmentProperties(ValvaTix.Item eItRef,ValvaTix.Item comItRef = null)
	{
		if (comItRef == null) 
		{
			setTextProperties(eItRef.Benefits);
			setGSProperties(eItRef);
		} 
		else 
		{
			setTextProperties(eItRef.Benefits,comItRef.Benefits);
			setGSProperties(eItRef,comItRef);
		}

        if (eItRef.ItCf is RecallConfig)
        {
            txtProperty.text += "\n" + string.Format(COCLocalization.L.GetString(((RecallConfig)eItRef.ItCf).desc + "_desp"), ((RecallConfig)eItRef.ItCf).objectLevel);
        }
		
	}
	
	/// <summary>
	/// Items whose config is not a ConsumableConfig are left unchanged. A SkillConfig replaces
	/// txtProperty with its localized desc plus _desp; any other consumable appends one line per
	/// effect.
	/// </summary>
	void setConsumableProperties(ValvaTix.Item cItRef,ValvaTix.Item comItRef = null)
	{
		ConsumableConfig cCf = null;

        cCf = cItRef.ItCf as ConsumableConfig;
		
		if (cCf == null) 
		{
			return;
		}
		
		if (cItRef.ItCf is SkillConfig) 
		{
			txtProperty.text = COCLocalization.L.GetString(((SkillConfig)cItRef.ItCf).desc + "_desp");
		} 
		else 
		{
			setTextProperties(cCf.effects);
		}
	}
	
	/// <summary>
	/// Builds a localization key from the first two underscore-separated parts of the config name
	/// plus Desp, so a name A_B_C gives the key A_BDesp, shown in white. The name must contain at
	/// least one underscore.
	/// </summary>
	void setGiftProperties(ValvaTix.Item cItRef,ValvaTix.Item comItRef = null)
	{
		string[] srArr = cItRef.ItCf.name.Split('_');
		
		string nameDesc = "[FFFFFF]"+COCLocalization.L.GetString(srArr[0] + "_" + srArr[1]+"Desp")+"[-]";
		
		txtProperty.text = nameDesc;
	}
	
	/// <summary>
	/// reducePercent is reduce_percent[matchNum - 1] when matchNum is in 1..Count, and 0 otherwise,
	/// which hides every bonus. Each bonus shows val * reducePercent / 100, truncated to int, only
	/// when the result is above zero and isArmed is false; for example, val 50 at 40 percent shows
	/// +20. Entries are separated by spaces, not newlines.
	/// </summary>
	void setTextProperties(SuitConfig suitConfig, UILabelEx label, int matchNum, bool isArmed)
    {
        int i = 0;
		
		// After each white bonus entry, targetColor switches back to the label's own color.
		string targetColor = NGUITools.EncodeColor(label.color);
		string skyBlue = NGUITools.EncodeColor(Color.white);

		string tempStr = string.Empty;

		SuitItemBonus bonus = null;
		
		List<SuitItemBonus> attList = suitConfig.att_bonus;

		int reducePercent = 0;

		if(matchNum - 1 < suitConfig.reduce_percent.Count && matchNum - 1 >= 0)
		{
			reducePercent = (int)suitConfig.reduce_percent[matchNum - 1];
		}

		label.text = string.Empty;

		for (i = 0; i < attList.Count; i ++) 
		{
			bonus = attList[i];

			int attValue = (int)((float)bonus.val*reducePercent/100f);

			if(attValue > 0 && !isArmed)
			{
				tempStr = string.Format(EConfig.sProperties[((int)bonus.att)],skyBlue, " ",("+"+attValue) );

				tempStr += "   [" + targetColor + "]";

				label.text += tempStr;
			}
		}
	}
	
	/// <summary>
	/// Appends one line per configured benefit, using the sProperties pattern for its attribute
	/// with a "  +" sign before the value.
	/// </summary>
	void setTextProperties(List<BenefitConfig> benefits)
	{
		int i = 0;

		string yellow = NGUITools.EncodeColor(Color.yellow);
		string skyBlue = NGUITools.EncodeColor(Color.white);
		string tempStr = string.Empty;
		BenefitConfig tmpBenefit = null;
		yellow = NGUITools.EncodeColor(txtProperty.color);


		for (i = 0; i < benefits.Count; i ++) 
		{
			tmpBenefit = benefits[i];

			tempStr = string.Format (EConfig.sProperties[((int)tmpBenefit.att)],skyBlue, "  +",tmpBenefit.val);


			// Each line ends with a tag that returns to txtProperty's own color, so text appended
			// later keeps the label's color.
			tempStr += "\n[" + yellow + "]";

			txtProperty.text += tempStr;
		}
	}

	/// <summary>
	/// Appends one line per item benefit. A nonzero enhanceVal is shown after the base value in
	/// cyan and reveals lblEnhanceTipes. With beforeBenefits, the line also shows this attribute's
	/// val + enhanceVal minus the same attribute's total in the compared list, to two decimals, in
	/// green with plus or in red with minus. An attribute missing from that list counts as 0; for
	/// example, 30 + 5 against 40 gives red minus 5.00.
	/// </summary>
	void setTextProperties(List<ValvaTix.Item.Benefit> benefits,List<ValvaTix.Item.Benefit> beforeBenefits = null)
	{
		int i = 0;
		float difVal = 0f;
		string yellow = NGUITools.EncodeColor(Color.yellow);
		string skyBlue = NGUITools.EncodeColor(Color.white);
		string red = NGUITools.EncodeColor(Color.red);
		string green = NGUITools.EncodeColor(Color.green);
		string tempStr = string.Empty;
		ValvaTix.Item.Benefit tmpBenefit = null;
		yellow = NGUITools.EncodeColor(txtProperty.color);

        if (lblUpTipes != null)
        {
            lblUpTipes.gameObject.SetActive(false);
        }

        if (lblEnhanceTipes != null)
        {
            lblEnhanceTipes.gameObject.SetActive(false);
        }

		for (i = 0; i < benefits.Count; i ++) 
		{
			tmpBenefit = benefits[i];

			if (tmpBenefit.enhanceVal == 0f)
            {
                tempStr = string.Format(EConfig.sProperties[((int)tmpBenefit.att)],skyBlue, "  +", tmpBenefit.val);
			}
			else
			{
                // [00FFF4] colors the enhance bonus, and [-] returns to the pattern's color.
                tempStr = string.Format(EConfig.sProperties[((int)tmpBenefit.att)],skyBlue,"  +", tmpBenefit.val + "  [00FFF4]+" + tmpBenefit.enhanceVal + "[-]");

               
                if (lblEnhanceTipes != null)
                {
                    lblEnhanceTipes.gameObject.SetActive(true);
                }
			}

			// Equal totals add nothing and leave lblUpTipes as it is.
			if(beforeBenefits != null)
			{
				difVal = tmpBenefit.val + tmpBenefit.enhanceVal - getBenefitVal(tmpBenefit.att,beforeBenefits);
				
				if( difVal > 0)
				{
					tempStr += "[-]   [" + green +"](" + COCLocalization.L.ITEM_SignalAdd + difVal.ToString("f2") +")[-]";

                    if (lblUpTipes != null)
                    {
                        lblUpTipes.gameObject.SetActive(true);
                        lblUpTipes.color = Color.green;
                    }

				}
				else if(difVal < 0)
				{
					difVal = Mathf.Abs(difVal);
					tempStr += "[-]   [" + red +"](" + COCLocalization.L.ITEM_SignalSubtract + difVal.ToString("f2") +")[-]";

                    if (lblUpTipes != null)
                    {
                        lblUpTipes.gameObject.SetActive(true);
                        lblUpTipes.color = Color.red;
                    }
				}
			}
			
			tempStr += "\n[" + yellow + "]";

			txtProperty.text += tempStr;
		}
	}
	
	/// <summary>
	/// Does nothing unless GSObject is set. curGS comes from GetGSValue over HP, defense, hit, crit
	/// damage, crit rate and dodge rate summed from the item's current benefits. curGSV feeds
	/// GetGSValue the config's enhance_cfgs projected to the quality's max level as val +
	/// upgradeVal * max_level; for example, an HP entry with val 100 and upgradeVal 10 at max_level
	/// 20 contributes 300 HP. The compared item gets the same two scores.
	/// </summary>
	void setGSProperties(ValvaTix.Item curItem,ValvaTix.Item beforeItem = null)
	{

	    int curMaxLevel = ItemAssets.Instance.getQualityConfig(curItem.ItCf).max_level;
		int beforeMaxLevel = 0;

		int curHP = 0;
		int curHit = 0;
		int curDefense = 0;
		float curSpeed = 0;
		float curCritRate = 0;
		float curCritDam = 0;
		float curDodgeRate = 0;

		int curBaseHP = 0;
		int curUpHP = 0;
		int curBaseHit = 0;
		int curUpHit = 0;
		float curBaseCritDam = 0;
		float curUpCritDam = 0;
		int curBaseDefense = 0;
		int curUpDefense = 0;
		float curBaseSpeed = 0;
		float curUpSpeed = 0;
		float curBaseCritRate = 0;
		float curUpCritRate = 0;
		float curBaseDodgeRate = 0;
		float curUpDodgeRate = 0;

		int beforeHP = 0;
		int beforeHit = 0;
		int beforeDefense = 0;
		float beforeSpeed = 0;
		float beforeCritRate = 0;
		float beforeCritDam = 0;
		float beforeDodgeRate = 0;
		
		int beforeBaseHP = 0;
		int beforeUpHP = 0;
		int beforeBaseHit = 0;
		int beforeUpHit = 0;
		float beforeBaseCritDam = 0;
		float beforeUpCritDam = 0;
		int beforeBaseDefense = 0;
		int beforeUpDefense = 0;
		float beforeBaseSpeed = 0;
		float beforeUpSpeed = 0;
		float beforeBaseCritRate = 0;
		float beforeUpCritRate = 0;
		float beforeBaseDodgeRate = 0;
		float beforeUpDodgeRate = 0;

		int curGS = 0;
		int curGSV = 0;
		int beforeGS = 0;
		int beforeGSV = 0;

		// Looked up by item code and cast; it must be an EquipmentConfig, because its enhance_cfgs
		// drive the max-level projection.
		EquipmentConfig curEquipCfg = ItemAssets.Instance.getItemConfig(curItem.item_code) as EquipmentConfig;
		List<ValvaTix.Item.Benefit> beforeBenefits = null;
		
		List<ValvaTix.Item.Benefit> curBenefits = curItem.Benefits;
		List<BenefitConfig> curUpBenefits = curEquipCfg.enhance_cfgs;
		List<BenefitConfig> tmpBenefits;
		
		if (GSObject != null)
		{
			for(int i = 0; i < curBenefits.Count; i++)
			{
				ValvaTix.Item.Benefit curBenefit = curBenefits[i];

				if(curBenefit.att == 0)
				{
					curHP += (int)curBenefit.val;//当前宝石基础生命值bonus
				}
				else if(curBenefit.att == EConfig.Attrs.hit)
				{
					curHit += (int)curBenefit.val;//命中
				}
				else if(curBenefit.att == EConfig.Attrs.defense)
				{
					curDefense += (int)curBenefit.val;//防御
				}
				else if(curBenefit.att == EConfig.Attrs.speed)	
				{
					curSpeed += (float)curBenefit.val;//移动速度
				}
				else if(curBenefit.att == EConfig.Attrs.critcal_damage)	
				{
					curCritDam += (float)curBenefit.val;//暴击伤害
				}
				else if(curBenefit.att == EConfig.Attrs.critcal_rate)
				{
					curCritRate += (float)curBenefit.val;//暴击几率
				}
				else if(curBenefit.att == EConfig.Attrs.dodge_rate)
				{
					curDodgeRate += (float)curBenefit.val;//闪避几率
				}
			}

			for(int j = 0;j < curUpBenefits.Count;j++)
			{
				BenefitConfig curUpBenefit = curUpBenefits[j];

				if(curUpBenefit.att == 0)
				{
					curUpHP += (int)curUpBenefit.upgradeVal;//当前宝石升级生命值bonus
					curBaseHP += (int)curUpBenefit.val;//当前宝石基础生命值bonus
				}
				else if(curUpBenefit.att == EConfig.Attrs.hit)
				{
					curUpHit += (int)curUpBenefit.upgradeVal;//命中
					curBaseHit += (int)curUpBenefit.val;
				}
				else if(curUpBenefit.att == EConfig.Attrs.defense)
				{
					curUpDefense += (int)curUpBenefit.upgradeVal;//防御
					curBaseDefense += (int)curUpBenefit.val;
				}
				else if(curUpBenefit.att == EConfig.Attrs.speed)	
				{
					curUpSpeed += (float)curUpBenefit.upgradeVal;//移动速度
					curBaseSpeed += (float)curUpBenefit.val;
				}
				else if(curUpBenefit.att == EConfig.Attrs.critcal_damage)
				{
					curUpCritDam += (float)curUpBenefit.upgradeVal;//暴击伤害
					curBaseCritDam += (float)curUpBenefit.val;
				}
				else if(curUpBenefit.att == EConfig.Attrs.critcal_rate)
				{
					curUpCritRate += (float)curUpBenefit.upgradeVal;//暴击几率
					curBaseCritRate += (float)curUpBenefit.val;
				}
				else if(curUpBenefit.att == EConfig.Attrs.dodge_rate)
				{
					curUpDodgeRate += (float)curUpBenefit.upgradeVal;//闪避几率
					curBaseDodgeRate += (float)curUpBenefit.val;
				}
			}

			// Repeats both sums for the compared item, using its own config and max level.
			if(beforeItem != null)//升级界面/变幻界面
			{
				beforeBenefits = beforeItem.Benefits;

				beforeMaxLevel = ItemAssets.Instance.getQualityConfig(beforeItem.ItCf).max_level;

				EquipmentConfig beforeEquipCfg = ItemAssets.Instance.getItemConfig(beforeItem.item_code) as EquipmentConfig;

				tmpBenefits = beforeEquipCfg.enhance_cfgs;

				for(int i = 0; i < beforeBenefits.Count; i++)
				{
					ValvaTix.Item.Benefit beforeBenefit = beforeBenefits[i];

					if(beforeBenefit.att == 0)
					{
						beforeHP += (int)beforeBenefit.val;//之前宝石基础生命值bonus
					}
					else if(beforeBenefit.att == EConfig.Attrs.hit)
					{
						beforeHit += (int)beforeBenefit.val;//命中
					}
					else if(beforeBenefit.att == EConfig.Attrs.defense)
					{
						beforeDefense += (int)beforeBenefit.val;//防御
					}
					else if(beforeBenefit.att == EConfig.Attrs.speed)	
					{
						beforeSpeed += (float)beforeBenefit.val;//移动速度
					}
					else if(beforeBenefit.att == EConfig.Attrs.critcal_damage)	
					{
						beforeCritDam += (float)beforeBenefit.val;//暴击伤害
					}
					else if(beforeBenefit.att == EConfig.Attrs.critcal_rate)
					{
						beforeCritRate += (float)beforeBenefit.val;//暴击几率
					}
					else if(beforeBenefit.att == EConfig.Attrs.dodge_rate)
					{
						beforeDodgeRate += (float)beforeBenefit.val;//闪避几率
					}
				}

				for(int j = 0;j < tmpBenefits.Count;j++)
				{
					BenefitConfig beforeUpBenefit = tmpBenefits[j];
					
					if(beforeUpBenefit.att == 0)
					{
						beforeUpHP += (int)beforeUpBenefit.upgradeVal;//之前宝石升级生命值bonus
						beforeBaseHP += (int)beforeUpBenefit.val;//之前宝石基础生命值bonus
					}
					else if(beforeUpBenefit.att == EConfig.Attrs.hit)
					{
						beforeUpHit += (int)beforeUpBenefit.upgradeVal;//命中
						beforeBaseHit += (int)beforeUpBenefit.val;
					}
					else if(beforeUpBenefit.att == EConfig.Attrs.defense)
					{
						beforeUpDefense += (int)beforeUpBenefit.upgradeVal;//防御
						beforeBaseDefense += (int)beforeUpBenefit.val;
					}
					else if(beforeUpBenefit.att == EConfig.Attrs.speed)	
					{
						beforeUpSpeed += (float)beforeUpBenefit.upgradeVal;//移动速度
						beforeBaseSpeed += (float)beforeUpBenefit.val;
					}
					else if(beforeUpBenefit.att == EConfig.Attrs.critcal_damage)
					{
						beforeUpCritDam += (float)beforeUpBenefit.upgradeVal;//暴击伤害
						beforeBaseCritDam += (float)beforeUpBenefit.val;
					}
					else if(beforeUpBenefit.att == EConfig.Attrs.critcal_rate)
					{
						beforeUpCritRate += (float)beforeUpBenefit.upgradeVal;//暴击几率
						beforeBaseCritRate += (float)beforeUpBenefit.val;
					}
					else if(beforeUpBenefit.att == EConfig.Attrs.dodge_rate)
					{
						beforeUpDodgeRate += (float)beforeUpBenefit.upgradeVal;//闪避几率
						beforeBaseDodgeRate += (float)beforeUpBenefit.val;
					}
				}

                beforeGS = EFUtility.GetGSValue(beforeHP, beforeDefense, beforeHit, beforeCritDam, beforeCritRate, beforeDodgeRate);

                beforeGSV = EFUtility.GetGSValue(beforeBaseHP + beforeUpHP * beforeMaxLevel, beforeBaseDefense + beforeUpDefense * beforeMaxLevel, beforeBaseHit + beforeUpHit * beforeMaxLevel, beforeBaseCritDam + beforeUpCritDam * beforeMaxLevel, beforeBaseCritRate + beforeUpCritRate * beforeMaxLevel, beforeBaseDodgeRate + beforeUpDodgeRate * beforeMaxLevel);
			}

			//计算战力
            curGS = EFUtility.GetGSValue(curHP, curDefense, curHit, curCritDam, curCritRate, curDodgeRate);
            //计算战略力
            curGSV = EFUtility.GetGSValue(curBaseHP + curUpHP * curMaxLevel, curBaseDefense + curUpDefense * curMaxLevel, curBaseHit + curUpHit * curMaxLevel, curBaseCritDam + curUpCritDam * curMaxLevel, curBaseCritRate + curUpCritRate * curMaxLevel, curBaseDodgeRate + curUpDodgeRate * curMaxLevel);


            Debug.Log("curGS" + curGS + "curGSV" + curGSV + "beforeGS" + beforeGS + "beforeGSV" + beforeGSV + "curMaxLevel" + curMaxLevel + "beforeMaxLevel" + beforeMaxLevel);
			
			// A score that did not drop, including no change, shows in green with plus; a lower
			// score shows in red with the absolute drop. For example, 1200 against 1350 shows 1200
			// [FF0000](-150)[-].
			if (beforeItem != null) 
			{
                if (curGS >= beforeGS)
                {
                    txtGS.text = curGS + " [00FF00](+" +(curGS - beforeGS) +")[-]";
                }
                else
                {
                    txtGS.text = curGS + " [FF0000](-" + (beforeGS - curGS) + ")[-]";
                }

                if (curGSV >= beforeGSV)
                {
                    txtGSV.text = curGSV + " [00FF00](+" + (curGSV - beforeGSV) + ")[-]";
                }
                else
                {
                    txtGSV.text = curGSV + " [FF0000](-" + (beforeGSV - curGSV) + ")[-]";
                }
			}
			else
			{
				// Without a compared item, both scores are shown as plain numbers.
				txtGS.text = curGS.ToString();
                txtGSV.text = curGSV.ToString();
			}
			
		}
	}
	
	/// <summary>
	/// Adds a newline first if text already exists, then appends type-specific lines. For
	/// consumables, each effect with a listed attribute adds its own line, so several effects
	/// stack. Decomposition items add their localized desc; compound items add nothing.
	/// </summary>
	void setDescription(ValvaTix.Item itRef)
	{
		if (!string.IsNullOrEmpty(txtProperty.text)) 
		{
			txtProperty.text += "\n";
		}
		
		if (itRef.ItCf is ConsumableConfig)
		{
			for (int i = 0; i < (itRef.ItCf as ConsumableConfig).effects.Count; i ++) 
			{
				if ((itRef.ItCf as ConsumableConfig).effects[i].att == EConfig.Attrs.exp) 
				{
					txtProperty.text += COCLocalization.L.ITEM_BrandDesc + "\n";
				}
				else if((itRef.ItCf as ConsumableConfig).effects[i].att == EConfig.Attrs.chat_invite)	
				{
					txtProperty.text += COCLocalization.L.ITEM_01ChatInvite_desp + "\n";
				}
				else if((itRef.ItCf as ConsumableConfig).effects[i].att == EConfig.Attrs.chat_ask)	
				{
					txtProperty.text += COCLocalization.L.ITEM_02ChatAsk_desp + "\n";
				}
				else if((itRef.ItCf as ConsumableConfig).effects[i].att == EConfig.Attrs.chat_free)	
				{
					txtProperty.text += COCLocalization.L.ITEM_03ChatFree_desp + "\n";
				}
				else if((itRef.ItCf as ConsumableConfig).effects[i].att == EConfig.Attrs.change_name)	
				{
					txtProperty.text += COCLocalization.L.ITEM_ChangeName_desp + "\n";
				}
				else if((itRef.ItCf as ConsumableConfig).effects[i].att == EConfig.Attrs.build_time)
				{
					// The float effect value is truncated to int and formatted as a duration by
					// ConvertToString.
					txtProperty.text += string.Format(COCLocalization.L.ITEM_BuildSpeedUp_desp, EFUtility.ConvertToString((int)(float)(itRef.ItCf as ConsumableConfig).effects[i].val)) +"\n";
				}
				else if((itRef.ItCf as ConsumableConfig).effects[i].att == EConfig.Attrs.hero_blood)
				{
					txtProperty.text += string.Format(COCLocalization.L.ITEM_BuildBlood_desp, EFUtility.ConvertToString((int)(float)(itRef.ItCf as ConsumableConfig).effects[i].val)) +"\n";
				}
				else if((itRef.ItCf as ConsumableConfig).effects[i].att == EConfig.Attrs.notif_free)	
				{
					txtProperty.text += COCLocalization.L.ITEM_lbl_FNotif + "\n";
				}
				else if((itRef.ItCf as ConsumableConfig).effects[i].att == EConfig.Attrs.solider)	
				{
					// The effect value is a float holding an object ID; it is truncated to int
					// before the enum cast. The line then shows the trainingCost of the first
					// upgradeData entry for that avatar.
					EFObjectID type = (EFObjectID)(int)(float)(itRef.ItCf as ConsumableConfig).effects[i].val;

					AvatarBasePredefinedData data = EFUtility.GetAvatarPredefinedData().GetData(type);

					txtProperty.text += string.Format(COCLocalization.L.ITEM_Soul, data.upgradeData[0].trainingCost +"\n");
				}
				else if((itRef.ItCf as ConsumableConfig).effects[i].att == EConfig.Attrs.war_blood)
				{
					txtProperty.text += COCLocalization.L.ITEM_BloodWar_desp + "\n";
				}
				else if((itRef.ItCf as ConsumableConfig).effects[i].att == EConfig.Attrs.lantern)
				{
					txtProperty.text += COCLocalization.L.ITEM_Lantern_desp + "\n";
				}
			}
		}
		else if (itRef.ItCf is DecompositionConfig)
		{
			txtProperty.text += COCLocalization.L.GetString(itRef.ItCf.desc) + "\n";
		}
		else if (itRef.ItCf is CompoundsConfig)
		{
			
		}
	}
	
	/// <summary>
	/// Returns val + enhanceVal of the first benefit whose att matches, or 0 when none matches;
	/// later duplicates are ignored.
	/// </summary>
	float getBenefitVal(EConfig.Attrs att ,List<ValvaTix.Item.Benefit> srcArr)
	{
		float tmpVal = 0f;

		foreach (ValvaTix.Item.Benefit bef in srcArr) 
		{
			if(bef.att == att)
			{
				tmpVal = bef.val + bef.enhanceVal;

				break;
			}
		}

		return tmpVal;	
	}
	
	/// <summary>
	/// Config-list variant: returns the first matching val, or 0 when absent.
	/// </summary>
	float getBenefitVal(EConfig.Attrs att , List<BenefitConfig> srcArr)
	{
		float tmpVal = 0f;

		foreach (BenefitConfig bef in srcArr) 
		{
			if(bef.att == att)
			{
				tmpVal = bef.val;

				break;
			}
		}

		return tmpVal;	
	}
}
