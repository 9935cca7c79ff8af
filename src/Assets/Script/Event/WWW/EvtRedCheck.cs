/*
 * Sends an amount of score to api.useScore while the processing mask is shown. getData stores the
 * server's score in retRed only when the code is 0. Any other code triggers MessageNeedReset with
 * -10000. The mask is hidden in both cases, and the raw code is returned to the caller.
 */
using System;

public class EvtRedCheck : WWWMessage
{
    #region local variables
    // private
    private string api_name = "api.useScore";

    //public
    public WorseInt retRed;
    #endregion

    #region public methods

    //---------------------------------------------------------------------------
    public EvtRedCheck()
    {
    }

    //---------------------------------------------------------------------------
    public void setData(int redNum)
    {
        AddData("api_name", api_name);
        AddData("score", redNum);
        
        ProcessingMask.Show(null);
    }

    //---------------------------------------------------------------------------
    public int getData()
    {
        int retCode = Convert.ToInt32(RecvData["code"]);
        if (retCode == 0)
        {
            // On failure retRed is left unchanged, so callers should check the returned code
            // before reading it.
            retRed = (WorseInt)Convert.ToInt32(RecvData["score"]);
        }
        else
        {
            //defaule code (Error)
            EFGlobal.instance.MessageNeedReset(-10000, (-10000).ToString());
        }

        ProcessingMask.Hide();
        return retCode;
    }
    #endregion
}
