/*
 * Asks the server to unlock a logo by its ID and reports the outcome as a popup tip. setData must
 * run before getData: it stores the card that getData reads and shows the processing mask that
 * getData hides on every path. On success the ID joins the player's unlock set and the card is
 * unlocked. On failure the tip depends on the logo's time window and tip type.
 */
using UnityEngine;
using COCLocalization;

public class EvtUnlockHead  : WWWMessage
{
    private InputPicCard mLogoCard;
    private string api_name = "invite.unlockHead";

    public EvtUnlockHead()
    {
    }

    public void setData(InputPicCard logoData)
    {
        AddData("api_name", api_name);
        AddData("id", (int)logoData.mData.logoID);
        mLogoCard = logoData;

        ProcessingMask.Show(null);
    }

    public void getData()
    {
        int code = System.Convert.ToInt32(RecvData["code"]);

        if (code == 0)
        {
            XCPlayerManager.instance.Player.LogoUnlockFlag.Add(mLogoCard.mData.logoID);
            EFGlobal.instance.popupTips.PushTip(L.OM_LogoUnLockSuccess, Color.green);
            mLogoCard.Unlock();
        }
        else
        {
            LogoDataPreDefineData logoData = mLogoCard.mData;
			// The time window is checked first, so a logo outside it shows its description
			// whatever its tip type. Other tip types inside the window show no tip.
			if (EFGlobal.ServerTimeStamp < logoData.startTime || EFGlobal.ServerTimeStamp > logoData.endTime)
			{
				EFGlobal.instance.popupTips.PushTip(L.GetString(logoData.desp), Color.red);
			}
			else if (logoData.tipType == TipsType.shutdown)
            {
                EFGlobal.instance.popupTips.PushTip(L.GetString(logoData.desp), Color.red);
            }
            else if (mLogoCard.mData.tipType == TipsType.limit)
            {
                // max and now stay 0 when the response lacks them.
                int max = 0;
                if (RecvData.ContainsKey("max"))
                {
                    max = System.Convert.ToInt32(RecvData["max"]);
                }
                int now = 0;
                if (RecvData.ContainsKey("now"))
                {
                    now = System.Convert.ToInt32(RecvData["now"]);
                }
                EFGlobal.instance.popupTips.PushTip(string.Format(L.OM_LogoUnLockTips, max, now), Color.red);
            }
        }

        ProcessingMask.Hide();
    }
}
