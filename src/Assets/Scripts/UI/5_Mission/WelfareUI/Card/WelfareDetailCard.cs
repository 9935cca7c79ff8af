/*
 * One reward tier of a stepped welfare event. Init rebuilds the tier's reward cards and shows one
 * state widget (claim, shop, not ready, claimed or waiting), chosen by comparing the tier index
 * with the player's current and received steps. It then writes the description and progress text
 * and returns a header string. The header is the two-digit index prefixed with a letter for the
 * tier's state. The card can be reused because Init first destroys the previous reward cards.
 */
using UnityEngine;
using System.Collections.Generic;

public class WelfareDetailCard : MonoBehaviour 
{
    public GameObject itemCardPrefab;
    public UICenterGrid itemGrid;
    public UILabelEx lblCurDesp;
    public UILabelEx lblCurStep;
    public GameObject btnGet;
    public GameObject btnShop;
	public GameObject NotReady;
    public GameObject AlreadyGet;
    public GameObject WaitingGet;
    private WelfareUI mWelfareUI;
    private WelfareData mWelfareData;
    private List<WelfareItemCard> cardList = new List<WelfareItemCard>();
	#region Develop
	
	public string Init(int index, WelfareData welfareData, WelfareUI welfareUI)
	{
	    // "{0:D2}" pads to two digits, so index 3 gives "03".
	    string headStr = string.Format("{0:D2}",index);
		// Every state widget is hidden first, so only the branch below turns one on.
		btnGet.SetActive(false);
		btnShop.SetActive(false);
		NotReady.SetActive(false);
		AlreadyGet.SetActive(false);
        WaitingGet.SetActive(false);
		
	    mWelfareUI = welfareUI;
        mWelfareData = welfareData;
		// Destroys the cards from a previous Init so a reused card shows only this tier's rewards.
		foreach (WelfareItemCard card in cardList)
	    {
	        Destroy(card.gameObject);
	    }
	    cardList.Clear();
	    // index selects the tier in mConfigData.data, so it must be within that list.
	    WelfareRewardData sData = welfareData.mConfigData.data[index];
	    if (sData.gem > 0)
	    {
	        createResourceCard(EFObjectID.GID_DIAMOND, sData.gem);
	    }

	    foreach (WelfareRewardItem itemData in sData.items)
	    {
	        createItemCard(itemData);
	    }

	    if (sData.red > 0)
	    {
	        createResourceCard(EFObjectID.GID_RED, sData.red);
	    }
	    if (sData.gold > 0)
	    {
	        createResourceCard(EFObjectID.GID_GOLD, sData.gold);
	    }
	    if (sData.oil > 0)
	    {
	        createResourceCard(EFObjectID.GID_FOOD, sData.oil);
	    }

	    itemGrid.repositionNow = true;
		
	    gameObject.SetActive(true);
		
		int curStep = XCPlayerManager.instance.GetCurStep(welfareData);
		int recieveStep = XCPlayerManager.instance.GetRecieveStep(welfareData);
		
		// Worked case with curStep 4 and recieveStep 2: indexes 1 and 2 are claimed and take "c".
		// Indexes 3 and 4 take "a"; 3 offers the claim and 4 is waiting or not ready. Index 5 and
		// above are not reached and take "b".
		if(index <= recieveStep)
		{
			AlreadyGet.SetActive(true);
			headStr = "c" + headStr;
		}
		else if(index > recieveStep && index <= curStep)
		{
			// Only the tier right after the last claimed one can be claimed. What it shows depends
			// on the UI type and on whether the event status is Ready.
			if(index == (recieveStep + 1))
	        {
				if(welfareData.mConfigData.UIType ==  WelFareUIType.Normal)
				{
					btnGet.SetActive(true);
				}
				else if(welfareData.mConfigData.UIType ==  WelFareUIType.CurShop)
				{
                    // For CurShop, the shop button stands in for the claim button until the status
                    // is Ready.
                    if(welfareData.mStatus == WelFareStatus.Ready)
                    {
                        btnGet.SetActive(true);
                    }
                    else
                    {
                        btnShop.SetActive(true);
                    }
				}
                else if (welfareData.mConfigData.UIType == WelFareUIType.NeedJoin)
                {
					if(welfareData.mStatus == WelFareStatus.Ready)
                    {
                        btnGet.SetActive(true);
                    }
                    else
                    {
                        NotReady.SetActive(true);
                    }
                }
				else
				{
                    btnGet.SetActive(true);
				}
	        }
            else
            {
                // Later reached tiers wait their turn: they show WaitingGet when the status is
                // Ready, and not ready otherwise.
                if (welfareData.mStatus == WelFareStatus.Ready)
                {
                    WaitingGet.SetActive(true);
                }
                else
                {
                    NotReady.SetActive(true);
                }
            }
			headStr = "a" + headStr;
		}
		else if(index > curStep)
		{
			// Unreached tiers offer the shop only for AllShop events.
			if(welfareData.mConfigData.UIType ==  WelFareUIType.AllShop)
			{
				btnShop.SetActive(true);
			}
			else
			{
			    NotReady.SetActive(true);
			}
			headStr = "b" + headStr;
		}
		
		// IDs 4001 to 4015 share the party title, formatted with the required score.
		if((int)mWelfareData.mWelfareID > 4000
            && (int)mWelfareData.mWelfareID < 4016)
		{
			lblCurDesp.text = string.Format(COCLocalization.L.DAILY_WEL_PartyTitle, sData.requireScore);
		}
		else if(mWelfareData.mWelfareID ==  EFObjectID.WEL_Tournament)
		{
            // For the tournament, requireScore is a rank index, shown as that rank's name.
            lblCurDesp.text = string.Format(COCLocalization.L.DAILY_WEL_TourTitle, TournamentAssets.Instance.GetRankText((int)sData.requireScore));
		}
		else if(mWelfareData.mWelfareID ==  EFObjectID.WEL_CircusRank)
		{
		   lblCurDesp.text = COCLocalization.L.DAILY_WEL_CircusRankTips;
		}
		else
		{
			// Other events look up a key built from the event ID between "DAILY_" and "Title",
			// formatted with the required score.
			lblCurDesp.text = string.Format(COCLocalization.L.GetString("DAILY_" + welfareData.mWelfareID + "Title"), sData.requireScore);
		}

        // Reached tiers show full progress, e.g. "50/50"; the others show the current score, so 30
        // of 50 shows "30/50".
        if (index <= curStep)
        {
            lblCurStep.text = sData.requireScore.ToString() + "/" + sData.requireScore;
        }
        else
        {
            lblCurStep.text = welfareData.mCurScore.ToString() + "/" + sData.requireScore;
        }

	    return headStr;
	}

    private void createResourceCard(EFObjectID type, int num)
    {
        WelfareItemCard card = (Instantiate(itemCardPrefab) as GameObject).GetComponent<WelfareItemCard>();
        card.transform.parent = itemGrid.transform;
        card.InitWelfareResource(type, num);
        // Cards here are scaled to 0.9. Parenting keeps the world transform, so the local values
        // are set after the parent.
        card.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        card.transform.localPosition = Vector3.zero;
        cardList.Add(card);
        
    }

    private void createItemCard(WelfareRewardItem itemData)
    {
        WelfareItemCard card = (Instantiate(itemCardPrefab) as GameObject).GetComponent<WelfareItemCard>();
        card.transform.parent = itemGrid.transform;
        card.InitWelfareItem(itemData);
        card.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        card.transform.localPosition = Vector3.zero;
        cardList.Add(card);
    }

    void OnClickGet()
	{
        mWelfareUI.GetWelfareReward(mWelfareData.mWelfareID);
	}

	void OnClickShop()
	{
        mWelfareUI.OnClickClose();

        ShopUI ui = ShopUI.instance;
        ui.Init(); ui.OnTreasureClick();
	}
	#endregion
}
