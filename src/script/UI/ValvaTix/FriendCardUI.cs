/*
 * Shows one friend or friend request: avatar, a level derived from experience, name, union banner
 * and name, and points. Cards that have m_State also show a state dot and an elapsed-time label.
 * The buttons send delete (after confirmation), accept and reject events for the stored
 * FriendRequest, and a tap that is not a drag opens the root list's menu.
 */
using ValvaTix;
using UnityEngine;

public class FriendCardUI : FriendCardUIBase
{
	internal FriendRequest _data;

	public UISprite m_State;

	public UISprite m_Avatar;

	public UILabel m_Level;

	public UILabel m_UserName;

	public UISprite m_UnionBanner;

	public UILabel m_UnionName;

	public UILabel m_Point;

	public UILabel m_LeftTime;

	internal void Init(FriendRequest f, UIDraggablePanel dgbPnl)
	{
		this._data = f;
		base.GetComponent<UIDragPanelContents>().draggablePanel = dgbPnl;
		LogoData.SetLogoDataIcon(this.m_Avatar, f.Avatar, 60f);
		this.m_Level.text = EFUtility.PlayerExp2Level(f.Exp).ToString();
		this.m_UserName.text = f.Name;
		if (f.UnionId == string.Empty)
		{
			this.m_UnionName.gameObject.SetActive(false);
			this.m_UnionBanner.gameObject.SetActive(false);
		}
		else
		{
			this.m_UnionName.gameObject.SetActive(true);
			this.m_UnionBanner.gameObject.SetActive(true);
			this.m_UnionName.text = f.UnionName;
			Utility.SetSpriteNameMaxSize(this.m_UnionBanner, "ES" + f.UnionBanner, 24f, false);
		}
		this.m_Point.text = f.Point.ToString();
		if (this.m_State != null)
		{
			this.InitTime(f);
		}
	}

	private void InitTime(FriendRequest f)
	{
		// A Time of -1 marks the green state and shows no time. Any other value is a server
		// timestamp, and the label shows the whole minutes since it.
		if (f.Time == -1L)
		{
			this.m_State.color = Color.green;
			this.m_LeftTime.gameObject.SetActive(false);
		}
		else
		{
			this.m_State.color = Color.red;
			this.m_LeftTime.gameObject.SetActive(true);
			int num = (int)(EFGlobal.ServerTimeStamp - f.Time) / 60;
			// Bands: under an hour shows minutes (at least 1), under a day shows hours, under a
			// week (10080 minutes) shows days, and anything longer shows a fixed week text.
			// Example: 200 minutes shows 3 hours after integer division.
			if (num < 60)
			{
				this.m_LeftTime.text = string.Format(COCLocalization.L.IET_LeftTimeMin, num < 1 ? 1 : num);
			}
			else if (num < 1440)
			{
				this.m_LeftTime.text = string.Format(COCLocalization.L.IET_LeftTimeHour, num / 60);
			}
			else if (num < 10080)
			{
				this.m_LeftTime.text = string.Format(COCLocalization.L.IET_LeftTimeDay, num / 1440);
			}
			else
			{
				this.m_LeftTime.text = COCLocalization.L.IET_LeftTimeWeek;
			}
		}
	}

	private void OnDeleteClick()
	{
		DialogUI.InitComplexR(delegate(bool r)
		{
			if (r)
			{
				new EvtFriendDelete(this._data);
			}
		}, COCLocalization.L.OM_DeleteFriend);
	}

	private void OnAcceptClick()
	{
		new EvtFriendRequestOp(this._data, true);
	}

	private void OnRejectClick()
	{
		new EvtFriendRequestOp(this._data, false);
	}

	private void OnClick()
	{
		UICamera.MouseOrTouch currentTouch = UICamera.currentTouch;
		if (!currentTouch.dragStarted)
		{
			FriendListUI root = base.GetRoot();
			// Menu type 0 is for cards with a state dot and 1 is for cards without one.
			root.ShowMenu(this, (!(this.m_State == null)) ? 0 : 1);
		}
	}
}
