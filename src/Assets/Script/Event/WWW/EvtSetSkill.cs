/*
 * Sends the player's arranged skill list. setData copies the list into a new ArrayList and adds
 * skill_list only when the copy is non-empty, returning false otherwise. getData returns the raw
 * reply code.
 */
using System.Collections;
using System;
using UnityEngine;

public class EvtSetSkill : WWWMessage
{
    #region local variables
    // private
    private string api_name = "api.setSkill";

    public int retGem;
    #endregion
    //---------------------------------------------------------------------------
    public EvtSetSkill()
    {
    }

    //---------------------------------------------------------------------------
    public bool setData()
    {
        AddData("api_name", api_name);
        ArrayList skillList = new ArrayList();
        // Each element of mArrangedSkillList is cast to string as it is enumerated.
        foreach (string j in XCPlayerManager.instance.Player.mSkillAvaterData.mArrangedSkillList)
        {
            skillList.Add(j);
        }
        if (skillList.Count != 0)
        {
            AddData("skill_list", skillList);
            return true;
        }
        return false;

    }

    //---------------------------------------------------------------------------
    public int getData()
    {
        int retCode = Convert.ToInt32(RecvData["code"]);
        return retCode;
    }
}
