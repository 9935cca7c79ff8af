/*
 * Sends a union mail to a target id. getData returns false and stores code_error when ret is
 * false. On success it resets CodeError to 255, the value the field starts with, and returns true.
 */
using UnityEngine;
using System;

public class EvtSendUnionMail : WWWMessage
{
    #region local variables
    // private
    private string api_name = "message.sendUnionMessage";

    //public
    public int CodeError = 255;
    #endregion

    #region public methods

    //---------------------------------------------------------------------------
    public EvtSendUnionMail()
    {
    }

    //---------------------------------------------------------------------------
    public void setData(string targetID)
    {
        AddData("api_name", api_name);
        AddData("receive_id", targetID);
    }

    //---------------------------------------------------------------------------
    public bool getData()
    {
        if (Convert.ToBoolean(RecvData["ret"]) == false)
        {
            CodeError = Convert.ToInt32(RecvData["code_error"]);
            return false;
        }
        CodeError = 255;
        return true;
    }
    #endregion
}
