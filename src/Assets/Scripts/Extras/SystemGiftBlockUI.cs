/*
 * Shows one gift as an icon with an "x" count. Ids in the GID_GOLD to GID_RED range get a resource
 * icon and a quality frame, and are remembered so that a click shows the matching tip.
 */
using UnityEngine;
using ValvaTix;
using EZProtocol;

public class SystemGiftBlockUI : MonoBehaviour
{
	public UISprite m_GiftIcon;
	public UILabel m_GiftCount;
	//QType
	public UISprite m_QTypeIcon;

	public EFObjectID mGiftType;
	public void Init(EFObjectID giftId, int giftCount, EConfig.QType qType = EConfig.QType.white)
	{
		// The range check relies on the enum's numeric order. Ids outside it keep the prefab's
		// icon and leave mGiftType unchanged, but the count is still shown.
		if ((int)giftId >= (int)EFObjectID.GID_GOLD && (int)giftId <= (int)EFObjectID.GID_RED)
		{
			mGiftType = giftId;
			string iconName = string.Empty;
			switch (giftId)
			{
				case EFObjectID.GID_GOLD: iconName = "V2_IconGold"; break;
				case EFObjectID.GID_FOOD: iconName = "V2_IconApple"; break;
				case EFObjectID.GID_DIAMOND: iconName = "V2_IconDiamond"; break;
				case EFObjectID.GID_RED: iconName = "V2_IconRuby"; break;
			}
			if (m_QTypeIcon != null)
			{
				// The frame sprite name comes from the enum name, so white gives "V2-ITEM_white".
				m_QTypeIcon.spriteName = "V2-ITEM_" + qType.ToString();
			}
			m_GiftIcon.spriteName = iconName;
			// Resizes the icon to the native size of the newly set sprite.
			m_GiftIcon.MakePixelPerfect();
		}
		m_GiftCount.text = "x" + giftCount.ToString();

	}

	void OnClickInfo()
	{
		switch (mGiftType)
		{
			case EFObjectID.GID_GOLD:
				EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IET_GoldTips, Color.green);
			break;
			case EFObjectID.GID_FOOD:
				EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IET_FoodTips, Color.green);
			    break;
			case EFObjectID.GID_DIAMOND:
				EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IET_GemTips, Color.green);
			    break;
			case EFObjectID.GID_RED:
				EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IET_RedTips, Color.green);
			    break;
		}

	}
}
