/*
 * Shows a small action popup for a player picked from a guild member list, a ranking, a replay, a
 * mail invite, an invite list or a leaderboard. Each public Init overload closes the popup when it
 * is called again for the player already shown. Otherwise it records that player's ID in
 * mPlayerUID, builds PopupButton flags from the viewer's and the target's data, and passes them to
 * the private Init. The private Init shows the matching buttons, sizes the background and places
 * it near sClickPosition. Click handlers then act on mPlayerUID, mEmpireInfo, mPromoteJob or
 * mGMDData and report to m_MessageReceiver through SendMessage.
 */
using UnityEngine;
using ValvaTix;
using ValvaTix.Replay;

public class EmpirePopupUI : MonoBehaviour
{
	private const float cBtnSideSpace = 52;
	private const float cBtnHeight = 56;

	public Transform m_TsfRoot;
	public Transform m_BackgroundRoot;
	public Transform m_BackgroundSprite;

	public UILabel m_MainName;
	public UIGrid m_Grid;
	public GameObject m_BtnVisit;
	public GameObject m_BtnKick;
	public GameObject m_BtnView;
	public GameObject m_BtnPromote;
	public UILabel m_PromoteText;
	public GameObject m_BtnDemote;
	public GameObject m_BtnInvite;
	public GameObject m_BtnImpeach;
	public GameObject m_MessageReceiver;

	/// <summary>
	/// Position of the click that opened the popup. The private Init reads it at layout time, so it
	/// must hold the latest click before an Init overload runs. It is static, so every instance
	/// shares one value.
	/// </summary>
	public static Vector3 sClickPosition;

	/// <summary>
	/// ID of the player the popup is shown for. An Init call with the same ID while the popup is
	/// active closes the popup instead of reopening it. OnVisitClick hides the popup but leaves
	/// this set, so CloudFadeInEnd can still read it.
	/// </summary>
	private string mPlayerUID = null;
	/// <summary>
	/// Guild details that OnViewClick hands to the receiver. One instance is reused and its fields
	/// are overwritten whenever View, or Invite for ranking data, is chosen.
	/// </summary>
	private GuildInfoData mEmpireInfo = new GuildInfoData();
	/// <summary>
	/// Target job for OnPromoteClick. It is only written when the guild-member overload adds
	/// Promote.
	/// </summary>
	private int mPromoteJob;
	/// <summary>
	/// Member data from the guild-member overload, kept so OnImpeachClick can recheck offline time
	/// and job at click time.
	/// </summary>
	private GuildMemberDetailData mGMDData;

    private const float cHalfUIHeight = 320;

	/// <summary>
	/// Shows one button per set flag and counts the visible ones. Promote also needs a non-null
	/// office name, and Impeach is skipped when its button is not assigned. With no flags it
	/// returns before activating, so the popup keeps its current state.
	/// </summary>
	void Init(string name, string promoteOffice, EmpireAndRankUI.PopupButton btns)
	{
		if (btns == EmpireAndRankUI.PopupButton.None)
			return;

		gameObject.SetActive(true);

		m_MainName.text = name;

		int count = 0;
		bool bActive = false;

		bActive = (btns & EmpireAndRankUI.PopupButton.Visit) == EmpireAndRankUI.PopupButton.Visit;
		m_BtnVisit.SetActive(bActive);
		if (bActive)
			++count;

		bActive = (btns & EmpireAndRankUI.PopupButton.Kick) == EmpireAndRankUI.PopupButton.Kick;
		m_BtnKick.SetActive(bActive);
		if (bActive)
			++count;

		bActive = (btns & EmpireAndRankUI.PopupButton.View) == EmpireAndRankUI.PopupButton.View;
		m_BtnView.SetActive(bActive);
		if (bActive)
			++count;

		bActive = promoteOffice != null && (btns & EmpireAndRankUI.PopupButton.Promote) == EmpireAndRankUI.PopupButton.Promote;
		m_BtnPromote.SetActive(bActive);
		if (bActive)
		{
			++count;
			m_PromoteText.text = string.Format(COCLocalization.L.IET_PROMOTE, promoteOffice);
		}

		bActive = (btns & EmpireAndRankUI.PopupButton.Demote) == EmpireAndRankUI.PopupButton.Demote;
		m_BtnDemote.SetActive(bActive);
		if (bActive)
			++count;

		bActive = (btns & EmpireAndRankUI.PopupButton.Invite) == EmpireAndRankUI.PopupButton.Invite;
		m_BtnInvite.SetActive(bActive);
		if (bActive)
			++count;

        if (m_BtnImpeach != null)
        {
            bActive = (btns & EmpireAndRankUI.PopupButton.Impeach) == EmpireAndRankUI.PopupButton.Impeach;
            m_BtnImpeach.SetActive(bActive);
            if(bActive)
                ++count;
        }

		m_Grid.Reposition();

		Vector3 ves = m_BackgroundSprite.localScale;
		// Background height grows by one grid cell per button beyond the first. For example, with
		// cellHeight 56 and three buttons, y = 108 + 56 * 2 = 220.
		ves.y = (108 + m_Grid.cellHeight * (count-1));
		m_BackgroundSprite.localScale = ves;

		// Placement must come after scaling, because AdjustPosition reads the new background
		// scale.
		AdjustPosition(sClickPosition, m_TsfRoot, m_BackgroundRoot, m_BackgroundSprite, cHalfUIHeight);
	}

	/// <summary>
	/// Offers only Visit for players outside the viewer's guild. Inside the guild, buttons come
	/// from comparing the viewer's job (info.Job) with the target's job, and Visit is left out when
	/// the target is the viewer.
	/// </summary>
	public void Init(GuildMemberDetailData gdData, GuildInfoData giData)
	{
		if (mPlayerUID == gdData.UID && gameObject.activeSelf)
		{
			mPlayerUID = null;
			gameObject.SetActive(false);
			return;
		}

        mGMDData = gdData;

		GuildInfoData info = XCPlayerManager.instance.Player.GuildInfo;
		EmpireAndRankUI.PopupButton btns = EmpireAndRankUI.PopupButton.None;

		mPlayerUID = gdData.UID;

		if (info.GuildID == giData.GuildID)
		{
			if (XCPlayerManager.instance.Player.GUID != gdData.UID)
				btns = EmpireAndRankUI.PopupButton.Visit;
			string promoteTarget = null;

			// Elapsed value since the member last left, divided by 60. Every Impeach rule below
			// needs more than 10080; for example, a difference of 605000 gives 10083, which
			// passes.
			long OffTime = (EFGlobal.ServerTimeStamp - gdData.LastLeftTime) / 60;

			switch (info.Job)
			{
			// Viewer job 2 may kick jobs 0 and 1, and may impeach a job 3 member past the offline
			// limit.
			case 2:
				if (gdData.Job == 0 || gdData.Job == 1)
					btns |= EmpireAndRankUI.PopupButton.Kick;
                if (gdData.Job == 3 && OffTime > 10080)
                    btns |= EmpireAndRankUI.PopupButton.Impeach;
				break;

			// Viewer job 3 may kick jobs 0 to 2, promote job 1 to 2 while ElderCount is under 7,
			// demote job 2, and impeach a job 4 member past the limit.
			case 3:
				if (gdData.Job == 0 || gdData.Job == 1 || gdData.Job == 2)
					btns |= EmpireAndRankUI.PopupButton.Kick;
                switch(gdData.Job) {
                    case 1:
                        if (XCPlayerManager.instance.guildDetail.ElderCount < 7)
                        {
                            btns |= EmpireAndRankUI.PopupButton.Promote;
                            mPromoteJob = 2;
                            promoteTarget = CocUIUtility.ConvertJob(2);
                        }
                        break;
                    case 2:
                        btns |= EmpireAndRankUI.PopupButton.Demote;
                        break;
                }
                if (gdData.Job == 4 && OffTime > 10080)
                    btns |= EmpireAndRankUI.PopupButton.Impeach;
                break;

			// Viewer job 4 may kick anyone not at job 4 and promote job 1 to 2 (ElderCount under
			// 7) or job 2 to 3 (PraetorCount under 2). It may also demote any job other than 0, 1
			// or 4.
			case 4:
				if (gdData.Job != 4)
					btns |= EmpireAndRankUI.PopupButton.Kick;
                switch (gdData.Job) {
                    case 1:
                        if (XCPlayerManager.instance.guildDetail.ElderCount < 7)
                        {
                            btns |= EmpireAndRankUI.PopupButton.Promote;
                            mPromoteJob = 2;
                            promoteTarget = CocUIUtility.ConvertJob(2);
                        }
                        break;
                    case 2:
                        if (XCPlayerManager.instance.guildDetail.PraetorCount < 2)
                        {
                            btns |= EmpireAndRankUI.PopupButton.Promote;
                            mPromoteJob = 3;
                            promoteTarget = CocUIUtility.ConvertJob(3);
                        }
                        break;
                }
                if (gdData.Job != 1 && gdData.Job != 0 && gdData.Job != 4)
                    btns |= EmpireAndRankUI.PopupButton.Demote;
				break;
            // Viewer job 1 can only impeach a job 2 member past the limit. Viewer job 0 matches no
            // case, so it gets Visit at most.
            case 1:
                if (gdData.Job == 2 && OffTime > 10080)
                    btns |= EmpireAndRankUI.PopupButton.Impeach;
                break;
			}
			Init(gdData.NickName, promoteTarget, btns);
		}
		else
		{
			btns = EmpireAndRankUI.PopupButton.Visit;
            Init(gdData.NickName, null, btns);
		}
	}

	/// <summary>
	/// Adds View when the ranked player has a guild and Visit when the player is not the viewer.
	/// Invite is added when the viewer has a guild, has job 1 or higher and a RequirementId other
	/// than -3, the target has no guild, and RequirementId is below the target's ReputationPoint.
	/// </summary>
	public void Init(PlayerRankData data)
	{
		if (mPlayerUID == data.UID && gameObject.activeSelf)
		{
			mPlayerUID = null;
			gameObject.SetActive(false);
			return;
		}

		EmpireAndRankUI.PopupButton btns = EmpireAndRankUI.PopupButton.None;

		mPlayerUID = data.UID;
		if (data.GuildID != null)
		{
			btns |= EmpireAndRankUI.PopupButton.View;
			mEmpireInfo.BannerId = data.BannerId;
			mEmpireInfo.GuildName = data.GuildName;
			mEmpireInfo.GuildID = data.GuildID;
		}

		if (XCPlayerManager.instance.Player.GUID != data.UID)
		{
			btns |= EmpireAndRankUI.PopupButton.Visit;
            
            GuildInfoData info = XCPlayerManager.instance.Player.GuildInfo;
            if (info.HasGuild && data.GuildID == null && info.Job >= 1 && info.RequirementId != -3 && info.RequirementId < data.ReputationPoint)
			{
				// Invite needs data.GuildID to be null, while View needs it non-null. The two
				// never coincide, so overwriting mEmpireInfo with the viewer's own guild cannot
				// replace View data.
				btns |= EmpireAndRankUI.PopupButton.Invite;
				mEmpireInfo.BannerId = info.BannerId;
				mEmpireInfo.GuildName = info.GuildName;
				mEmpireInfo.GuildID = info.GuildID;
			}
		}

        Init(data.NickName, null, btns);
	}

	/// <summary>
	/// Same rules as the ranking overload, but without the Invite rule.
	/// </summary>
	public void Init(ChallengeRankData data)
	{
		if (mPlayerUID == data.UID && gameObject.activeSelf)
		{
			mPlayerUID = null;
			gameObject.SetActive(false);
			return;
		}

		EmpireAndRankUI.PopupButton btns = EmpireAndRankUI.PopupButton.None;

		mPlayerUID = data.UID;
		if (data.GuildID != null)
		{
			btns |= EmpireAndRankUI.PopupButton.View;
			mEmpireInfo.BannerId = data.BannerId;
			mEmpireInfo.GuildName = data.GuildName;
			mEmpireInfo.GuildID = data.GuildID;
		}

		if (XCPlayerManager.instance.Player.GUID != data.UID)
		{
			btns |= EmpireAndRankUI.PopupButton.Visit;
		}

        Init(data.NickName, null, btns);
	}

	public void Init(Record.Player data)
	{
        // Replay IDs are converted to strings by Manager.GUID_BA2S before they are compared and
        // stored. Visit is always offered, and View is added when the player has a union.
        string uid = Manager.GUID_BA2S(data.ID, 32);

		if (mPlayerUID == uid && gameObject.activeSelf)
		{
			mPlayerUID = null;
			gameObject.SetActive(false);
			return;
		}

		EmpireAndRankUI.PopupButton btns = EmpireAndRankUI.PopupButton.Visit;

        mPlayerUID = uid;
		if (data.HasUnion)
		{
			btns |= EmpireAndRankUI.PopupButton.View;
			mEmpireInfo.BannerId = data.Union.Banner;
			mEmpireInfo.GuildName = data.Union.Name;
			mEmpireInfo.GuildID = Manager.GUID_BA2S(data.Union.ID, 36);
		}

        Init(data.Name, null, btns);
	}

	public void Init(EFMailData.Invite data)
	{
		// Keyed by InviterId, while the popup label is taken from InviterGuildName.
		if (mPlayerUID == data.InviterId && gameObject.activeSelf)
		{
			mPlayerUID = null;
			gameObject.SetActive(false);
			return;
		}

		EmpireAndRankUI.PopupButton btns = EmpireAndRankUI.PopupButton.Visit;

		mPlayerUID = data.InviterId;
		if (data.InviterGuildId != null)
		{
			btns |= EmpireAndRankUI.PopupButton.View;
			mEmpireInfo.BannerId = data.InviterGuildBannerId;
			mEmpireInfo.GuildName = data.InviterGuildName;
			mEmpireInfo.GuildID = data.InviterGuildId;
		}

        Init(data.InviterGuildName, null, btns);
	}

    /// <summary>
    /// Invite needs the viewer's job to be 2 or higher and RequirementId other than -3. Unlike the
    /// ranking overload, there is no reputation check.
    /// </summary>
    public void Init(InvitePlayerData data)
    {
        if (mPlayerUID == data.UID && gameObject.activeSelf)
        {
            mPlayerUID = null;
            gameObject.SetActive(false);
            return;
        }

        EmpireAndRankUI.PopupButton btns = EmpireAndRankUI.PopupButton.Visit;

        mPlayerUID = data.UID;
        GuildInfoData info = XCPlayerManager.instance.Player.GuildInfo;
        if (info.HasGuild && info.Job >= 2 && info.RequirementId != -3)
            btns |= EmpireAndRankUI.PopupButton.Invite;

        Init(data.NickName, null, btns);
    }

    public void Init(FALeaderboardData data)
    {
        if (mPlayerUID == data.mPlayerGUID && gameObject.activeSelf)
        {
            mPlayerUID = null;
            gameObject.SetActive(false);
            return;
        }
        // An entry for the viewer's own ID returns before any state changes.
        if (data.mPlayerGUID == XCPlayerManager.instance.Player.GUID)
            return;

        EmpireAndRankUI.PopupButton btns = EmpireAndRankUI.PopupButton.Visit;

        mPlayerUID = data.mPlayerGUID;

        Init(data.mPlayerName, null, btns);
    }

    public void Init(FARecentBattleData data)
    {
        if (mPlayerUID == data.mPlayerGUID && gameObject.activeSelf)
        {
            mPlayerUID = null;
            gameObject.SetActive(false);
            return;
        }
        // Same rule as the leaderboard overload: the viewer's own entry changes nothing.
        if (data.mPlayerGUID == XCPlayerManager.instance.Player.GUID)
            return;

        EmpireAndRankUI.PopupButton btns = EmpireAndRankUI.PopupButton.Visit;

        mPlayerUID = data.mPlayerGUID;

        Init(data.mPlayerName, null, btns);
    }


	/// <summary>
	/// Starts the cloud fade and hides the popup at once. The visit itself runs in CloudFadeInEnd
	/// when the fade animation ends.
	/// </summary>
	void OnVisitClick()
	{
		CloudFadeUI.instance.FadeIn();
		CloudFadeUI.instance.animEndDelegate = CloudFadeInEnd;
        gameObject.SetActive(false);
	}

	void CloudFadeInEnd()
	{
		m_MessageReceiver.SendMessage("OnCloseClick");
		BrareVioManager.instance.BuildToFriend(mPlayerUID);
	}

	/// <summary>
	/// Looks up the nickname in the cached member list for the confirm text; it stays empty if the
	/// ID is not found. The popup is hidden before the dialog opens. Closing, kicking and dropping
	/// the cached guild detail happen only on a confirmed result.
	/// </summary>
	void OnKickClick()
	{
		string nickName = string.Empty;

		foreach (GuildMemberDetailData mem in XCPlayerManager.instance.guildDetail.guildMemberDetail)
		{
			if (mem.UID == mPlayerUID)
			{
                nickName = mem.NickName;
				break;
			}
		}

		m_MessageReceiver.SendMessage("HidePopup");
		EFGlobal.instance.dialogUI.InitComplex((result) => {
			if(result)
			{
				m_MessageReceiver.SendMessage("OnCloseClick");
                XCGuildManager.instance.KickMember(mPlayerUID);
                EmpireDataCache.RemoveGuildDetailData(XCPlayerManager.instance.Player.GuildInfo.GuildID);
			}
		}, string.Format(COCLocalization.L.IET_CONFIRM_KICK, nickName), COCLocalization.L.SBM_WARNING, COCLocalization.L.DC_YES, COCLocalization.L.DC_NO);
	}

	void OnViewClick()
	{
		m_MessageReceiver.SendMessage("OnViewEmpireDetail", mEmpireInfo);
	}

	/// <summary>
	/// Sends the job chosen in Init, then removes the viewer's guild detail from EmpireDataCache.
	/// </summary>
	void OnPromoteClick()
	{
		XCGuildManager.instance.UpdateMemberJob(mPlayerUID, mPromoteJob);
		m_MessageReceiver.SendMessage("OnCloseClick");
        EmpireDataCache.RemoveGuildDetailData(XCPlayerManager.instance.Player.GuildInfo.GuildID);
	}

	void OnDemoteClick()
	{
		// Demotion always sets job 1, whatever the member's current job.
		XCGuildManager.instance.UpdateMemberJob(mPlayerUID, 1);
		m_MessageReceiver.SendMessage("OnCloseClick");
        EmpireDataCache.RemoveGuildDetailData(XCPlayerManager.instance.Player.GuildInfo.GuildID);
	}

	void OnInviteClick()
	{
		XCGuildManager.instance.InvitePlayer(mPlayerUID);
		gameObject.SetActive(false);
	}

    /// <summary>
    /// Rechecks the offline limit at click time, because the popup can stay open after Init ran.
    /// Only jobs 2, 3 and 4, the jobs Init can mark for Impeach, send the request.
    /// </summary>
    void OnImpeachClick()
    {
        if (mGMDData != null)
        {
            long offTime = (EFGlobal.ServerTimeStamp - mGMDData.LastLeftTime) / 60;
            if (offTime > 10080)
            {
                if (mGMDData.Job == 2) {
                    XCGuildManager.instance.ImpeachMemberJob(mPlayerUID);
                    m_MessageReceiver.SendMessage("OnCloseClick");
                    EmpireDataCache.RemoveGuildDetailData(XCPlayerManager.instance.Player.GuildInfo.GuildID);
                }
                else if (mGMDData.Job == 3) {
                    XCGuildManager.instance.ImpeachMemberJob(mPlayerUID);
                    m_MessageReceiver.SendMessage("OnCloseClick");
                    EmpireDataCache.RemoveGuildDetailData(XCPlayerManager.instance.Player.GuildInfo.GuildID);
                }
                else if(mGMDData.Job == 4){
                    XCGuildManager.instance.ImpeachMemberJob(mPlayerUID);
                    m_MessageReceiver.SendMessage("OnCloseClick");
                    EmpireDataCache.RemoveGuildDetailData(XCPlayerManager.instance.Player.GuildInfo.GuildID);
                }
            }
        }
        
    }

	/// <summary>
	/// Moves root to the click's height in root's parent space, then offsets the background to keep
	/// it within plus or minus halfScreenHeight. Example: halfBackground 110 and handleY 280 give
	/// 390 &gt; 320, so adjustY = 320 - 280 - 110 = -70 and the background sits at y 40. With
	/// handleY -300, -410 &lt; -320, so adjustY = 110 + 300 - 320 = 90 and the background sits at y
	/// 200.
	/// </summary>
	void AdjustPosition(Vector3 eventPosition, Transform root, Transform backgroundRoot, Transform backgroundSprite, float halfScreenHeight)
	{
        float halfBackground = backgroundSprite.localScale.y / 2;
        float handleY = root.parent.InverseTransformPoint(eventPosition).y;
        Vector3 ves = root.localPosition;
        ves.y = handleY;
        root.localPosition = ves;

        float adjustY = 0;

        if (handleY + halfBackground > halfScreenHeight)
        {
            adjustY += halfScreenHeight - handleY - halfBackground;
        }
        else if (handleY - halfBackground < -halfScreenHeight)
        {
            adjustY += halfBackground - handleY - halfScreenHeight;
        }

        backgroundRoot.localPosition = new Vector3(0, halfBackground + adjustY, 0);
	}
}
