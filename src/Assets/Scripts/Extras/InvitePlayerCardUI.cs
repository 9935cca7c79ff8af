/*
 * Shows one invitable player as a detail card. Init converts experience to a level, fills the base
 * card, places the menu icon just right of the name with a 10-unit gap, and alternates the row
 * style by index parity. A click opens the root's popup from this card's position, and a drag
 * hides it.
 */
using UnityEngine;
using EZProtocol;

public class InvitePlayerCardUI : EmpireDetailCardUI
{
	public Transform m_MenuIcon;

	InvitePlayerData mData;

	public void Init(EmpireAndRankUI root, InvitePlayerData data, int idx)
	{
		mData = data;
		int level = EFUtility.PlayerExp2Level(data.Exp);
		Init(data.NickName, null, level, (int)data.ReputationPoint, root);
		Vector3 lp = m_MenuIcon.localPosition;
		Transform tr = m_MainName.cachedTransform;
		float des = tr.localPosition.x + tr.localScale.x * m_MainName.relativeSize.x + 10;
		m_MenuIcon.localPosition = new Vector3(des, lp.y, lp.z);
		SetStyle(idx & 1);
	}

	void OnClick()
	{
		EmpirePopupUI.sClickPosition = transform.position;
		mMessageReceiver.SendMessage("OnShowPopup", mData);
	}

	public void OnDrag()
	{
		mMessageReceiver.SendMessage("HidePopup", SendMessageOptions.DontRequireReceiver);
	}
}
