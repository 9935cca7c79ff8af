/*
 * Card for a rank-based welfare reward. The first Init fills a centred grid with a reward card for
 * each gem, item, red, gold and food amount across every reward tier in the config. Later Init
 * calls reuse those cards and only refresh the claim buttons from the current and received scores.
 * The claim button forwards to WelfareUI, and the shop button closes the welfare UI and opens the
 * shop's treasure tab.
 */
using UnityEngine;
using System.Collections.Generic;

public class WelfareCircleRankCard : MonoBehaviour
{
    public UICenterGrid itemGrid;
    public GameObject itemCardPrefab;

    private List<WelfareItemCard> cardList = new List<WelfareItemCard>();
    public WelfareData mWelfareData;
    private WelfareUI mWelfareUI;

    public GameObject btnGet;
    public GameObject AlreadyGet;
    public GameObject NoRankYet;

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

        foreach (WelfareItemCard card in cardList)
        {
            card.InitWelfareResource(EFObjectID.GID_RED, (int)mWelfareData.mCurScore);
        }
        UpdateButtonStatus();
    }

    private void UpdateButtonStatus()
    {
        // A score of 0 means no rank yet. Otherwise, a received score equal to the current score
        // means the reward is already claimed, and any other value offers the claim button.
        if (mWelfareData.mCurScore == 0)
        {
            NoRankYet.SetActive(true);
            btnGet.SetActive(false);
            AlreadyGet.SetActive(false);
        }
        else
        {
            NoRankYet.SetActive(false);

            if (mWelfareData.mReceiveScore == mWelfareData.mCurScore)
            {
                btnGet.SetActive(false);
                AlreadyGet.SetActive(true);
            }
            else
            {
                btnGet.SetActive(true);
                AlreadyGet.SetActive(false);
            }
        }
    }

    private void OnClickGet()
    {
        mWelfareUI.GetWelfareReward(mWelfareData.mWelfareID);
    }

    private void OnClickShop()
    {
        mWelfareUI.OnClickClose();
        ShopUI ui = ShopUI.instance;
        ui.Init(); ui.OnTreasureClick();
    }

    private void createResourceCard(EFObjectID type, int num)
    {
        WelfareItemCard card = (Instantiate(itemCardPrefab) as GameObject).GetComponent<WelfareItemCard>();
        // Setting the parent keeps the world transform, so the local scale and position are reset
        // afterwards to fit the grid.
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
