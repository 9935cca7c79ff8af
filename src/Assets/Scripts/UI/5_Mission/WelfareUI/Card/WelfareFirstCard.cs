/*
 * Card for a welfare reward shown as a whole. The first Init fills a centred grid with a reward
 * card for each gem, item, red, gold and food amount in every configured tier. Each Init then
 * picks the shop, claim or claimed widget from the event status and scores. Claiming goes through
 * WelfareUI.GetWelfareReward, and the shop button closes the welfare UI and opens the shop's
 * treasure tab.
 */
using UnityEngine;
using System.Collections.Generic;

public class WelfareFirstCard : MonoBehaviour 
{
    public UICenterGrid itemGrid;
    public GameObject itemCardPrefab;
    public WelfareData mWelfareData;
    private WelfareUI mWelfareUI;

    public GameObject btnGet;
    public GameObject btnShop;
    public GameObject AlreadyGet;

    private List<WelfareItemCard> cardList = new List<WelfareItemCard>();

	#region Develop
	
	public void Init(WelfareData welfareData, WelfareUI welfareUI)
	{
        mWelfareData = welfareData;
        mWelfareUI = welfareUI;
        // 资源类型
        if (cardList.Count == 0)
        {
            foreach (WelfareRewardData data in welfareData.mConfigData.data)
            {
                // Cards appear in the grid in this order: gem, items, red, gold, then oil shown as
                // food. Amounts of zero or less add no card.
                if (data.gem > 0)
                {
                    createResourceCard(EFObjectID.GID_DIAMOND, data.gem);
                }

                foreach (WelfareRewardItem itemData in data.items)
                {
                    createItemCard(itemData);
                }

                if (data.red > 0)
                {
                    createResourceCard(EFObjectID.GID_RED, data.red);
                }
                if (data.gold > 0)
                {
                    createResourceCard(EFObjectID.GID_GOLD, data.gold);
                }
                if (data.oil > 0)
                {
                    createResourceCard(EFObjectID.GID_FOOD, data.oil);
                }
            }

            itemGrid.repositionNow = true;
        }
        UpdateButtonStatus();
	}

    private void UpdateButtonStatus()
    {
        // Normal status shows only the shop button. Otherwise, equal received and current scores
        // mean the reward is claimed, and any difference offers the claim button.
        if (mWelfareData.mStatus == WelFareStatus.Normal)
        {
            btnGet.SetActive(false);
            btnShop.SetActive(true);
            AlreadyGet.SetActive(false);
        }
        else
        {
            if (mWelfareData.mReceiveScore == mWelfareData.mCurScore)
            {
                btnGet.SetActive(false);
                btnShop.SetActive(false);
                AlreadyGet.SetActive(true);
            }
            else
            {
                btnGet.SetActive(true);
                btnShop.SetActive(false);
                AlreadyGet.SetActive(false);
            }
        }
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

    private void createResourceCard(EFObjectID type, int num)
    {
        WelfareItemCard card = (Instantiate(itemCardPrefab) as GameObject).GetComponent<WelfareItemCard>();
        // Parenting keeps the world transform, so the local scale and position are reset
        // afterwards to sit in the grid.
        card.transform.parent = itemGrid.transform;
        card.InitWelfareResource(type, num);
        card.transform.localScale = new Vector3(1f, 1f, 1f);
        card.transform.localPosition = Vector3.zero;
        cardList.Add(card);

    }

    private void createItemCard(WelfareRewardItem itemData)
    {
        WelfareItemCard card = (Instantiate(itemCardPrefab) as GameObject).GetComponent<WelfareItemCard>();
        card.transform.parent = itemGrid.transform;
        card.InitWelfareItem(itemData);
        card.transform.localScale = new Vector3(1f, 1f, 1f);
        card.transform.localPosition = Vector3.zero;
        cardList.Add(card);
    }

	#endregion
}
