/*
 * Shows one entry in the welfare selection list, with its icon, name, quality frame, selection
 * highlight and a tip marker for claimable rewards. WelfareUI.ShowWelfare creates and inits one of
 * these for each welfare that is not a CardSub. OnClick clears every highlight through the owner,
 * asks the owner to show this welfare's details, and then highlights itself. The owner calls
 * UpdateTips again after a reward is claimed, so the marker follows the current state of the
 * welfare data.
 */
using UnityEngine;
using CustomPlugins;
using EZProtocol;

public class WelfareSelectCard : MonoBehaviour
{
 
    public UISprite quilitySprite;
    public UISprite iconSptire;
    public UILabel welfareName;
    public UISprite selectSprite;
	public UISprite tipSprite;

    WelfareUI mWelfareUI;


    public WelfareData mWelfareData;
    public EFObjectID mWelfareID;

    /// <summary>
    /// Both overlays start hidden so that a freshly created card is unselected and has no tip until
    /// Init and UpdateTips run.
    /// </summary>
    void Awake()
    {
        selectSprite.gameObject.SetActive(false);
		tipSprite.gameObject.SetActive(false);
    }

    public void Init(WelfareData data,WelfareUI welfareUI)
    {
        mWelfareData = data;
        // The ID is cached so that WelfareUI can find cards by ID, for example the login card or
        // the card whose tip needs refreshing.
        mWelfareID = mWelfareData.mWelfareID;
        WelfareConfigData configData = data.mConfigData;
        iconSptire.spriteName = configData.spriteName;
        iconSptire.MakePixelPerfect();
        iconSptire.transform.localScale = new Vector3(iconSptire.transform.localScale.x * configData.spriteScale.x, iconSptire.transform.localScale.y * configData.spriteScale.y, iconSptire.transform.localScale.z * configData.spriteScale.z);
       
        // IDs from 4001 to 4015 all share a single party name; other IDs use their own "DAILY_"
        // key.
        if ((int)mWelfareID > 4000 && (int)mWelfareID < 4016)
        {
            welfareName.text = COCLocalization.L.DAILY_WEL_Party;
        }
        else
        {
            welfareName.text = COCLocalization.L.GetString("DAILY_" + configData.welfareID);
        }

        // The frame sprite name is a fixed prefix plus the quality value, so a quality of 3 gives
        // "V2-ITEM_3".
        quilitySprite.spriteName = "V2-ITEM_" + configData.quility;
        mWelfareUI = welfareUI;

        UpdateTips();
    }

    public void OnClick()
    {
        // The order matters: ClearSelect also unselects this card, so the highlight has to be
        // switched on last or it would be cleared again.
        mWelfareUI.ClearSelect();
        mWelfareUI.WelfareCardSelect(mWelfareData);
        selectSprite.gameObject.SetActive(true);
    }

    public void UnSelect()
    {
        selectSprite.gameObject.SetActive(false);
    }

    public void UpdateTips()
    {
        // CardMain asks the player manager whether any sub card has something to show. CircleRank
        // shows the marker when the current score is ahead of the received one, so 5 against 3
        // shows it and 3 against 3 hides it. All other types compare the received step with the
        // current step.
        if (mWelfareData.mConfigData.UIType == WelFareUIType.CardMain)
        {
            if (XCPlayerManager.instance.CheckSubMonthTips(mWelfareData))
            {
                tipSprite.gameObject.SetActive(true);
            }
            else
            {
                tipSprite.gameObject.SetActive(false);
            }
        }
        else if (mWelfareData.mConfigData.UIType == WelFareUIType.CircleRank)
        {
            if (mWelfareData.mCurScore > mWelfareData.mReceiveScore)
            {
                tipSprite.gameObject.SetActive(true);
            }
            else
            {
                tipSprite.gameObject.SetActive(false);
            }
        }
        else
        {
            if (XCPlayerManager.instance.GetRecieveStep(mWelfareData) < XCPlayerManager.instance.GetCurStep(mWelfareData))
            {
                tipSprite.gameObject.SetActive(true);
            }
            else
            {
                tipSprite.gameObject.SetActive(false);
            }
        }
    }
}
