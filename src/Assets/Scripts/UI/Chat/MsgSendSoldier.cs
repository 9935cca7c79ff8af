/*
 * Shows a troop-request card with a fill bar and either a donate button or a thanks label. A
 * per-message count of local sends is read once from the save data and cached in _localSent.
 * SendSoldierResponse raises that count and the filled amount. On destroy, the card closes its
 * popup and drops the saved entry.
 */
using System.Collections.Generic;
using COCLocalization;
using EZProtocol;
using UnityEngine;

public class MsgSendSoldier : MsgBase
{
    public UISlider		m_RecvBar;
    public GameObject	m_BtnDonate;
    public GameObject	m_LblThanks;
    WorseInt _localSent = -1;

    public override void Init(GeneralMessage gm, XCChatManager.MsgType mt)
    {
        base.Init(gm, mt);
        m_ExtraInfo.text = CocUIUtility.ConvertJob(gm.c2_player_rank);
        Height = 155.0f;
		// The gift button is added only when other buttons exist, that is, on other players'
		// messages.
		if (MenuButtons != 0) {
			MenuButtons |= ChatPopupUI.Buttons.SendGift;
		}

        var m = (ArmyMessage)gm;
        // The float cast avoids integer division, so 3 of 10 gives 0.3.
        m_RecvBar.sliderValue = (float)m.e_current / m.f_max;
        m_LblThanks.SetActive(false);

        if (m.c0_player_id == XCPlayerManager.instance.Player.GUID)
        {
            m_BtnDonate.SetActive(false);
            return;
        }

        int sent = _localSent;

        // A negative value means the count has not been loaded yet. A missing saved entry counts
        // as 0.
        if (sent < 0)
        {
            var o = XCSaveDataManager.instance.htSendSoldierData[Message.d_message_id];
            sent = o != null ? (int)o : 0;
            _localSent = sent;
        }
        CheckSentCount();
    }
	
	public void SendSoldierResponse(int hs)
	{
		// Updates the buttons from the count first. A full request then hides donate no matter
		// what the count is.
		_localSent++;
		CheckSentCount();
		var m = (ArmyMessage)Message;
		m.e_current += hs;
		if (m.e_current >= m.f_max) {
			m_BtnDonate.SetActive(false);
			m_LblThanks.SetActive(true);
		}
	}

    void CheckSentCount()
    {
        // Once there are 5 or more local sends, donate is hidden and the thanks label is shown.
        bool greater = 5 <= _localSent;
        m_BtnDonate.SetActive(!greater);
        m_LblThanks.SetActive(greater);
    }

    public int LocalSentCount {
        get { return _localSent; }
    }

    void OnClickSendSoldier()
    {
        XCChatManager.instance.PopupSendSoldier(this);
    }

    void OnDestroy()
    {
        XCChatManager.instance.m_PopupSoldierRequest.TryClose(this);
        XCSaveDataManager.instance.htSendSoldierData.Remove(Message.d_message_id);
    }
}
