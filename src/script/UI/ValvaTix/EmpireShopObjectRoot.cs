/*
 * Runs the empire shop screen. Start fills the donation, medal and shop-tech labels. It then
 * rebuilds one card per configured shop item and adds one card per union gift, taken either from
 * the player manager's cached list or from a server request. Gift cards are named with a leading 0
 * and shop cards with a leading 1, so once the grid sorts by name the gifts sit ahead of the shop
 * items. Update keeps the donation cooldown display current every frame, and the donate buttons
 * open mDonatePart only after the cooldown has run out. Cards and the donate panel receive this
 * object, and the public After methods re-read player data into the labels.
 */
using UnityEngine;
using System.Collections.Generic;

////////////////////////////////////////////////////////////////////////////////

public class EmpireShopObjectRoot : MonoBehaviour 
{
	//DonateObject
	public GameObject		mDonatePart;
	
	//ShopItemObject
	public GameObject		prefabEmpireShopCard;
	public GameObject		prefabEmpireGiftCard;
	public UIGrid 			mGrid;

	/// <summary>
	/// Cards built by the last Start, kept so that a later Start can destroy them before it builds
	/// new ones.
	/// </summary>
	private List<EmpireShopCard> 	mShopCardList 	= new List<EmpireShopCard>();
	private List<EmpireGiftCard> 	mGiftCardList 	= new List<EmpireGiftCard>();
	
	//TopBar
	public UILabelEx			lblEmpireDonate;
	public UILabelEx			lblMyDonate;
	public UILabelEx			lblMedal;
	public UILabelEx			lblShopTecklevel;
	public UILabelEx			lblNextDonateTime;
	/// <summary>
	/// Donate button sprites: greyed (grayScale 1) while the cooldown runs and shown in colour (0)
	/// once it ends.
	/// </summary>
	public UISprite[]			sprDonate;
	
	public GiftDetail			mGiftDetail;
	
	/// <summary>
	/// The gift whose reward is on show. DisplayGetReward sets it, and a successful draw replaces
	/// it with the matching card's own data.
	/// </summary>
	private EmpireGiftData		mCurData;

	////////////////////////////////////////////////////////////////////////////
	// MonoBehavior implement
	////////////////////////////////////////////////////////////////////////////
    
    void Start() 
	{
		mDonatePart.gameObject.SetActive(false);

		lblMyDonate.text		= XCPlayerManager.instance.Player.GuildInfo.myDonate.ToString();

		lblShopTecklevel.text   = "Lv." + XCPlayerManager.instance.Player.GetEmpireSkillLevel(EmpireTeckType.TeckShop).ToString();

		lblEmpireDonate.text	= XCPlayerManager.instance.Player.GuildInfo.empireDonate.ToString();
		lblMedal.text			= XCPlayerManager.instance.Player.TotleMedalNum.ToString();

		UpdateDonateTime();

		foreach(EmpireShopCard card in mShopCardList)
		{
			Destroy(card.gameObject);
		}
		mShopCardList.Clear();
		
		int index = 0;
		foreach(ShopItemPredefinedData.EmpireShopItem data in ShopItemDatabase.Data.m_EmpireShopItem)
		{
			GameObject obj = Instantiate(prefabEmpireShopCard) as GameObject;
			obj.transform.parent = this.mGrid.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			// The "1" prefix plus the index gives the names 10, 11, 12 and so on. UIGrid sorts
			// names as text, so these come after gift cards named 00, 01 and so on.
			obj.name = string.Format("1{0}", index);
			
			EmpireShopCard card = obj.GetComponent<EmpireShopCard>();
			card.Init(data, this);
			
			mShopCardList.Add(card);
			index++;
		}

		mGiftDetail.gameObject.SetActive(false);
		foreach(EmpireGiftCard card in mGiftCardList)
		{
			Destroy(card.gameObject);
		}
		mGiftCardList.Clear();

		XCPlayerManager MyPlayerManager = XCPlayerManager.instance;
		long time = EFGlobal.ServerTimeStamp;
		// Requests are throttled: within 30 server-time units of the last request, the cached
		// UnionGiftData is shown instead. The time is stored before the reply arrives, so a failed
		// request also blocks another request for that window.
		if (time - MyPlayerManager.LastRequestUnionGiftTime < 30)
		{
			AfterGiftCallBack(true, MyPlayerManager.UnionGiftData);
		}
		else
		{
			MyPlayerManager.LastRequestUnionGiftTime = time;
			new EvtRequestUnionGift(this.AfterGiftCallBack);
		}
	}

	private void AfterGiftCallBack(bool ret, List<EmpireGiftData> retList)
	{
		// On failure no gift cards are added, and the grid is not re-sorted here.
		if(ret)
		{
			int index = 0;
			foreach(EmpireGiftData data in retList)
			{
				GameObject obj = Instantiate(prefabEmpireGiftCard) as GameObject;
				obj.transform.parent = this.mGrid.transform;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = Vector3.one;
				obj.name = string.Format("0{0}", index);
				
				EmpireGiftCard card = obj.GetComponent<EmpireGiftCard>();
				card.Init(data, this);
				
				mGiftCardList.Add(card);
				index++;
			}
	
			// Sorting and repositioning happen only once the gift cards exist, which places them
			// (names 0x) before the shop cards (names 1x).
			mGrid.sorted = true;
			mGrid.repositionNow = true;
		}
	}

    void Update() 
	{
		// Runs every frame so that the countdown and the button greying follow the server clock.
		UpdateDonateTime();
    }

	public void DisplayGetReward(EmpireGiftData data)
	{
		mCurData = data;
		if(mCurData.curStatus == 0)//收礼物界面
		{
			// For an unclaimed gift, the server is asked to draw it, and DisplayGetRewardHandle
			// shows the result.
			new EvtDrawUnionGift(this.DisplayGetRewardHandle, data.sender.name, data.giftID);
		}
		else//領過的礼物界面
		{
			mGiftDetail.DisplayReward(mCurData.gem, mCurData, false);
		}
	}

	private void DisplayGetRewardHandle(bool ret, int giftID, int leftNum)
	{
		if(ret)
		{
			foreach(EmpireGiftCard card in mGiftCardList)
			{
				// Matches by giftID. The first matching card is marked as claimed, takes the
				// remaining count from the server and becomes mCurData. If no card matches,
				// mCurData stays the gift passed to DisplayGetReward.
				if(card.mData.giftID == giftID)
				{
					card.ChangeToAlreadyGet();
					card.mData.leftNumber = leftNum;
					mCurData = card.mData;
					break;
				}
			}

			mGiftDetail.DisplayReward(mCurData.gem, mCurData, true);
		}
		else
		{
			EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_GetEmpireGiftDetailError);
		}
	}
	
	private void UpdateDonateTime()
	{
		long deltaTime = (long)EFGlobal.ServerTimeStamp - (long)XCPlayerManager.instance.Player.GuildInfo.last_donate_time;
		// The cooldown is over only when the elapsed time exceeds EmpireDonateTime. Example: with
		// a setting of 3600 and a donation made 1000 units ago, the else branch shows 2600
		// remaining.
		if(deltaTime > (int)GameSettingAssets.Instance.EmpireDonateTime)
		{
			lblNextDonateTime.gameObject.SetActive(false);
			foreach(UISprite spr in sprDonate)
			{
				spr.grayScale = 0.0f;
			}
		}
		else
		{
			lblNextDonateTime.gameObject.SetActive(true);
			int deltaShowTime = (int)GameSettingAssets.Instance.EmpireDonateTime - (int)deltaTime;
			// Clamps the value at zero; an elapsed time equal to the setting already shows 0 here.
			if(deltaShowTime < 0)
			{
				deltaShowTime = 0;
			}

			lblNextDonateTime.text = string.Format(COCLocalization.L.IET_NextDonateTime, EFUtility.ConvertToStringShort(deltaShowTime));

			foreach(UISprite spr in sprDonate)
			{
				spr.grayScale = 1.0f;
			}
		}
	}

	private void OnClickDonateFood()
	{
		long deltaTime = (long)EFGlobal.ServerTimeStamp - (long)XCPlayerManager.instance.Player.GuildInfo.last_donate_time;
		// The click is refused while the elapsed time is below EmpireDonateTime. At exactly the
		// setting the click passes, while UpdateDonateTime still shows a zero countdown.
		if(deltaTime < (int)GameSettingAssets.Instance.EmpireDonateTime)
		{
			return;
		}
		
		mDonatePart.gameObject.SetActive(true);
		// Food and Gold open the same panel; only the purchase type passed to Init differs.
		mDonatePart.GetComponent<EmpireShopDonate>().Init(EFPurchaseType.Food, this);
	}

	private void OnClickDonateGood()
	{
		long deltaTime = (long)EFGlobal.ServerTimeStamp - (long)XCPlayerManager.instance.Player.GuildInfo.last_donate_time;
		if(deltaTime < (int)GameSettingAssets.Instance.EmpireDonateTime)
		{
			return;
		}
		
		mDonatePart.gameObject.SetActive(true);
		mDonatePart.GetComponent<EmpireShopDonate>().Init(EFPurchaseType.Gold, this);
	}

	private void OnClickDonateClose()
	{
		mDonatePart.gameObject.SetActive(false);
	}

	public void AfterDonateUpdate()
	{
		lblMyDonate.text 		= XCPlayerManager.instance.Player.GuildInfo.myDonate.ToString();
		lblEmpireDonate.text	= XCPlayerManager.instance.Player.GuildInfo.empireDonate.ToString();

		// Stamping the donation time locally restarts the cooldown at the next UpdateDonateTime.
		// The labels above show myDonate and empireDonate as the caller left them.
		XCPlayerManager.instance.Player.GuildInfo.last_donate_time	= EFGlobal.ServerTimeStamp;
	}

	private void OnClickHelp()
	{
		EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_EmpireItemTips);
	}

	public void AfterUnlockUpdate()
	{
		lblEmpireDonate.text		= XCPlayerManager.instance.Player.GuildInfo.empireDonate.ToString();
	}

	public void AfterBuyUpdate()
	{
		lblMyDonate.text		= XCPlayerManager.instance.Player.GuildInfo.myDonate.ToString();
		lblMedal.text			= XCPlayerManager.instance.Player.TotleMedalNum.ToString();
	}
}
