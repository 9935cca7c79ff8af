using System.Collections.Generic;
using COCLocalization;
using EZProtocol;
using UnityEngine;

// 援兵弹窗：列出军营里的士兵，点一下捐出一个
public class PopupSoldierRequest : MonoBehaviour
{
	public UILabel				m_Space;
	public UIGrid				m_Grid;
	public SendSelectSoldier	m_Prefab;

	MsgSendSoldier _card;
	List<SendSelectSoldier> _slots = new List<SendSelectSoldier>();
	bool _sending;

	public void Init(MsgSendSoldier card)
	{
		_card = card;
		gameObject.SetActive(true);
		Refresh();
	}

	public void TryClose(MsgSendSoldier card)
	{
		if (_card == card)
			OnCloseClick();
	}

	void OnCloseClick()
	{
		_card = null;
		gameObject.SetActive(false);
	}

	void Refresh()
	{
		ArmyMessage m = (ArmyMessage)_card.Message;
		m_Space.text = m.e_current + "/" + m.f_max;
		foreach (SendSelectSoldier slot in _slots)
			Destroy(slot.gameObject);
		_slots.Clear();
		foreach (ArmyData army in XCPlayerManager.instance.mArmyData.storageList)
		{
			SendSelectSoldier slot = CocUIUtility.CreateInstance(m_Prefab, m_Grid.transform);
			slot.Init(this, army);
			_slots.Add(slot);
		}
		m_Grid.repositionNow = true;
	}

	public void Send(SendSelectSoldier slot)
	{
		if (_sending || _card == null)
			return;
		ArmyMessage m = (ArmyMessage)_card.Message;
		if (m.e_current + slot.HousingSpace > m.f_max)
		{
			EFGlobal.instance.popupTips.PushTip(L.SCM_NOTENOUGHVOLUME);
			return;
		}
		_sending = true;
		MsgSendSoldier card = _card;
		new EvtSendSoldier(card, slot, ok => OnSent(card, slot, ok));
	}

	void OnSent(MsgSendSoldier card, SendSelectSoldier slot, bool ok)
	{
		_sending = false;
		if (!ok)
		{
			EFGlobal.instance.popupTips.PushTip(L.SCM_NOTENOUGHVOLUME);
			return;
		}
		XCPlayerManager.instance.mArmyData.UseStorage(slot.Id);
		if (card == null)
			return;
		card.SendSoldierResponse(slot.HousingSpace);
		XCSaveDataManager.instance.htSendSoldierData[card.Message.d_message_id] = card.LocalSentCount;
		if (_card != card)
			return;
		if (card.LocalSentCount >= 5)
			OnCloseClick();
		else
			Refresh();
	}
}
