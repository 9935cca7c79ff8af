/*
 * Lays out a private chat bubble from a PrivateChatMessage. On first use, Init caches the bubble
 * sprites, then adds the popup buttons. It measures and wraps the text and sizes the background
 * and row to it. SetStyle then places messages sent by the local player on the right in green, and
 * all others on the left in white. SetStyle only changes the layout when the requested side
 * differs from the one it last applied.
 */
using UnityEngine;
using COCLocalization;
using EZProtocol;

public class MsgPrivate : MsgBase
{
	public Transform m_Body;

	UISprite[] _bodySprs;
	Transform _textBg;

	bool _isLeft;

    public override void Init(GeneralMessage gm, XCChatManager.MsgType mt)
    {
        base.Init(gm, mt);

		// The first Init finds and caches the arrow and bg children; _isLeft starts true, so a
		// first SetStyle(true) returns at once and only SetStyle(false) changes the layout.
		if (_bodySprs == null)
		{
			_isLeft = true;
			_textBg = m_Body.Find("bg");
			_bodySprs = new UISprite[] {
				m_Body.Find("sprArrow").GetComponent<UISprite>(),
				_textBg.GetComponent<UISprite>()
			};
		}
        // A hard cast: a message that is not a PrivateChatMessage throws InvalidCastException.
        var m = (PrivateChatMessage)gm;

        if (MenuButtons != 0)
        {
            MenuButtons |= ChatPopupUI.Buttons.Private | ChatPopupUI.Buttons.SendGift;
            if (string.IsNullOrEmpty(m.f_union_id))
                MenuButtons |= ChatPopupUI.Buttons.Invite;
            else
                MenuButtons |= ChatPopupUI.Buttons.View;
        }

		// The text is first measured unwrapped. If it is wider than 250, it is set again with a
		// 250 wrap width and measured again. For example, a re-measured size of 250 by 40 gives a
		// 264 by 54 background and a Height of 122.
		m_Message.lineWidth = 0;
        m_Message.text = m.chatMessage;
		var mv = m_Message.relativeSize * kFontSize;
		if (mv.x > 250)
		{
			m_Message.lineWidth = 250;
			m_Message.text = m.chatMessage;
			mv = m_Message.relativeSize * kFontSize;
		}
        _textBg.localScale = new Vector3(mv.x + 14, mv.y + 14, 1);
        Height = 82 + mv.y;

        // A message from the local player goes on the right, and its name label shows the
        // CT_SendPrivateMessage format filled with d_message_id.
        if (m.c0_player_id == XCPlayerManager.instance.Player.GUID)
        {
			m_PlayerName.text = string.Format(L.CT_SendPrivateMessage, m.d_message_id);
			SetStyle(false);
        }
		else
		{
			SetStyle(true);
		}
    }

	void SetStyle(bool isLeft)
	{
		// Returns when the row already has this side, so repeated Init calls don't redo the
		// layout.
		if (isLeft == _isLeft)
			return;
		_isLeft = isLeft;

		if (_isLeft)
		{
			m_PlayerName.pivot = UIWidget.Pivot.TopLeft;
			m_RecvTime.pivot = UIWidget.Pivot.BottomLeft;
			m_Message.pivot = UIWidget.Pivot.TopLeft;
			m_Message.cachedTransform.localPosition = new Vector3(-152f, -36f, -1f);
			m_Body.localScale = Vector3.one;
			if (_bodySprs != null)
				foreach (var ui in _bodySprs)
					ui.color = Color.white;
		}
		else
		{
			m_PlayerName.pivot = UIWidget.Pivot.TopRight;
			m_RecvTime.pivot = UIWidget.Pivot.BottomRight;
			m_Message.pivot = UIWidget.Pivot.TopRight;
			m_Message.cachedTransform.localPosition = new Vector3(152f, -36f, -1f);
			// The body is mirrored on x, so the arrow and background face the other way, and the
			// message moves to the mirrored x of 152 with a right pivot.
			m_Body.localScale = new Vector3(-1f, 1f, 1f);
			if (_bodySprs != null)
				foreach (var ui in _bodySprs)
					ui.color = new Color(0.43f, 0.79f, 0.10f);
		}
	}
}
