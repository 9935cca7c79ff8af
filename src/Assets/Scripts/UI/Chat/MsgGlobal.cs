/*
 * Fills a global text or voice chat row from a GlobalChatMessage. It sets the server name,
 * reputation and union banner, builds the message from e_op_type, then sets the height and popup
 * menu. Other message types, or a message that is not a GlobalChatMessage, leave the row as
 * base.Init set it.
 */
using COCLocalization;
using EZProtocol;

public class MsgGlobal : MsgBase
{
	public UILabel m_Achieve;
	public UISprite m_EmpireBanner;
	public UILabel m_EmpireName;

	public override void Init(GeneralMessage gm, XCChatManager.MsgType mt)
	{
		base.Init(gm, mt);

		switch (mt)
		{
			case XCChatManager.MsgType.GlobalText:
			case XCChatManager.MsgType.GlobalVoice:
				{
					var m = gm as GlobalChatMessage;
					if (m == null) break;

					// The server name comes from bits 8 to 15 of a_type; for 0x0305 that is 3.
					m_ExtraInfo.text	= EFUtility.GetServerName((m.a_type >> 8) & 0xff);
					m_Achieve.text		= m.reputation.ToString();
					if (string.IsNullOrEmpty(m.f_union_id))
					{
						m_EmpireBanner.gameObject.SetActive(false);
						m_EmpireName.text = string.Empty;
					}
					else
					{
						m_EmpireBanner.gameObject.SetActive(true);
						m_EmpireBanner.spriteName = "ES" + m.i_banner_id;
						m_EmpireName.text = m.g_union_name;
					}

					// Ask and Invite fill a localized format with the player or union name, System
					// shows the raw text, and any other value leaves m_Message.text unchanged.
					switch ((GlobalMessageType)m.e_op_type)
					{
						case GlobalMessageType.Ask:
							m_Message.text = string.Format(L.CT_GlobalAsk, m.c1_player_name);
							break;
						case GlobalMessageType.Invite:
							m_Message.text = string.Format(L.CT_GlobalInvite, m.g_union_name);
							break;
						case GlobalMessageType.System:
							m_Message.text = m.chatMessage;
							break;
						case GlobalMessageType.Reserved1:
						case GlobalMessageType.Reserved2:
							m_Message.text = "? Sub ?";
							break;
					}

					// Height is set after the text, so text rows size to the measured message
					// while voice rows stay at 132.
					if (mt == XCChatManager.MsgType.GlobalVoice)
						Height = 132.0f;
					else
						Height = kBaseHeight + m_Message.relativeSize.y * kFontSize;
					// When the menu is enabled, a sender without a union gets Invite, and one with
					// a union gets View.
					if (MenuButtons != 0)
					{
						if (string.IsNullOrEmpty(m.f_union_id))
							MenuButtons |= ChatPopupUI.Buttons.Invite;
						else
							MenuButtons |= ChatPopupUI.Buttons.View;
					}
					break;
				}
		}
	}
}
