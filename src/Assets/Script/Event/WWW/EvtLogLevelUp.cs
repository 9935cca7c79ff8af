/*
 * Queues a level-up log entry carrying the old and new level. setData returns false every time,
 * because result is never changed after it is set, and no reply is read here.
 */
using UnityEngine;

public class EvtLogLevelUp : WWWMessage
{
    #region local variables
    // private
    private string api_name = "api.logLevelUp";
    #endregion

    #region public methods

    //---------------------------------------------------------------------------
    public EvtLogLevelUp()
    {
    }

    //---------------------------------------------------------------------------
    public bool setData(int oldLevel, int newLevel)
    {
        bool result = false;

        AddData("api_name", api_name);
        AddData("old_lv", oldLevel);
        AddData("new_lv", newLevel);

        return result;
    }

    #endregion
}
