/*
 * Fills a union chat row for plain text, union notices and gift notices. Text rows show the
 * message and add SendGift. Notice rows pick a color and localized text from e_op_type, update the
 * local player's union job when the notice targets them, and drop the popup menu. Gift rows use a
 * fixed height and return early, while every other case reaches the final Height line, which grows
 * with the message. OnClickUnionGift opens the empire shop page.
 */
using UnityEngine;
using COCLocalization;
using EZProtocol;

public class MsgUnion : MsgBase
{
    public override void Init(GeneralMessage gm, XCChatManager.MsgType mt)
    {
        base.Init(gm, mt);
        // The job text from the sender's rank is set before the switch, so it applies to every mt.
        m_ExtraInfo.text = CocUIUtility.ConvertJob(gm.c2_player_rank);
        switch (mt)
        {
            case XCChatManager.MsgType.UnionText:
                {
                    var m = (ChatMessage)gm;
                    m_Message.text = m.e_message;
                    if (MenuButtons != 0)
                        MenuButtons |= ChatPopupUI.Buttons.SendGift;
                    break;
                }
            case XCChatManager.MsgType.UnionNotify:
                {
                    var m = (NotifyMessage)gm;
                    // Dark red marks demotion, leaving, kicks and unknown codes, and green marks
                    // promotion, joining and codes 101 and 102; for codes 1 to 4, e_op_type is
                    // also passed to ConvertJob as the job.
                    switch (m.e_op_type)
                    {
                        case 1:		// demote
                            m_Message.color = new Color(0.30f, 0.00f, 0.00f);
                            m_Message.text = string.Format(L.NT_DEMOTE, m.i_op_name, CocUIUtility.ConvertJob(m.e_op_type));
                            break;
                        case 2:		// promote to elder
                        case 3:		// promote to vice
                        case 4:		// promote to chief
                            m_Message.color = new Color(0.00f, 0.50f, 0.00f);
                            m_Message.text = string.Format(L.NT_PRMOTE, m.i_op_name, CocUIUtility.ConvertJob(m.e_op_type));
                            break;
                        case 10:        // join
                            m_Message.color = new Color(0.00f, 0.50f, 0.00f);
                            m_Message.text = L.NT_JOIN;
                            break;
                        case 11:        // left
                            m_Message.color = new Color(0.30f, 0.00f, 0.00f);
                            m_Message.text = L.NT_LEFT;
                            break;
                        case 12:		// kicked
                            m_Message.color = new Color(0.30f, 0.00f, 0.00f);
                            m_Message.text = string.Format(L.NT_KICK, m.g_target_name);
                            m_PlayerName.text = m.i_op_name;
                            break;
						// The number in the text is the low byte of a_type; for 0x0205 it is 5.
						case 101:
							m_Message.color = new Color(0.00f, 0.50f, 0.00f);
							m_Message.text = string.Format(L.NT_RETASK, m.i_op_name, m.a_type & 0xff);
							break;
						case 102:
							m_Message.color = new Color(0.00f, 0.50f, 0.00f);
							m_Message.text = string.Format(L.NT_LEVELUP, m.a_type & 0xff);
							break;
						default:		// unknown
                            m_Message.color = new Color(0.30f, 0.00f, 0.00f);
                            m_Message.text = "- ? -";
                            break;
                    }
                    // When the notice targets the local player, codes 1 to 4 set GuildInfo.Job to
                    // that code, and codes 10, 11 and 12 set it to 1.
                    switch (m.e_op_type)
                    {
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                            if (m.f_target_id == XCPlayerManager.instance.Player.GUID)
                                XCPlayerManager.instance.Player.GuildInfo.Job = m.e_op_type;
                            break;
                        case 10:
                        case 11:
                        case 12:
                            if (m.f_target_id == XCPlayerManager.instance.Player.GUID)
                                XCPlayerManager.instance.Player.GuildInfo.Job = 1;
                            break;
                    }
                    // Notice rows get no popup menu.
                    MenuButtons = 0;
                    break;
                }
			case XCChatManager.MsgType.UnionGift:
				// The gift count is the low byte of a_type; the early return keeps this fixed
				// height from being replaced below.
				m_Message.text = string.Format(L.NT_GIFT, gm.a_type & 0xff);
				Height = kBaseHeight + 35.0f;
				return;
			}
			// Text rows, notice rows and any other mt get a height from the measured message.
			Height = kBaseHeight + m_Message.relativeSize.y * kFontSize;
    }

	/// <summary>
	/// Opens the EmpireShop page of EmpireAndRankUI, passing null as the second argument.
	/// </summary>
	void OnClickUnionGift() {
		EmpireAndRankUI.instance.Init(EmpireAndRankUI.Page.EmpireShop, null);
	}
}
