/*
 * Shows one day's cell in a daily login reward list. setDailyConfig stores that day's DailyConfig
 * and fills the gold, oil, item and gem slots; getGiftValue and initData read it afterwards, so it
 * must be called first. initData compares the cell's day with the reward state to set the accept
 * text, the received mark and the gray background. It returns true only for the cell that can be
 * claimed now. A click is passed on through evtOnAcceptClick.
 */
using COCLocalization;
using UnityEngine;

public class DailyCardUI : MonoBehaviour
{
    public UILabel txtDays;
    public SystemGiftBlockUI giftGold;
    public SystemGiftBlockUI giftOil;
    public UIItemRef giftItemRef;
    public SystemGiftBlockUI giftGem;
    /// <summary>
    /// ACCEPT文字
    /// </summary>
    public GameObject txtAccept;
    /// <summary>
    /// 领取标志
    /// </summary>
    public UISprite sprReceived;
    public UILabel txtItemNumber;

    public UISprite[] sprBack;
    public System.Action<DailyCardUI> evtOnAcceptClick;
    private DailyConfig mDailyCfg;

    /// <summary>
    /// Reads the stored config: gold, food mapped to oil, or diamond mapped to gem; any other id
    /// gives 0.
    /// </summary>
    public int getGiftValue(EFObjectID id)
    {
        
        if (id == EFObjectID.GID_GOLD)
        {
            return mDailyCfg.gold;
        }
        else if (id == EFObjectID.GID_FOOD)
        {
            return mDailyCfg.oil;
        }
        else if (id == EFObjectID.GID_DIAMOND)
        {
            return mDailyCfg.gem;
        }
        return 0;
    }

    public ValvaTix.Item getGiftItem()
    {
        return giftItemRef.itRef;
    }

    public void setDailyConfig(DailyConfig dCfg)
    {

        ItemConfig itemCfg = null ;
        mDailyCfg = dCfg;
        this.txtDays.text = string.Format(L.DAILY_Days, mDailyCfg.day);
        setGiftValue(this.giftGold, EFObjectID.GID_GOLD, mDailyCfg.gold);
        setGiftValue(this.giftOil, EFObjectID.GID_FOOD, mDailyCfg.oil);
        // The item slot is shown only when ItemAssets knows the item code; the code also serves as
        // the item's guid.
        itemCfg = ItemAssets.Instance.getItemConfig(mDailyCfg.item_code);
        if (itemCfg != null)
        {
            this.giftItemRef.gameObject.SetActive(true);
            giftItemRef.itRef = new ValvaTix.Item();
            giftItemRef.itRef.item_guid = itemCfg.item_code;
            giftItemRef.itRef.item_code = itemCfg.item_code;
            giftItemRef.refresh(false);
            txtItemNumber.text = "x " + mDailyCfg.item_num;
        }
        else {
            this.giftItemRef.gameObject.SetActive(false);
        }
        setGiftValue(this.giftGem, EFObjectID.GID_DIAMOND, mDailyCfg.gem);
    }

    /// <summary>
    /// The accept text starts hidden and stays hidden unless a branch below turns it on.
    /// </summary>
    public bool initData(EvtDailyLoginReward.Rewards reward,int rewardDay,int nextRewardDay)
    {
        txtAccept.gameObject.SetActive(false);
        
        // With no claim pending (rewardDay < 0), the cell for the next reward day is shown plain
        // and not claimable.
        if (rewardDay<0&&nextRewardDay == mDailyCfg.day)
        {
            txtAccept.gameObject.SetActive(false);
            sprReceived.gameObject.SetActive(false);
            SetBackGroundGray(false);
            return false;
        }
        // A positive rewardDay marks the day that can be claimed. Example with rewardDay 3: days
        // 1–2 show received and gray, day 3 shows accept and returns true, and day 4 onward stays
        // plain.
        if (rewardDay > 0)
        {
            if (rewardDay == mDailyCfg.day)
            {
                txtAccept.gameObject.SetActive(true);
                sprReceived.gameObject.SetActive(false);
                SetBackGroundGray(false);
                return true;
            }
            else if (mDailyCfg.day < rewardDay)
            {
                sprReceived.gameObject.SetActive(true);
                SetBackGroundGray(true);

            }
            else if (mDailyCfg.day > rewardDay)
            {
                sprReceived.gameObject.SetActive(false);
                SetBackGroundGray(false);
            }
            else
            {
                SetBackGroundGray(false);
            }
        }
        else if (mDailyCfg.day <= reward.day)
        {
            sprReceived.gameObject.SetActive(true);
            SetBackGroundGray(true);
            if (mDailyCfg.day == reward.day)
            {
                txtAccept.gameObject.SetActive(true);
            }
        }
        else if (mDailyCfg.day > reward.day)
        {
            sprReceived.gameObject.SetActive(false);
            SetBackGroundGray(false);
        }
        else
        {
            SetBackGroundGray(false);
        }
        return false;
    }

    private void SetBackGroundGray(bool isGray)
    {
        // Gray is grayScale 1 and normal is 0, applied to every background sprite.
        for (int i = 0; i < sprBack.Length; i++)
        {
            if (isGray)
            {
                sprBack[i].grayScale = 1;
            }
            else
            {
                sprBack[i].grayScale = 0;
            }
        }
    }

    /// <summary>
    /// 设置礼物资源的值
    /// </summary>
    private void setGiftValue(SystemGiftBlockUI uiRef, EFObjectID id, int val)
    {
        // Zero or negative amounts hide the block instead of showing an empty reward.
        bool bEnable = val > 0 ? true : false;
      
        uiRef.gameObject.SetActive(bEnable);

        if (bEnable)
        {
            uiRef.Init(id, val, EConfig.QType.white);
        }
    }

    private void OnAcceptClick()
    {
        // Does nothing when no handler is attached.
        if (evtOnAcceptClick != null)
        {
            evtOnAcceptClick(this);
        }
    }
}
