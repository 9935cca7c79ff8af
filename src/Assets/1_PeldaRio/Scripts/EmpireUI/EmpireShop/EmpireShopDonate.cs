/*
 * Donation panel for giving gold or food to the guild. Init picks the resource and reads the
 * player's amount. Three preset tiers and a typed amount each lead to a confirm dialog and an
 * EvtUnionDonate request. Its callback stores the new resource and donation totals, regrays the
 * tiers and notifies the EmpireShopObjectRoot. Amounts are shown in units of 10000, rounded down
 * by integer division.
 */
using System;
using UnityEngine;
using ValvaTix;
using ValvaTix.Replay;

public class EmpireShopDonate : MonoBehaviour
{
    public UILabelEx lblTitle;
    public UILabelEx curNum;
    public UILabelEx[] resourceNum;
    public UISprite[] btnSpr;

    public GameObject goldIcon;
    public GameObject foodIcon;
    public UIButtonEx btnDonate;
    public UIInput txtInput;

    private EFPurchaseType mResType;
    /// <summary>
    /// The player's gold or food, read in Init and replaced by the server value after each
    /// donation. Preset and typed amounts are checked against it.
    /// </summary>
    private int leftResourceNum;
    private EmpireShopObjectRoot mRoot;
    /// <summary>
    /// Amount to send. It is set by a preset click or by a valid OnSubmit, and OnDonate4Click
    /// reuses it.
    /// </summary>
    private int donateResourceNum;

    public void Init(EFPurchaseType type, EmpireShopObjectRoot root)
    {
        mResType = type;
        mRoot = root;

        if (type == EFPurchaseType.Gold)
        {
            lblTitle.text = COCLocalization.L.IET_DonateGold;
            goldIcon.SetActive(true);
            foodIcon.SetActive(false);
            leftResourceNum = XCPlayerManager.instance.Player.GetGold();
        }
        else if (type == EFPurchaseType.Food)
        {
            lblTitle.text = COCLocalization.L.IET_DonateFood;
            goldIcon.SetActive(false);
            foodIcon.SetActive(true);
            leftResourceNum = XCPlayerManager.instance.Player.GetFood();
        }

        curNum.text = string.Format(COCLocalization.L.IET_LeftNum, leftResourceNum / 10000);

        for (int i = 0; i < 3; ++i)
        {
            // Tier size is EmpireDonateMax[i] scaled by the donate tech bonus, plus 10. For
            // example, 100000 with bonus 0.2 gives 120010, shown as 12.
            int resMax = (int)((int)GameSettingAssets.Instance.EmpireDonateMax[i] * (1f + XCPlayerManager.instance.Player.GetEmpireTeckBonus(EmpireTeckType.TeckDonate)) + 10f);
            resourceNum[i].text = string.Format(COCLocalization.L.IET_DonateNum, resMax / 10000);
        }

        UpdateButtonScale();

        // The donate button stays off until OnSubmit accepts a typed amount.
        btnDonate.Disable();
    }

    void OnSubmit(string text)
    {
        btnDonate.Disable();
        if (string.IsNullOrEmpty(text))
        {
            txtInput.text = string.Empty;
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_InputNumberNull);
            return;
        }

        if (!EFUtility.IsInteger(text))
        {
            txtInput.text = string.Empty;
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_InputNotNumber);
            return;
        }

        // Input is in units of 10000, so "8" becomes 80000. It must be at least 50000, at most
        // tier 2's size, and no more than the player holds.
        int num = Convert.ToInt32(text) * 10000;
        int resMax = (int)((int)GameSettingAssets.Instance.EmpireDonateMax[2] * (1f + XCPlayerManager.instance.Player.GetEmpireTeckBonus(EmpireTeckType.TeckDonate)) + 10f);

        if (num < 50000 || num > resMax)
        {
            txtInput.text = string.Empty;
            EFGlobal.instance.popupTips.PushTip(string.Format(COCLocalization.L.MSG_InputOutRange, resMax / 10000));
            return;
        }

        if (num > leftResourceNum)
        {
            txtInput.text = string.Empty;
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_InputNotEnough);
            return;
        }

        btnDonate.Enable();
        donateResourceNum = num;
    }

    void OnDonate1Click()
    {
        OnDonateClickHandle(0);
    }

    void OnDonate2Click()
    {
        OnDonateClickHandle(1);
    }

    void OnDonate3Click()
    {
        OnDonateClickHandle(2);
    }

    void OnDonate4Click()
    {
        EFGlobal.instance.dialogUI.InitComplex(OnDonateClickHandlConfirm, string.Format(COCLocalization.L.IET_DonateConfirmTips, donateResourceNum / 10000));
    }

    void OnDonateClickHandle(int index)
    {
        // Preset amount, rounded to int and without the +10 used for display and graying. For
        // example, 100000 with bonus 0.2 sends 120000.
        donateResourceNum = Mathf.RoundToInt((int)GameSettingAssets.Instance.EmpireDonateMax[index] * (1f + XCPlayerManager.instance.Player.GetEmpireTeckBonus(EmpireTeckType.TeckDonate)));

        if (donateResourceNum > leftResourceNum)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IET_ResourceNotEnough);
            return;
        }

        EFGlobal.instance.dialogUI.InitComplex(OnDonateClickHandlConfirm, string.Format(COCLocalization.L.IET_DonateConfirmTips, donateResourceNum / 10000));
    }

    void OnDonateClickHandlConfirm(bool ret)
    {
        if (ret)
        {
            EFGameManager.instance.BindAllSendData(false);
            new EvtUnionDonate(mResType, donateResourceNum, OnDonageClickHanleCallBack);
        }
    }

    void OnDonageClickHanleCallBack(EFPurchaseType resType, int num, int empireDonate, int myDonate)
    {
        // num is the player's new gold or food from the server. InitFood or InitGold writes it
        // back, the donation totals are stored, and the typed input is cleared.
        leftResourceNum = num;
        curNum.text = string.Format(COCLocalization.L.IET_LeftNum, leftResourceNum / 10000);

        if (resType == EFPurchaseType.Food)
            XCPlayerManager.instance.Player.InitFood(num, 20);
        else if (resType == EFPurchaseType.Gold)
            XCPlayerManager.instance.Player.InitGold(num, 20);

        XCPlayerManager.instance.Player.GuildInfo.myDonate = myDonate;
        XCPlayerManager.instance.Player.GuildInfo.empireDonate = empireDonate;

        UpdateButtonScale();
        mRoot.AfterDonateUpdate();
        btnDonate.Disable();
        txtInput.text = string.Empty;
    }

    void UpdateButtonScale()
    {
        // Grays a tier when the player holds less than its size, for example 110000 gold against
        // 120010.
        for (int i = 0; i < 3; ++i)
        {
            int resMax = (int)((int)GameSettingAssets.Instance.EmpireDonateMax[i] * (1f + XCPlayerManager.instance.Player.GetEmpireTeckBonus(EmpireTeckType.TeckDonate)) + 10f);
            if (leftResourceNum < resMax)
            {
                btnSpr[i].grayScale = 1f;
            }
            else
            {
                btnSpr[i].grayScale = 0f;
            }
        }
    }
}
