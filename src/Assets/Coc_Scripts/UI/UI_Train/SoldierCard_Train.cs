/*
 * Drives one unit card on the training screen. Init sets the icon and background. UpdateData
 * switches the card between an enabled look with a cost, which a current event may discount, and a
 * grayed look with a requirement text. UpdateEnable turns the card on or off by comparing free
 * room with the unit's housing space. Input is forwarded to the owning TrainingUI: pressing an
 * available card begins adding training, while release, drag and click end it, and a click then
 * trains one unit or shows a tip. Ids strictly between 800 and 805, that is 801 to 804, are
 * handled as spells using temple data instead of avatar data.
 */
using UnityEngine;
using COCLocalization;

public class SoldierCard_Train : MonoBehaviour
{
    /// <summary>
    /// Disabled cards keep full RGB but drop alpha to 0.3.
    /// </summary>
    private static readonly Color sNormalColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    private static readonly Color sDisabledColor = new Color(1.0f, 1.0f, 1.0f, 0.3f);
    public UILabel m_Cost;
    public UILabel m_Level;
    public UISprite m_Icon;
    public UISprite m_ResourceIcon;
    public UILabel m_RequirementText;
    public UISprite m_Background;

    public GameObject m_EnabledUIRoot;
    public GameObject m_DisabledUIRoot;

    public UIDisabled2 disableObject;
    public Transform iconContainer;
    public UILabel lblDiscount;
    
    EFObjectID mId;
    UnavailableReason mUnavailableReason;
    TrainingUI mMessageReceiver;

    int mNeedRoom;

    /// <summary>
    /// Overload for an available unit. mId is stored before UpdateData because UpdateData reads it
    /// to choose the discount event type.
    /// </summary>
    public void Init(TrainingUI root, EFObjectID id, int cost, Resource resourceType, int level, string name)
    {
        mMessageReceiver = root;
        mId = id;

        m_Icon.spriteName = name;
        m_Icon.MakePixelPerfect();

        UpdateData(cost, resourceType, level);
        initSetting(id);
    }

    /// <summary>
    /// Overload for a locked unit: the card is always marked LevelLimited, which also makes
    /// UpdateEnable leave it gray.
    /// </summary>
    public void Init(TrainingUI root, EFObjectID id, string name, string requirementText)
    {
        mMessageReceiver = root;
        mId = id;

        m_Icon.spriteName = name;
        m_Icon.MakePixelPerfect();

        UpdateData(requirementText, UnavailableReason.LevelLimited);
        initSetting(id);
    }
        
    private void initSetting(EFObjectID id)
    {
        // mNeedRoom, which UpdateEnable compares with free room, is read from temple data for ids
        // 801 to 804 and from avatar data for every other id. Spell icons are also drawn smaller
        // and shifted up by 11.
        if ((int)id > 800 && (int)id < 805)
        {
            //魔法药水
            m_Background.spriteName = "V2-ProgressPurple";
            mNeedRoom = EFUtility.GetTemplePreData().GetData(id).housingSpace;
            iconContainer.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            iconContainer.localPosition = new Vector3(0, 11, 0);
        }
        else
        {
            m_Background.spriteName = "V2-ProgressBlue";
            mNeedRoom = EFUtility.GetAvatarPredefinedData().GetData(id).housingSpace;
            iconContainer.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            iconContainer.localPosition = new Vector3(0, 0, 0);
        }
    }

    public void OnClick()
    {
        // When disableObject reports disabled, for example after UpdateEnable found too little
        // room, a click only shows the no-space tip. Otherwise it first ends any add-training in
        // progress and then acts on mUnavailableReason.
        if (disableObject.IsDisabled)
        {
            EFGlobal.instance.popupTips.PushTipDefault(L.ITT_NOMORESPACE);
        }
        else
        {
            mMessageReceiver.OnEndAddTrain(mId);
            switch (mUnavailableReason)
            {
                case UnavailableReason.None:
                    mMessageReceiver.OnTrain(mId);
                    break;
                case UnavailableReason.NoSpace:
                    EFGlobal.instance.popupTips.PushTipDefault(L.ITT_NOMORESPACE);
                    break;
                case UnavailableReason.LevelLimited:
                    if ((int)mId > 800 && (int)mId < 805)
                    {//魔法药水
                        TemplePreData pre = EFUtility.GetTemplePreData();
                        TemplePre templeData = pre.GetData(mId);
                        // The spell tip shows the required temple level and building name, and the
                        // unit tip in the else branch shows the barrack level instead.
                        EFGlobal.instance.popupTips.PushTipDefault(string.Format(L.ITT_LEVELLIMIT, templeData.templeLevel, templeData.constructName));
                    }
                    else
                    {
                        AvatarPredefinedData avatarData = EFUtility.GetAvatarPredefinedData();
                        AvatarBasePredefinedData data = avatarData.GetData(mId);
                        EFGlobal.instance.popupTips.PushTipDefault(string.Format(L.ITT_LEVELLIMIT, data.barrackLevel, data.constructName));
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Only a press on an enabled card whose reason is None begins adding. A press on a NoSpace or
    /// LevelLimited card does nothing, while a release, or any press while disabled, ends the
    /// adding.
    /// </summary>
    public void OnPress(bool isPress)
    {
        if (disableObject.IsDisabled)
        {
            mMessageReceiver.OnEndAddTrain(mId);
        }
        else
        {
            if (isPress)
            {
                switch (mUnavailableReason)
                {
                    case UnavailableReason.None:
                        mMessageReceiver.OnBeginAddTrain(this);
                        break;
                }
            }
            else
            {
                mMessageReceiver.OnEndAddTrain(mId);
            }
        }
    }

    /// <summary>
    /// Dragging ends any add-training that OnPress began.
    /// </summary>
    public void OnDrag()
    {
        mMessageReceiver.OnEndAddTrain(mId);
    }

    public void OnInfoClick() 
    {
        ArmyUI.ShowUnitInfo(this, mId);
    }

    /// <summary>
    /// Resets the card to the enabled look and clears mUnavailableReason. Because the event lookup
    /// below uses mId, Init must have set the id before this runs.
    /// </summary>
    public void UpdateData(int cost, Resource resourceType, int level)
    {
        m_DisabledUIRoot.SetActive(false);
        m_EnabledUIRoot.SetActive(true);

        mUnavailableReason = UnavailableReason.None;

        m_Icon.grayScale = 0.0f;
        m_Icon.color = sNormalColor;
        m_Background.grayScale = 0.0f;

        m_ResourceIcon.spriteName = CocUIUtility.ConvertResourceType2Constant(resourceType);
        m_ResourceIcon.MakePixelPerfect();

        m_Level.text = level.ToString();
        DiscntEventData data = null; 
        // Spells check MagicCostDiscount and other units check ArmyCostDiscount; data stays null
        // when no current event applies.
        if ((int)mId > 800 && (int)mId < 805)
        {
            if (XCPlayerManager.instance.CheckCurEvent(DiscountEventType.MagicCostDiscount, mId, out data))
            {
            }
        }
        else
        {
            if (XCPlayerManager.instance.CheckCurEvent(DiscountEventType.ArmyCostDiscount, mId, out data))
            {
            }
        }
        // Two discount formats are handled. With discountType 0, discountValue is the new cost
        // itself, and the tip shows value times 10 over cost: a value of 40 on a cost of 100 shows
        // 4. Otherwise discountValue is a percentage of the cost, rounded up: 75 on a cost of 25
        // gives CeilToInt(18.75) = 19, and the tip shows 7.5.
        if(data != null)
        {
            if(data.discountType == 0)
            {
                lblDiscount.text = string.Format(L.DAILY_TrainDisTips, ((int)data.discountValue * 10f / cost).ToString("0.#"));
                
                // The [00FF00] and [-] tags are NGUI color markup that shows the price in green.
                m_Cost.text = "[00FF00]" + ((int)data.discountValue).ToString() + "[-]";
            }
            else
            {
                lblDiscount.text = string.Format(L.DAILY_TrainDisTips,((int)data.discountValue / 10f).ToString("0.#"));
                m_Cost.text = "[00FF00]" + Mathf.CeilToInt((int)data.discountValue * cost / 100f) + "[-]";
            }

            lblDiscount.gameObject.SetActive(true);    
        }
        else
        {
            lblDiscount.gameObject.SetActive(false);
            m_Cost.text = cost.ToString();  
        }
    }

    /// <summary>
    /// Grays the icon and background and shows the requirement text; the given reason decides what
    /// a later OnClick tells the player.
    /// </summary>
    public void UpdateData(string requirementText, UnavailableReason reason)
    {
        m_DisabledUIRoot.SetActive(true);
        m_EnabledUIRoot.SetActive(false);

        mUnavailableReason = reason;

        m_Icon.grayScale = 1.0f;
        m_Icon.color = sDisabledColor;
        m_Background.grayScale = 1.0f;

        m_RequirementText.text = requirementText;
    }

    public EFObjectID GetItemId()
    {
        return mId;
    }

    public UnavailableReason unavailableReason
    {
        get
        {
            return mUnavailableReason;
        }
    }

    /// <summary>
    /// LevelLimited cards stay gray whatever the room. Other cards are enabled when room is at
    /// least mNeedRoom: with a housing space of 5, room 5 enables the card and room 4 disables it.
    /// </summary>
    public void UpdateEnable(int room)
    {
        if (unavailableReason == UnavailableReason.LevelLimited)
            return; //等级不足，保持灰态

        if (room >= mNeedRoom)
        {
            disableObject.Enable();
        }
        else
        {
            disableObject.Disable();
        }
    }

    /// <summary>
    /// The stored reason picks the OnClick branch, and only None lets OnPress begin adding.
    /// </summary>
    public enum UnavailableReason
    {
        None = 0,
        NoSpace,
        LevelLimited
    }
}
