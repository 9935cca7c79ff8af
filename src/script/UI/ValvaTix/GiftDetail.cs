/*
 * Popup for one union gift with two views: normalPart shows the reward and the sender, and
 * detailPart lists who received the gift. DisplayReward stores the gift in mGiftData, which
 * DisplayGiftDetail and DisplayDetail read, so it must run before them. An already claimed gift
 * that is opened again goes straight to the recipient list, which is fetched from the server or
 * taken from the gift's cached list.
 */
using UnityEngine;
using System.Collections.Generic;

////////////////////////////////////////////////////////////////////////////////

public class GiftDetail : MonoBehaviour 
{
	//Object part
	public GameObject		prefabName;
	
	public UILabelEx		lblTitle;
	public UILabelEx		lblTitleE;
	public UIGrid 			mGrid;

	public UILabelEx		lblRewardNum;
	public UILabelEx		lblSendName;
	public UISprite			logoIcon;
	public UILabel			lblLevel;
	public UILabel			lblJob;
	public GameObject		detailPart;
	public GameObject		normalPart;
	public GameObject		gemPart;
	public GameObject		emptyPart;

	private List<GiftName> 	mNameCardList = new List<GiftName>();

	private EmpireGiftData  mGiftData;
	////////////////////////////////////////////////////////////////////////////
	// MonoBehavior implement
	////////////////////////////////////////////////////////////////////////////
    
    public void DisplayDetail(List<EmpireGiftDetailData> recieveList)
	{
		// Needs mGiftData from an earlier DisplayReward. The old name cards are destroyed and one
		// new card is built per recipient.
		EmpireGiftDetailData sender = mGiftData.sender;
		gameObject.SetActive(true);
		detailPart.SetActive(true);
		normalPart.SetActive(false);
		lblTitle.text = COCLocalization.L.MSG_EmpireGiftDetail;
		lblSendName.text = string.Format(COCLocalization.L.MSG_EmpireGiftComeFrom, sender.name);
		LogoData.Instance.SetLogoDataIcon(logoIcon, (EFObjectID)sender.head);
		lblJob.text = CocUIUtility.ConvertJob(sender.job);
		lblLevel.text = EFUtility.PlayerExp2Level(sender.exp).ToString();
		
		foreach(GiftName name in mNameCardList)
		{
			Destroy(name.gameObject);
		}
		mNameCardList.Clear();
		
		foreach(EmpireGiftDetailData data in recieveList)
		{
			GameObject obj = Instantiate(prefabName) as GameObject;
			obj.transform.parent = this.mGrid.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			
			GiftName nameCard = obj.GetComponent<GiftName>();
			nameCard.Init(data);
			
			mNameCardList.Add(nameCard);
		}
		mGrid.repositionNow = true;
	}

	public void DisplayReward(int num, EmpireGiftData giftData, bool isJustGetReward)
	{
		gameObject.SetActive(true);
		detailPart.SetActive(false);
		normalPart.SetActive(true);
		gemPart.SetActive(false);
		emptyPart.SetActive(false);
		EmpireGiftDetailData sender = giftData.sender;
		mGiftData = giftData;
		// A claimed gift (status 1) that was not claimed just now skips the reward view and opens
		// the recipient list.
		if(giftData.curStatus == 1 && !isJustGetReward)
		{
			normalPart.SetActive(false);
			DisplayGiftDetail();
			return;
		}
		else
		{
			// Status 0 and status 1 show the gem reward with a get or already-got title. Status 2
			// and status 3 show the empty view, with their title in lblTitleE.
			if(giftData.curStatus == 0)
			{
				lblTitle.text = COCLocalization.L.MSG_EmpireGiftGet;
				gemPart.SetActive(true);
			}
			else if(giftData.curStatus == 1)
			{
				lblTitle.text = COCLocalization.L.MSG_AlreadyGet;
				gemPart.SetActive(true);
			}
			else if(giftData.curStatus == 2)
			{
				lblTitleE.text = COCLocalization.L.MSG_CloseZero;
				emptyPart.SetActive(true);
			}
			else if(giftData.curStatus == 3)
			{
				lblTitleE.text = COCLocalization.L.MSG_CloseData;
				emptyPart.SetActive(true);
			}

			
			lblSendName.text = string.Format(COCLocalization.L.MSG_EmpireGiftComeFrom, sender.name);
			LogoData.Instance.SetLogoDataIcon(logoIcon, (EFObjectID)sender.head);
			lblJob.text = CocUIUtility.ConvertJob(sender.job);
			lblLevel.text = EFUtility.PlayerExp2Level(sender.exp).ToString();
			// The amount gets an x prefix; for example, 50 becomes x50.
			lblRewardNum.text = "x"+num;
		}
	}

	public void DisplayGiftDetail()
	{
		long time = EFGlobal.ServerTimeStamp;
		// Per-gift throttle: within 30 server-time units of the last request, the stored benList
		// is reused. The time is stored before the reply arrives, so a failed request also blocks
		// a retry for that window.
		if (time - mGiftData.requestBenListTime < 30)
		{
			DisplayGiftRetHandle(true, mGiftData.benList);
		}
		else
		{
			mGiftData.requestBenListTime = time;
			new EvtRequestUnionGiftDetail(this.DisplayGiftRetHandle, mGiftData);
		}
	}
	
	private void DisplayGiftRetHandle(bool ret, List<EmpireGiftDetailData> recieveList)
	{
		if(ret)
		{
			DisplayDetail(recieveList);
		}
	}

	////////////////////////////////////////////////////////////////////////////
	// UI Event
	////////////////////////////////////////////////////////////////////////////
	
	void OnClickClose()
	{
		gameObject.SetActive(false);
	}

	void OnClickReturn()
	{
		// Returns to the reward view, with its gem or empty part as last set.
		detailPart.SetActive(false);
		normalPart.SetActive(true);
	}
}
