/*
 * Shows one union invite in the inbox: inviter level, name, union name and banner, with a menu
 * icon placed just after the name. Accept checks the castle and guild state before joining the
 * inviter's union, and reject removes the mail. Taps and drags go to the EmpireAndRankUI given to
 * Init as OnShowPopup and HidePopup messages.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////

public class InboxInviteCardUI : InboxCardUI 
{
	//DC
	public UILabel				m_InviterLevel;
	public UILabel				m_InviterName;
	public UILabel				m_InviterEmpireName;
	public UISprite				m_InviterEmpireBanner;
	public Transform			m_MenuIcon;
	public UILabel				m_Message;


	private EmpireAndRankUI mMessageReceiver;
	////////////////////////////////////////////////////////////////////////////
	// MonoBehavior implement
	////////////////////////////////////////////////////////////////////////////
	
	public void Init(EmpireAndRankUI root, EFMailData.Invite data)
	{
		mMessageReceiver = root;
		mMailData = data;

		m_InviterLevel.text = EFUtility.PlayerExp2Level(data.InviterExp).ToString();
		m_InviterName.text = data.InviterName;
		m_InviterEmpireName.text = data.InviterGuildName;

			m_InviterEmpireBanner.gameObject.SetActive(true);
			m_InviterEmpireBanner.spriteName = "ES" + data.InviterGuildBannerId.ToString();
			m_InviterEmpireBanner.MakePixelPerfect();

			Vector3 menuCenterPos = m_MenuIcon.localPosition;
			Transform nameTran = m_InviterName.cachedTransform;
			// The icon's x is the name's x plus its scale x times relativeSize x, plus 10.
			// Example: a name at 100 with scale 20 and a relative width of 5 gives 210.
			menuCenterPos.x = nameTran.localPosition.x + (nameTran.localScale.x * m_InviterName.relativeSize.x) + 10;
			m_MenuIcon.localPosition = menuCenterPos;

			// The draggable panel is taken from the card's grandparent, so the card must sit two
			// levels below it.
			base.GetComponent<UIDragPanelContents>().draggablePanel = base.transform.parent.parent.GetComponent<UIDraggablePanel>();
	}

	private void OnAcceptClick()
	{
		// A castle at level 0 is reported before the guild check, and only a player without a
		// guild goes on to join.
		if(EFCamera.instance.buildSceneManager.empireCastle.level==0)
		{
			EFGlobal.instance.popupTips.PushTip(COCLocalization.L.SCM_REPIRECASTLE);
		}
		else if(XCPlayerManager.instance.Player.GuildInfo.HasGuild)
		{
			EFGlobal.instance.popupTips.PushTip(COCLocalization.L.SCM_ALREADYCASTLE);
		}
		else
		{
			XCGuildManager.instance.JoinGuild((mMailData as EFMailData.Invite).InviterGuildId);
		}
	}

	private void OnRejectClick()
	{
		XCGuildManager.instance.RemoveSingleMail(mMailData.MailId);
	}
	
	private void OnClick()
	{
		// Sets the shared click position before the message is sent, so the value is current when
		// OnShowPopup runs.
		EmpirePopupUI.sClickPosition = transform.position;
        mMessageReceiver.SendMessage("OnShowPopup", mMailData);
	}

	private void OnDrag()
	{
		mMessageReceiver.SendMessage ("HidePopup", SendMessageOptions.DontRequireReceiver);
	}
}
