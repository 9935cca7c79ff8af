/*
 * Lets the player type a 7-character gift code, sends it to the server and shows the reply, then
 * locks the button for a timed cooldown with a countdown. OnClickGiftCode opens an input dialog,
 * OnClickGiftCodeHandle checks the text, shows the processing mask and requests the code, and
 * CheckReturn receives the result code. CheckReturn hides the mask, shows a tip, disables the
 * button, stamps the cooldown start and re-enables this component. Update then counts down and,
 * once checkTime has passed, restores the button and disables the component again.
 */
using UnityEngine;

public class GiftCodeUI : MonoBehaviour
{
    public UIButtonEx2 btnGiftCode;
    public UILabelEx lblGiftCode;

    /// <summary>
    /// Holds Time.realtimeSinceStartup at the moment the button was disabled, and is reset to 0
    /// when the cooldown ends.
    /// </summary>
    private float giftCoolDownTime;			///<礼品码冷却时间
    private bool isGiftCooldown = false;	///<是否出于冷却状态
    /// <summary>
    /// Cooldown length in seconds.
    /// </summary>
    private float checkTime = 15.0f;		///<冷却检查时间

    void Start()
    {
        // The button is shown only if the gift-code toggle is on by either of the two setting
        // checks.
        btnGiftCode.gameObject.SetActive(GameSettingAssets.Instance.HasToggle(GameSettingAssets.ToggleConfig.TType.GiftCode) || GameSettingAssets.HasToggleS(4));
        isGiftCooldown = false;
        giftCoolDownTime = 0.0f;
    }

    void Update()
    {
        if (isGiftCooldown)
        {
            // Real time since startup is used, so the countdown is not affected by Time.timeScale.
            // At 4.6 s elapsed the label shows (int)(15 - 4.6) = 10.
            float curTime = Time.realtimeSinceStartup - giftCoolDownTime;
            lblGiftCode.text = string.Format(COCLocalization.L.OM_LeftTime, ((int)(checkTime - curTime)).ToString());
            // For example, at 15.02 s elapsed the cooldown ends and the button returns to its
            // normal label.
            if (curTime > checkTime)
            {
                isGiftCooldown = false;
                giftCoolDownTime = 0.0f;
                SetGiftButton(true);
                // Turning the component off stops Update until CheckReturn sets enabled again.
                enabled = false;
            }
        }
    }

    void SetGiftButton(bool enable)
    {		
        // The collider is switched along with the button so that clicks cannot reach it while it
        // is disabled.
        BoxCollider btnCollider = btnGiftCode.gameObject.GetComponent<BoxCollider>();
        if (enable)
        {
            btnGiftCode.Enable();
            btnCollider.enabled = true;
            lblGiftCode.text = COCLocalization.L.FLT_GiftCode;
        }
        else
        {
            btnGiftCode.Disable();
            btnCollider.enabled = false;
            // Disabling the button is what records the cooldown start time that Update measures
            // against.
            giftCoolDownTime = Time.realtimeSinceStartup;
        }
    }

    void OnClickGiftCode()
    {
        if (isGiftCooldown) return;
        EFGlobal.instance.dialogUI.InitInput(OnClickGiftCodeHandle, COCLocalization.L.OM_InputGiftCode, string.Empty, COCLocalization.L.OM_Yes, COCLocalization.L.OM_No, true,7);
    }
    
    /// <summary>
    /// Always returns true. A cancelled dialog does nothing, and empty or wrong-length text shows
    /// the invalid-code tip without contacting the server.
    /// </summary>
    bool OnClickGiftCodeHandle(bool result, string text)
    {
        if (result)
        {
            if (string.IsNullOrEmpty(text))
            {
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.OM_InvaildGiftCode, Color.red);
                return true;
            }
            // Only the length is checked here, so any 7 characters are sent.
            if (text.Length != 7)
            {
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.OM_InvaildGiftCode, Color.red);
                return true;
            }
            ProcessingMask.Show();
            EFGameManager.instance.GetGiftCode(text);
        }
        return true;
    }

    /// <summary>
    /// 礼品码回码
    /// </summary>
    public void CheckReturn(int retCode)
    {
        ProcessingMask.Hide();
        string errorString;
        Color errorColor = Color.red;
        // Unlisted codes fall through to the invalid-code message, and only Success is shown in
        // green.
        switch(retCode)
        {
            case (int)EGameRetCode.Success:
                errorString = COCLocalization.L.OM_SuccessGiftCode;
                errorColor = Color.green;
                break;
            case (int)EGameRetCode.Failed_AccountState:
                errorString = COCLocalization.L.MSG_CloseData;
                break;
            case (int)EGameRetCode.Failed_UsedGiftCode:
                errorString = COCLocalization.L.OM_UsedGiftCode;
                break;
            case (int)EGameRetCode.Failed_GetGiftCode:
                errorString = COCLocalization.L.OM_GetGiftCode;
                break;
            default:
                errorString = COCLocalization.L.OM_InvaildGiftCode;
                break;
        }
        PopupTips.Push(errorString, errorColor);

        // The cooldown starts after every reply, whether it succeeded or failed.
        SetGiftButton(false);
        isGiftCooldown = true;
        enabled = true;
    }
}
