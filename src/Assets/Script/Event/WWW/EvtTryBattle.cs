using UnityEngine;
using System;

/// <summary>
/// Starts a friend match against a given player id and reports the outcome through an optional
/// callback. setData resets time to 0, so the callback gets 0 unless the reply code is -2. Code 0
/// stores battle_id and calls the callback once before returning true. Codes -1 and -2 show red
/// tips, and every non-zero code reaches the callback once before returning false.
/// </summary>
public class EvtTryBattle : WWWMessage
{
    #region local variables
    // private
    private string api_name = "api.friendMatch";
    //public
    public string battle_id;
    /// <summary>
    /// Stays 0 unless the reply code is -2, in which case it holds the server's time value.
    /// </summary>
    public int time;
    public string opponet_id;
    public int retCode;

    private Action<int, int> mCallback = null;
    #endregion

    //---------------------------------------------------------------------------
    public EvtTryBattle()
    {
    }

    //---------------------------------------------------------------------------
    public void setData(string opponentID, Action<int, int> callback)
    {
        AddData("api_name", api_name);
        AddData("uid", opponentID);

        opponet_id = opponentID;
        mCallback = callback;
        time = 0;
    }

    //---------------------------------------------------------------------------
    public bool getData()
    {
        // The code is also stored in the public retCode so callers can read it later.
        retCode = Convert.ToInt32(RecvData["code"]);
        if (retCode == 0) 
        {
            battle_id = (string)RecvData["battle_id"];
            if(mCallback != null)
            {
                mCallback(retCode, time);
            }
            return true;
        }
        else if(retCode == -1)
        {
            //err : self land is battleing
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_TryBattleErrorCode01, Color.red);
        }
        else if (retCode == -2)
        {
            //err : opponet land invaild
            time = Convert.ToInt32(RecvData["time"]);
            // Shows the time left as time minus the server timestamp. With time 1000 and
            // ServerTimeStamp 940, EFUtility.ConvertToString receives 60.
            EFGlobal.instance.popupTips.PushTip(
                string.Format(COCLocalization.L.MSG_TryBattleErrorCode02, 
                EFUtility.ConvertToString(time - (int)EFGlobal.ServerTimeStamp)), Color.red);
        }

        if(mCallback != null)
        {
            mCallback(retCode, time);
        }
        return false;
    }
    #region public methods

    #endregion
}
