/*
 * Builds an inbox card for a system gift mail. Init fills the item grid with one block per gift id
 * and count, plus one temporary item card per item, then shows the message and send time and hooks
 * the card into the scrolling panel. Accepting checks bag capacity, queues the gift popup and
 * marks the mail read through the guild manager. Dragging tells the root UI to hide its popup.
 */
using UnityEngine;
using EZProtocol;
using ValvaTix;

public class InboxSysGiftCardUI : InboxCardUI
{
	public UICenterGrid m_ItemGrid;


	public UILabel m_Message;
	public UILabel m_Time;
	public SystemGiftBlockUI m_GiftBlockPrefab;
	EmpireAndRankUI mMessageReceiver;

	public void Init(EmpireAndRankUI root, EFMailData.SystemGift data)
	{
		mMessageReceiver = root;
		mMailData = data;
		Transform trans = m_ItemGrid.transform;
		if (data.GiftId != null)
		{
			// GiftId and GiftCount are read at the same index, so GiftCount must be at least as
			// long as GiftId.
			for (int i = 0; i != data.GiftId.Length; ++i)
			{
				SystemGiftBlockUI ui = CocUIUtility.CreateInstance(m_GiftBlockPrefab, trans);
				ui.Init(data.GiftId[i], (int)data.GiftCount[i], EConfig.QType.white);
			}
		}
		if (data.Items != null)
		{
			GameObject grid = trans.gameObject;
			for (int i = 0; i != data.Items.Length; ++i)
			{
				UIItemRef cardRef = XCItemDataManager.Instance.createTemporaryUIItemRef(data.Items[i], grid, 1f);
				if (cardRef != null)
				{
					// Any UIPanel on the created item card is removed, and the card is moved to z
					// -10 before it refreshes.
					UIPanel pn = cardRef.gameObject.GetComponent<UIPanel>();
					if (pn != null)
					{
						GameObject.Destroy(pn);
					}
					Transform tr = cardRef.transform;
					Vector3 lp = tr.localPosition;
					lp.z = -10;
					tr.localPosition = lp;
					cardRef.refresh();
				}
			}
		}
		m_ItemGrid.Reposition();
		m_Message.text = data.Message;
		System.DateTime dtStart = new System.DateTime(1970, 1, 1);
		// TimeStamp is in seconds after the epoch built above. Multiplying by 10,000,000 gives
		// 100-nanosecond ticks, so 60 seconds becomes 600,000,000 ticks.
		System.DateTime date = new System.DateTime(data.TimeStamp * 10000000L + dtStart.Ticks);
		var sDate = date.ToLocalTime().ToShortDateString() + " " + date.ToLocalTime().ToShortTimeString();
		m_Time.text = sDate;
		CocUIUtility.SetDraggablePanel(this, transform.parent.parent.GetComponent<UIDraggablePanel>());
	}


	void OnAcceptClick()
	{
		EFMailData.SystemGift systemGift = mMailData as EFMailData.SystemGift;

		//check bag capacity
		int capacityCheckResult = XCItemDataManager.CheckBagCapacity(systemGift.Items, true);
		// A nonzero result means the items don't fit. In that case nothing is granted and the mail
		// stays unread.
		if (capacityCheckResult != 0)
		{
			return;
		}
		EFGlobal.instance.popupItems.pushSystemGifts(systemGift, COCLocalization.L.DAILY_MailGet, 2f);
		XCGuildManager.instance.ReadGiftMail(mMailData.MailId);
	}

	void onBagFullConfirm(bool bConfirm)
	{
		if (bConfirm)
		{
			XCGuildManager.instance.ReadGiftMail(mMailData.MailId);
		}
	}

	void noHeroConfirm(bool bConfirm)
	{

	}

	void OnDrag()
	{
		mMessageReceiver.SendMessage("HidePopup", SendMessageOptions.DontRequireReceiver);
	}
}
