/*
 * Requests the user's messages in the configured language and rebuilds the player's mail list from
 * the reply. Only type 4 guild invites and type 2 or 3 system gifts are kept, and other message
 * types are dropped. The list is cleared before "ret" is checked, so a failed reply leaves it
 * empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CustomPlugins;

public class EvtGetAllMail : WWWMessage
{
    string api_name = "message.getUserMessages";

    public EvtGetAllMail() : base()
    {}

    public void setData(bool isLevelUpMessage = false)
    {
        AddData( "api_name", api_name );
        // The language name is looked up by the integer value of the configured language enum.
        AddData( "lang", ConfigData.LanguageName[(int)XCSaveDataManager.instance.configData.language] );
        if (isLevelUpMessage)
        {
            // This extra parameter is added only when setData is called with true.
            AddData( "lv", 1 );
        }
    }

    public void getData()
    {
        XCPlayerManager xcPM = XCPlayerManager.instance;
        List<EFMailData> playerMail = xcPM.mails;
        Hashtable htRecv = RecvData;

        playerMail.Clear();
        if ( htRecv.ContainsKey( "ret" ) && (Boolean)htRecv["ret"] )
        {
            ArrayList arrayData = htRecv["data"] as ArrayList;
            for ( UInt32 i=0; i<arrayData.Count; ++i )
            {
                Hashtable row = arrayData[(int)i] as Hashtable;
                int msgType = Convert.ToInt32(row["msg_type"]);

                string rewardReason = (string)row["reward_reason"];

                if (msgType == 4)
                {
                    EFMailData.Invite mail = new EFMailData.Invite();
                    mail.MailId=(string)row["msg_guid"];
                    mail.TimeStamp=Convert.ToInt32(row["sent_ts"]);
                    mail.InviterId=(string)row["send_id"];
                    mail.InviterName=(string)row["send_name"];
                    mail.InviterGuildId = (string)row["union_id"];
                    // An invite with an empty union_id is not added. Guild name, exp and banner
                    // are read only for invites that have a union.
                    if (mail.InviterGuildId != string.Empty)
                    {
                        mail.InviterGuildName = (string)row["name"];
                        mail.InviterExp = Convert.ToInt32(row["exp"]);
                        mail.InviterGuildBannerId = Convert.ToInt32(row["flag"]);
                        playerMail.Add(mail);
                    }
                }
                else if ((msgType == 2) || (msgType == 3))
                {
                    EFMailData.SystemGift mail = new EFMailData.SystemGift();
                    mail.MailId=(string)row["msg_guid"];
                    mail.TimeStamp=Convert.ToInt32(row["sent_ts"]);

                    // Type 3 mails with these reward reasons show localized text in place of the
                    // sent content.
                    if (msgType == 3 && rewardReason == "player_top100")
                    {
                        mail.Message = COCLocalization.L.WM_PLAYERRANKREWARD;
                    }
                    else if (msgType == 3 && rewardReason == "union_top3")
                    {
                        mail.Message = COCLocalization.L.WM_EMPIRERANKREWARD;
                    }
                    else
                    {
                        mail.Message=(string)row["content"];
                    }

                    ArrayList arrAttachData = row["attach"] as ArrayList;

                    // Attached ids and counts fill two arrays of the same length. Without
                    // "attach", GiftId is null and GiftCount is left unset.
                    if (arrAttachData != null)
                    {
                        int count = arrAttachData.Count;
                        mail.GiftId = new EFObjectID[count];
                        mail.GiftCount = new WorseInt[count];

                        for (int j = 0; j != count; ++j)
                        {
                            Hashtable htItem = arrAttachData[j] as Hashtable;
                            mail.GiftId[j] = (EFObjectID)Convert.ToInt32(htItem["id"]);
                            mail.GiftCount[j] = (WorseInt)Convert.ToInt32(htItem["num"]);
                        }
                    }
                    else
                    {
                        mail.GiftId = null;
                    }

                    mail.Items = XCItemDataManager.Instance.deserializeItems(row["items"]).ToArray();

                    // Gifts are placed newest first, before the first mail with a smaller
                    // timestamp. For example, a new gift at 200 in a list of 300 and 100 gives
                    // 300, 200, 100. Equal timestamps go after existing mails, and invites are
                    // simply appended.
                    bool isInsert = false;
                    for ( int j=0; j<playerMail.Count; ++j )
                    {
                        if ( mail.TimeStamp > playerMail[j].TimeStamp )
                        {
                            playerMail.Insert( j, mail );
                            isInsert = true;
                            break;
                        }
                    }
                    if ( !isInsert )
                    {
                        playerMail.Add( mail );
                    }
                }
            }
        }
    }
}
