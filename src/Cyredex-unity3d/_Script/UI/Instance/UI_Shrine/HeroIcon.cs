/*
 * Renders one hero card in the hero list. The card takes one of three states: an unknown
 * placeholder, an owned (unlocked) hero, or a locked hero with its unlock-item requirement. It
 * routes clicks to the owning HeroUI for hiring or releasing attackers and defenders, opening hero
 * details, unlocking and HP recovery. The four-argument Init adds the level label and the
 * HeroState, which drives the recovery countdown in Update and the health checks in Press and the
 * hire buttons. ChangeStatus keeps the fight and defence toggles in step with HeroUI.
 */
using UnityEngine;
using ValvaTix;

public class HeroIcon : MonoBehaviour
{

	public GameObject bgLock;
	public GameObject bgUnlock;
	public GameObject lockSpr;
	public UISprite icon;
	public GameObject btnBag;
	public UILabel lblTime;
	public UILabel lblLevel;
	public UILabel lblLevelRequire;
	public UILabel lblLevelRequireOk;
	public UILabelEx lblName;
	public GameObject nameObject;
	public GameObject level;
	public UIFilledSprite mask;

	public GameObject goFight;
	public GameObject goUnFight;
	public GameObject goDefence;
	public GameObject goUnDefence;

	public GameObject context;
	public GameObject info;
	public UILabelEx heorInfo;
	public UIScrollBar attackBar;
	public UIScrollBar defenceBar;
	public UIScrollBar skillBar;
	public UIScrollBar dexBar;
	public GameObject heroInfoPart;
	public StarInfo heroStarPart;

	public Transform iconPart;

	/// <summary>
	/// True while the flipped info side is shown; Press flips back instead of acting.
	/// </summary>
	private bool isInfo = false;

	private HeroUI mHeroUI;
	private HeroState mState;
	private EFObjectID mObjectID;
	private bool mUnlocked = false;

	public void OnClickInfo()
	{
		isInfo = !isInfo;
		GetComponent<ShopItemCardAnimation>().PlayAnimation(isInfo);
	}

	public void Init(HeroUI heroUI, EFObjectID objectID, bool unlocked = false)
	{
		mHeroUI = heroUI;
		mObjectID = objectID;
		mUnlocked = unlocked;

		icon.spriteName =  EFUtility.GetHeroIconName(mObjectID, true);
		icon.MakePixelPerfect();
		lblTime.text = string.Empty;
		mask.fillAmount = 0f;
		// The name key is the hero ID name with "HID_" replaced by "HM_".
		lblName.text = COCLocalization.L.GetString(objectID.ToString().Replace("HID_", "HM_"));

		if(objectID == EFObjectID.HID_Unknow)
		{
			icon.gameObject.SetActive(false);
			bgLock.SetActive(true);
			bgUnlock.SetActive(false);
			btnBag.SetActive(false);
			level.SetActive(false);
			lblLevelRequire.gameObject.SetActive(false);
			lblLevelRequireOk.gameObject.SetActive(false);
			nameObject.SetActive(false);
			heroStarPart.gameObject.SetActive(false);
			heroInfoPart.SetActive(false);
		}
		else if(unlocked)
		{
			// The owned-hero branch reads heroDict directly, so an unlocked card expects the
			// player to own the hero.
			int starTemp = (int)(XCPlayerManager.instance.Player.heroDict[mObjectID].starValue);

			icon.gameObject.SetActive(true);
			icon.grayScale = 0f;
			bgLock.SetActive(false);
			bgUnlock.SetActive(true);
			bgUnlock.GetComponent<UISprite>().spriteName = EFUtility.GetHeroColor(starTemp);
			btnBag.SetActive(true);
			level.SetActive(true);
			lblLevelRequire.gameObject.SetActive(false);
			lblLevelRequireOk.gameObject.SetActive(false);
			nameObject.SetActive(true);

			heorInfo.text = COCLocalization.L.GetString(objectID.ToString().Replace("HID_", "HM_")+"_Intro");
			HeroBasePredefinedData data = EFUtility.GetHeroPreData().GetData(objectID);
			// The info values are divided by 10 to give bar fractions, so a rating of 7 fills 0.7
			// of the bar.
			attackBar.barSize = data.heroInfo.attackInfo/10.0f;
			defenceBar.barSize = data.heroInfo.defenceInfo/10.0f;
			skillBar.barSize = data.heroInfo.skillInfo/10.0f;
			dexBar.barSize = data.heroInfo.dexInfo/10.0f;

			// Puts the flip animation back on the front face, matching the isInfo reset at the end
			// of Init.
			GetComponent<ShopItemCardAnimation>().Reset();

			heroStarPart.gameObject.SetActive(true);
			heroStarPart.Init(starTemp);
			heroInfoPart.SetActive(true);

			Vector3 position = iconPart.localPosition;
			// Owned heroes shift the icon left to make room for the stars and info; locked heroes
			// keep it centred.
			position.x = -130;
			iconPart.localPosition = position;

		}
		else
		{
			icon.gameObject.SetActive(true);
			icon.grayScale = 1f;
			bgLock.SetActive(true);
			lockSpr.SetActive(false);
			bgUnlock.SetActive(false);
			btnBag.SetActive(false);
			level.SetActive(false);

			// Unlock cost is the first unlock-data entry, compared with the player's count of the
			// hero's unlock item.
			int unlockGoodCount = (int)(EFUtility.GetHeroPreData().GetData(objectID).GetUnlockData(0));
			int current = XCItemDataManager.Instance.GetItemCount(EFUtility.GetHeroPreData().GetData(objectID).unlockAndUpInfo.itemCode);
			// Having exactly the required amount counts as enough, so the "ready" label is shown.
			if(current>=unlockGoodCount)
			{
				lblLevelRequire.gameObject.SetActive(false);
				lblLevelRequireOk.gameObject.SetActive(true);
			}
			else
			{
				lblLevelRequireOk.gameObject.SetActive(false);
				lblLevelRequire.gameObject.SetActive(true);
				lblLevelRequire.text = string.Format(COCLocalization.L.HM_SoulLimit, unlockGoodCount);
			}

			nameObject.SetActive(true);

			heroStarPart.gameObject.SetActive(false);
			heroInfoPart.SetActive(false);


			Vector3 position = iconPart.localPosition;
			position.x = 0;
			iconPart.localPosition = position;
		}

		// Runs again in the four-argument Init once mState is set.
		ChangeStatus();

		isInfo = false;
		context.SetActive(true);
		info.SetActive(false);
	}

	public void ChangeStatus()
	{
		if(mHeroUI.CheckHeroAlreadyFight(mObjectID))
		{
			goFight.SetActive(false);
			goUnFight.SetActive(true);
		}
		else
		{
			goFight.SetActive(true);
			goUnFight.SetActive(false);
		}

		if(mHeroUI.CheckHeroAlreadyDefence(mObjectID))
		{
			goDefence.SetActive(false);
			goUnDefence.SetActive(true);
		}
		else
		{
			goDefence.SetActive(true);
			goUnDefence.SetActive(false);
		}
	}



	/// <summary>
	/// Used when health state is known. Without it mState stays as it was, Update stays idle and
	/// the Press health check is skipped.
	/// </summary>
	public void Init(HeroUI heroUI, EFObjectID objectID, bool unlocked, HeroState state)
	{
		Init(heroUI, objectID, unlocked);

		HeroData hero = null;
		if(XCPlayerManager.instance.Player.heroDict.TryGetValue(objectID, out hero))
		{
			lblLevel.text = hero.level.ToString();
		}

		mState = state;
		ChangeStatus();

	}
	

	void GoToSub()
	{
		mHeroUI.GoToSub(mObjectID);
	}

	void MakeUnlockAndUpStarString()
	{

	}

	void Press()
	{
		// A press while the info side is showing only flips the card back.
		if(isInfo)
		{
			OnClickInfo();
			return;
		}

		if(mObjectID == EFObjectID.HID_Unknow)
			return;

		if(!mUnlocked)
		{
			string tips = string.Empty;
			int unlockGoodCount = (int)(EFUtility.GetHeroPreData().GetData(mObjectID).GetUnlockData(0));
			// The same count check as in Init. With too few items a tip names the required count;
			// otherwise a confirm dialog leads to UnlockHeroHandle.
			if(unlockGoodCount > XCItemDataManager.Instance.GetItemCount(EFUtility.GetHeroPreData().GetData(mObjectID).unlockAndUpInfo.itemCode))
			{
				tips = string.Format(COCLocalization.L.HM_SoulLimit, unlockGoodCount);
				EFGlobal.instance.popupTips.PushTip(tips);
			}
			else
			{
				EFGlobal.instance.dialogUI.InitComplex(UnlockHeroHandle, string.Format(COCLocalization.L.HM_NeedSoulTips, unlockGoodCount));
			}
		}
		else
		{
			if(mState != null)
			{
				// A healthy hero opens its detail page. An injured hero goes to the recovery item
				// UI when that feature is toggled on and blood items exist; otherwise a gem prompt
				// is shown.
				if(mState.isHealth)
				{
					GoToSub();
				}
				else
				{
					if(GameSettingAssets.Instance.HasToggle(GameSettingAssets.ToggleConfig.TType.HasHeroRecover))
					{
						if(XCItemDataManager.Instance.GetBloodItemAllCount() > 0)
						{
							mHeroUI.recoverUI.gameObject.SetActive(true);
							mHeroUI.recoverUI.Init(mObjectID, mState);
						}
						else
						{
							// The remaining recovery time is converted to gems, and the
							// hero-specific discount is passed alongside the full price.
							int cost = EFUtility.ConvertTrainTimeToGem(mState.recoverTime);
							int costDiscount = XCPlayerManager.instance.GetHeroDiscoverDiscount(mObjectID, cost);
							BrareVioManager.instance.gemPrompUI.RecoverHeroHP(mObjectID, costDiscount, cost);
						}
					}
					else
					{
						int cost = EFUtility.ConvertTrainTimeToGem(mState.recoverTime);
						int costDiscount = XCPlayerManager.instance.GetHeroDiscoverDiscount(mObjectID, cost);
						BrareVioManager.instance.gemPrompUI.RecoverHeroHP(mObjectID, costDiscount, cost);
					}
				}
					
			}
		}

	}


	void UnlockHeroHandle(bool ret)
	{
		if(ret)
		{
			// Sends the unlock request with the guid of the player's item matching the hero's
			// unlock item code; the list refreshes only after the server confirms.
			new ValvaTix.EvtUnlockHero(mObjectID, XCItemDataManager.Instance.GetItemByCode(EFUtility.GetHeroPreData().GetData(mObjectID).unlockAndUpInfo.itemCode).item_guid, UnlockHeroServerCallback);
		}
	}

	void UnlockHeroServerCallback(bool ret)
	{
		if(ret)
		{
			mHeroUI.UnlockAndRefresh(mObjectID);
		}
	}

	void Update()
	{
		// Locked heroes and cards without a HeroState keep the empty timer and mask set by Init.
		if(!mUnlocked || mState == null)
			return;

		if(mState != null && mState.isHealth)
		{
			lblTime.text = string.Empty;
			mask.fillAmount = 0f;
		}
		else
		{
			lblTime.text = EFUtility.ConvertToString(mState.recoverTime);
			// The mask shows the part still to recover, so a recovery ratio of 0.25 leaves 0.75
			// filled.
			mask.fillAmount = 1f - mState.ratio;
		}
	}

	void OnClickUnDefence()
	{
		mHeroUI.FireDefence(mObjectID);
	}

	void OnClickUnAttack()
	{
		mHeroUI.FireAttack(mObjectID);
	}

	void OnClickDefence()
	{
		if(mState.isHealth)
		{
			// At the line-up limit a tip is shown, unless this hero is already a defender, in
			// which case HireDefence is still called.
			if (mHeroUI.CheckOverMaxDefenceHero() && !mHeroUI.CheckHeroAlreadyDefence(mObjectID))
			{
				EFGlobal.instance.popupTips.PushTip(COCLocalization.L.HM_MaxHeros);
			}
			else
			{
				mHeroUI.HireDefence(mObjectID);
			}
		}
	}

	void OnClickAttack()
	{
		if(mState.isHealth)
		{
			if (mHeroUI.CheckOverMaxFightHero() && !mHeroUI.CheckHeroAlreadyFight(mObjectID))
			{
				EFGlobal.instance.popupTips.PushTip(COCLocalization.L.HM_MaxHeros);
			}
			else if (mHeroUI.HireAttack(mObjectID))
			{
				goFight.SetActive(false);
				goUnFight.SetActive(true);
			}
		}
	}
}
