/*
 * Marks one or more mails as read, sending their ids and the player's language name. Both setData
 * overloads show the processing mask, and getData hides it on both of its exits. Only the
 * single-id overload stores MailID, which getData passes to RuntimeTask.OnReadMail. Loot is
 * collected before the return value is checked. A return value of 1 refreshes the gem count and
 * the event score.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

public class EvtReadMail : WWWMessage
{
    /// <summary>
    /// Set only by setData(string); the list overload leaves it at whatever it already held.
    /// </summary>
    public string MailID;
    #region local variables
    // private
    private string api_name = "message.readMessages";
    #endregion

    #region public methods

    //---------------------------------------------------------------------------
    public EvtReadMail()
    {
    }

    //---------------------------------------------------------------------------
    public void setData(List<string> mailIDList)
    {
        AddData("api_name", api_name);
        // The configured language enum is cast to int and used as an index into
        // ConfigData.LanguageName.
        AddData("lang", ConfigData.LanguageName[(int)XCSaveDataManager.instance.configData.language]);

		// Every id is appended to the list kept under the ids key, so an empty input list sends an
		// empty ids entry.
		ArrayList mailList = RequireArrayList ("ids");
		for (int i = 0; i < mailIDList.Count;i++) 
		{
			AddData (mailList, mailIDList [i]);
		} 	

		ProcessingMask.Show(null);
    }

	//---------------------------------------------------------------------------
	public void setData(string mailID)
	{
        MailID = mailID;

		AddData("api_name", api_name);
		AddData("lang", ConfigData.LanguageName[(int)XCSaveDataManager.instance.configData.language]);

		ArrayList mailList = RequireArrayList ("ids");
		AddData (mailList, mailID);

		ProcessingMask.Show(null);
	}

    //---------------------------------------------------------------------------
    public bool getData()
    {
        RuntimeTask.OnReadMail(MailID);
		//loot
		XCItemDataManager.CollectLoots(this);

		// Loot collection and the OnReadMail notification above run whatever the return value is.
		int retCode = Convert.ToInt32(RecvData["return"]);
		if (retCode == 1) 
		{
            // Gem and event score are only updated when return is 1, and only then does getData
            // return true.
            XCPlayerManager.instance.Player.InitGem(Convert.ToInt32(RecvData["gem"]));
            EmpireTaskExtraData.Instance.EventScore = GetInteger("event_score");
			ProcessingMask.Hide();
            return true;
		}

		ProcessingMask.Hide();
        return false;
    }

    #endregion
}
