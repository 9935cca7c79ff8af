/*
 * Shows a button menu beside a chat message card, with the buttons chosen by the card's
 * MenuButtons flags. Calling Init again for the same card closes the menu instead. Otherwise
 * InitExtraInfo copies the banner, union name, level, avatar and player name from the card, then
 * enables one grid button per set flag bit and closes the menu if none are left. The click
 * handlers act on the remembered card in _card: visit, view the union, invite, chat privately or
 * send a gift. Several of them close the menu, which clears _card.
 */
using System;
using System.Collections.Generic;
using COCLocalization;
using EZProtocol;
using UnityEngine;

public class ChatPopupUI : MonoBehaviour
{
    /// <summary>
    /// The bit order must match m_BtnGrid.predefinedList, because bit i switches the i-th entry;
    /// for example Invite (0x4, bit 2) drives the third button. Norm enables Visit only.
    /// </summary>
    [Flags]
    public enum Buttons
    {
        Visit = 0x1,
        View = 0x2,
        Invite = 0x4,
        Private = 0x8,
        SendGift = 0x10,
        Norm = Visit
    }

	public Transform m_Background;
	public UICenterGrid m_BtnGrid;
	public UILabelEx m_LblName;
	public UILabelEx m_LblUnion;
	public UILabelEx m_LblLevel;
	public UISprite m_UnionIcon;
	public UISprite m_LogoIcon;
	
	/// <summary>
	/// The card the menu was opened for. Close(true) sets it to null, and the handlers dereference
	/// it.
	/// </summary>
	MsgBase _card;
	
    public void Init(MsgBase mb)
    {
        // Clicking the same card twice closes the menu and clears _card, so a third click opens it
        // again.
        if(_card == mb)
        {
            Close(true);
            return;
        }
        
        Buttons btn = mb.MenuButtons;
        // The menu is positioned and the card remembered only when at least one button is visible;
        // otherwise Init(string, Buttons) has already closed the menu and cleared _card.
        if (InitExtraInfo(mb, btn))
        {
            Transform root = transform;
            // Takes the card's bottom-centre point, local (0, -Height/2, 0), for example (0, -40,
            // 0) for a height of 80, and converts it into the popup's parent space. Only its y is
            // used; x is fixed at 132.
            Vector3 ppos = mb.ThisTransform.TransformPoint(0, -mb.Height * 0.5f, 0);
            Vector3 lpos = root.parent.InverseTransformPoint(ppos);
            root.localPosition = new Vector3(132, lpos.y, 0);
            _card = mb;
        }
    }
    
    private bool InitExtraInfo(MsgBase mb, Buttons btns)
    {
        // The union icon and label are reset first, so cards other than MsgGlobal, MsgForce or
        // MsgGVoice show neither.
        m_UnionIcon.gameObject.SetActive(false);
        m_LblUnion.text = string.Empty;
        if (mb is MsgGlobal)
        {
            m_UnionIcon.gameObject.SetActive((mb as MsgGlobal).m_EmpireBanner.isActiveAndEnabled);
            m_UnionIcon.spriteName = (mb as MsgGlobal).m_EmpireBanner.spriteName;
            m_LblUnion.text = (mb as MsgGlobal).m_EmpireName.text;
        }
        else if (mb is MsgForce)
        {
            m_UnionIcon.gameObject.SetActive((mb as MsgForce).m_EmpireBanner.isActiveAndEnabled);
            m_UnionIcon.spriteName = (mb as MsgForce).m_EmpireBanner.spriteName;
            m_LblUnion.text = (mb as MsgForce).m_EmpireName.text;
        }
        else if (mb is MsgGVoice)
        {
            m_UnionIcon.gameObject.SetActive((mb as MsgGVoice).m_EmpireBanner.isActiveAndEnabled);
            m_UnionIcon.spriteName = (mb as MsgGVoice).m_EmpireBanner.spriteName;
            m_LblUnion.text = (mb as MsgGVoice).m_EmpireName.text;
        }
        
        // When the card has no level label, the level text keeps whatever the previous card set.
        if (mb.m_PlayerLevel != null)
        {
            m_LblLevel.text = mb.m_PlayerLevel.text;
        }
        Utility.SetSpriteName(m_LogoIcon, mb.m_Avatar.spriteName);
        
        return Init(mb.m_PlayerName.text, btns);
    }
    
    private bool Init(string pname, Buttons btns)
    {
		m_LblName.text = pname;

        // Invite is dropped unless the local player is in a guild with Job above 1 and a
        // RequirementId other than -3. For example, Job 1 removes it.
        if ((btns & Buttons.Invite) != 0)
        {
            GuildInfoData guildInfo = XCPlayerManager.instance.Player.GuildInfo;
            if (!guildInfo.HasGuild || guildInfo.Job <= 1 || guildInfo.RequirementId == -3)    //-3是不能被邀请加工会
            {
                btns &= ~Buttons.Invite;
            }
        }
        
        List<Transform> btnlist = m_BtnGrid.predefinedList;
        int count = btnlist.Count;
        int cnt = 0;

        // Only the first count bits are tested. For example, btns 0x9 (Visit|Private) enables
        // entries 0 and 3. List entries past bit 4 stay off because no flag sets them.
        for (int i = 0; i < count; ++i)
        {
            bool enable = ((1 << i) & (int)btns) != 0;
            btnlist[i].gameObject.SetActive(enable);
            if (enable)
                cnt++;
        }
        

        if (cnt == 0)
        {
            Close(true);
            return false;
        }

        // Marks the grid for repositioning because the set of active buttons just changed.
        m_BtnGrid.repositionNow = true;
		gameObject.SetActive(true);
        return true;
    }
    
    public void Close(bool clearData = true)
    {
        if (clearData)
        {
            _card = null;
        }
        // Unity's overloaded equality makes this true once the component is destroyed. _card is
        // cleared before this check, so it is reset even in that case.
        if (this == null)
        {
            return;
        }

        gameObject.SetActive(false);
    }
    
    void OnVisitClick()
    {
        XCChatManager.instance.SendMessage("OnClickMove");
        CloudFadeUI.instance.FadeIn();
		// BeginViewPlayer runs from the fade's end delegate, so the menu stays open until the fade
		// ends, and _card is read at that later time.
		CloudFadeUI.instance.animEndDelegate = BeginViewPlayer;
    }
    
    void OnViewAndJoinClick()
    {
		// If the payload is not a GlobalMessage, or Type is not one of the listed cases, nothing
		// happens and the menu stays open.
		GlobalMessage gmsg = _card.Message as GlobalMessage;
        if (gmsg == null)
        {
            return;
        }
        
        GuildInfoData newunion = new GuildInfoData();
        newunion.GuildID = gmsg.f_union_id;
		newunion.GuildName = gmsg.g_union_name;
		// The banner id lives on the concrete message class, so the cast follows _card.Type. A
		// Type that doesn't match the payload's real class throws InvalidCastException.
		switch (_card.Type)
		{
		case XCChatManager.MsgType.PrivateText:
		case XCChatManager.MsgType.PrivateTryBattle:
			newunion.BannerId = ((PrivateChatMessage)gmsg).i_banner_id;
			break;
		case XCChatManager.MsgType.GlobalText:
		case XCChatManager.MsgType.GlobalVoice:
			newunion.BannerId = ((GlobalChatMessage)gmsg).i_banner_id;
			break;
		case XCChatManager.MsgType.ForceText:
			newunion.BannerId = ((EmpireChatMessage)gmsg).i_banner_id;
			break;
		default:
			return;
		}

        EmpireAndRankUI.instance.Init(newunion);
		Close(true);
    }

    void OnInviteClick()
    {
        XCGuildManager.instance.InvitePlayer(_card.Message.c0_player_id);
        Close(true);
    }

	private void OnPrivateClick()
	{
		// The dialog reports its outcome to OnInputReturn, which is the only place this path
		// closes the menu.
		CocUIUtility.ShowPrivateMessageDialog(OnInputReturn);
	}
	
	private void OnSendGiftClick()
	{
		var msg = _card.Message;
		// The menu stays open when SendGift returns false.
		if (CocUIUtility.SendGift(msg.c0_player_id, msg.c1_player_name))
		{		
			Close(true);
		}
	}
	
	/// <summary>
	/// On cancel (ret false) the menu and _card are kept; the method returns true either way.
	/// </summary>
	private bool OnInputReturn(bool ret, string text)
	{
		if (ret)
		{
			var msg = _card.Message;
			CocUIUtility.FilterAndSendPrivateMessage(msg.c0_player_id, msg.c1_player_name, text);
			Close(true);
		}
		return true;
	}
	
	private void BeginViewPlayer()
	{
		// This check covers the menu having been closed, which clears _card, while the fade was
		// running.
		if (_card != null)
		{
			BrareVioManager.instance.BuildToFriend(_card.Message.c0_player_id);
		}
		Close(true);
	}
}
