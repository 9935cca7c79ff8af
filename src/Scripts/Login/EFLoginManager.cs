/*
 * Drives the social-account login and binding flow: a confirmed login pushes an EvtGCLogin
 * message, and the status in the reply picks either a tip or a confirmation dialog. Dialog
 * callbacks then push EvtCreateNewGame or EvtUpdateDT, and the reply to either one closes the
 * socket, sets HasChangedUT and resets the game. Replies reach snsReceived through the listener
 * registered in Start and removed in OnDestroy.
 */
using UnityEngine;

/// <summary>
/// 社交账号登陆与绑定
/// </summary>
public class EFLoginManager : MonoBehaviour
{
    private string targetUID;
    private int mSiteID;

    private static EFLoginManager _instance = null;

    public static EFLoginManager instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// The first instance becomes the shared one; a later instance leaves it in place and is not
    /// itself destroyed.
    /// </summary>
    void Awake()
    {
        if (null != _instance)
        {
            return;
        }
        _instance = this;
    }

    void Start()
    {
        WorseAgent.AddListener(this, new System.Func<WWWObject, bool>(snsReceived));
    }

    void OnDestroy()
    {
        if (WorseAgent.IsCreated)
        {
            WorseAgent.RemoveListener(this);
        }
    }

    void Update()
    {
    }

    /// <summary>
    /// Handles every pushed message and returns true for each, whatever its type. Login statuses
    /// other than 1 to 5 do nothing.
    /// </summary>
    public bool snsReceived(WWWObject evt)
    {
        if (evt is EvtGCLogin)
        {
            EvtGCLogin login = evt as EvtGCLogin;
            login.getData();
            // Overwrites the site ID stored by OnClickSnsLoginOK with the player's SITE_ID.
            mSiteID = XCPlayerManager.instance.Player.SITE_ID;
            switch (login.SnsIdStatus)
            {
                case 1:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.SBM_SNSBINDSUCCESS, Color.green);
                    OnCompleteLoginHandle(true);
                    break;
                case 2:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.SBM_SNSLOGINSUCCESS, Color.green);
                    OnCompleteLoginHandle(true);
                    break;
                case 3:
                    EFGlobal.instance.dialogUI.InitComplex(new DialogUI.deResult(OnClickCreateNewGame), COCLocalization.L.SBM_NEWGAME, COCLocalization.L.SBM_WARNING);
                    break;
                case 4:
                    EFGlobal.instance.dialogUI.InitComplex(new DialogUI.deResult(OnClickUseNewSnsIDGame), COCLocalization.L.SBM_LOADBINDGAME, COCLocalization.L.SBM_WARNING);
                    // targetUID is set just after the dialog opens, but it is read only when the
                    // player confirms, through UpdateDeviceToken.
                    targetUID = login.sns_bind_uid;
                    break;
                case 5:
                    // Unlike status 4, this status asks for a second confirmation, the data-loss
                    // dialog, before the device token is updated.
                    EFGlobal.instance.dialogUI.InitComplex(new DialogUI.deResult(OnClickUseNewSnsIDGameNotBind), COCLocalization.L.SBM_LOADBINDGAME, COCLocalization.L.SBM_WARNING);
                    targetUID = login.sns_bind_uid;
                    break;
            }
        }
        else if (evt is EvtCreateNewGame)
        {
            XCSocketMessageCenter.instance.CloseSocket();
            EFGlobal.instance.HasChangedUT = true;
            EFGlobal.instance.GameReset(true);
        }
        else if (evt is EvtUpdateDT)
        {
            EvtUpdateDT update = evt as EvtUpdateDT;
            update.getData();
            XCSocketMessageCenter.instance.CloseSocket();
            EFGlobal.instance.HasChangedUT = true;
            EFGlobal.instance.GameReset(true);
        }
        return true;
    }

    private void LoginWithGameCenterID()
    {
        EvtGCLogin evt = new EvtGCLogin();
        evt.setData();
        WorseAgent.PushMessage(evt);
    }

    private void UpdateDeviceToken()
    {
        EvtUpdateDT evt = new EvtUpdateDT();
        evt.setData(targetUID);
        WorseAgent.PushMessage(evt);
    }

    private void CreateNewGame()
    {
        EvtCreateNewGame evt = new EvtCreateNewGame();
        evt.setData();
        WorseAgent.PushMessage(evt);
    }

    /// <summary>
    /// Stores the SNS ID on the player and keeps the site ID, then pushes the login message whose
    /// reply snsReceived handles.
    /// </summary>
    public void OnClickSnsLoginOK(string snsID, int siteID)
    {
        XCPlayerManager.instance.Player.SNS_ID = snsID;
        mSiteID = siteID;
        LoginWithGameCenterID();
    }

    public void OnClickCreateNewGame(bool ret)
    {
        if (ret)
        {
            // Map data is saved before the new-game request is pushed.
            EFGameManager.instance.SaveMapDataImmediate();
            CreateNewGame();
        }
        else
        {
            OnCompleteLoginHandle(false);
        }
    }

    public void OnClickUseNewSnsIDGame(bool ret)
    {
        if (ret)
        {
            // Goes straight to the confirmed branch of OnClickLostData, skipping the data-loss
            // dialog.
            OnClickLostData(true);
        }
        else
        {
            OnCompleteLoginHandle(false);
        }
    }

    public void OnClickUseNewSnsIDGameNotBind(bool ret)
    {
        if (ret)
        {
            EFGlobal.instance.dialogUI.InitComplex(new DialogUI.deResult(OnClickLostData), COCLocalization.L.GetString("SBM_LOSTDATA"), COCLocalization.L.GetString("SBM_WARNING"));
        }
        else
        {
            OnCompleteLoginHandle(false);
        }
    }

    public void OnClickLostData(bool ret)
    {
        if (ret)
        {
            // Saves map data, then pushes EvtUpdateDT carrying the targetUID from the most recent
            // status 4 or 5 reply.
            EFGameManager.instance.SaveMapDataImmediate();
            UpdateDeviceToken();
        }
        else
        {
            OnCompleteLoginHandle(false);
        }
    }

    private void OnCompleteLoginHandle(bool isSuccess)
    {
    }
}
