/*
 * Fills an empire chat row from an EmpireChatMessage: server name, reputation, union banner and
 * text, then its height and popup menu.
 */
using COCLocalization;
using EZProtocol;

public class MsgForce : MsgBase
{
    public UILabel      m_Achieve;
    public UISprite		m_EmpireBanner;
    public UILabel		m_EmpireName;

    public override void Init(GeneralMessage gm, XCChatManager.MsgType mt)
    {
        base.Init(gm, mt);
        var m = gm as EmpireChatMessage;
        // For any other message type Init stops here, leaving Height and MenuButtons as base.Init
        // set them.
        if (m == null) return;

		// The server name comes from bits 8 to 15 of a_type.
		m_ExtraInfo.text = EFUtility.GetServerName((m.a_type >> 8) & 0xff);
		m_Achieve.text = m.empireReput.ToString();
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

		m_Message.text = m.chatMessage;

		// Voice rows use a fixed height of 132; other rows grow with the measured message.
		if (mt == XCChatManager.MsgType.GlobalVoice)
			Height = 132.0f;
		else
			Height = kBaseHeight + m_Message.relativeSize.y * kFontSize;
        // View is added only when the menu is enabled.
        if (MenuButtons != 0)
            MenuButtons |= ChatPopupUI.Buttons.View;
    }
}
