/*
 * Drives one window that shows empire (guild) rankings, membership, mail, achievements, tasks,
 * empire tech and the empire shop, one page at a time. A tab group or an Init overload picks a
 * Page, and SwitchPage records the current and return pages, stops any card creation still
 * running, and calls the matching InitPage method. Each InitPage method hides every page root
 * through CloseAll, shows its own, clears its card list, and then either sends a throttled request
 * through XCGuildManager or fills at once from data the player manager already holds. Server
 * replies come back through GuildOperateCompleteCallback, registered in OnOpen, which calls the
 * FillPage methods; most of them first check that mCurrPage still matches. The first few cards are
 * built at once and the rest are handed to DeferredCardsCreator.
 */
using System;
using System.Collections.Generic;
using ValvaTix;
using ValvaTix.Replay;
using UnityEngine;

/// <summary>
/// Built on first access through instance. OnCloseComplete destroys it, and Unity's overloaded ==
/// then reports the destroyed object as null, so the next access to instance builds a new window
/// with fresh timers.
/// </summary>
public class EmpireAndRankUI : CocUIBase
{
	/// <summary>
	/// One tab: m_FackTab is the highlight object shown only while the tab is selected, and its
	/// GameObject name is what Init(TabGroup) feeds to TabName2IndexAndPage.
	/// </summary>
	[Serializable]
	public class CTab
	{
		public GameObject m_FackTab;

		public UILabel m_Text;

		public CTab()
				{
		}
	}

	/// <summary>
	/// A row of tabs where one tab at a time shows its highlight and the front text color, tracked
	/// by m_SelectedTabIndex.
	/// </summary>
	[Serializable]
	public class CTabGroup
	{
		public GameObject m_Root;

		public CTab[] m_Tabs;

		/// <summary>
		/// Index into m_Tabs. Switch treats -1 as no current selection and then only lights the new
		/// tab.
		/// </summary>
		public int m_SelectedTabIndex;

		public Color m_FrontTextColor = Color.white;

		public Color m_BackTextColor = Color.gray;

		public CTabGroup()
				{
		}

		/// <summary>
		/// Applies the stored selection to every tab. With three tabs and m_SelectedTabIndex 1, tab
		/// 1 gets its highlight and m_FrontTextColor, while tabs 0 and 2 lose it and get
		/// m_BackTextColor. An index outside the array leaves every tab in the back state.
		/// </summary>
		public void Init()
		{
			for (int i = 0; i != m_Tabs.Length; i++)
			{
				if (i == m_SelectedTabIndex)
				{
					m_Tabs[i].m_FackTab.SetActive(true);
					m_Tabs[i].m_Text.color = m_FrontTextColor;
				}
				else
				{
					m_Tabs[i].m_FackTab.SetActive(false);
					m_Tabs[i].m_Text.color = m_BackTextColor;
				}
			}
		}

		public void Init(int index)
		{
			m_SelectedTabIndex = index;
			Init();
		}

		/// <summary>
		/// Returns false without touching anything when the tab is already selected, so OnTabClick
		/// does not reload the same page. Otherwise it only updates the old and new tabs, not the
		/// whole row.
		/// </summary>
		public bool Switch(int index)
		{
			if (index == m_SelectedTabIndex)
			{
				return false;
			}
			if (m_SelectedTabIndex != -1)
			{
				m_Tabs[m_SelectedTabIndex].m_FackTab.SetActive(false);
				m_Tabs[m_SelectedTabIndex].m_Text.color = m_BackTextColor;
			}
			m_Tabs[index].m_FackTab.SetActive(true);
			m_Tabs[index].m_Text.color = m_FrontTextColor;
			m_SelectedTabIndex = index;
			return true;
		}
	}

	/// <summary>
	/// Inspector references for the empire task page, plus the cards that page has built.
	/// </summary>
	[Serializable]
	public class CEmpireTaskParams
	{
		public GameObject m_EmpireTaskRoot;

		public GameObject m_EmpireTaskHelpRoot;

		public EmpireTaskCard m_EmpireTaskCardPrefab;

		public EmpireTaskCardLock m_EmpireTaskCardLockPrefab;

		public UIGrid m_EmpireTaskCardGrid;

		public GameObject m_EmpireTaskTipRoot1;

		public UILabel m_LblEmpireTaskTipCount1;

		public GameObject m_EmpireTaskTipRoot2;

		public UILabel m_LblEmpireTaskTipCount2;

		/// <summary>
		/// NonSerialized, so Unity does not store it with the object. Its length of four sets how
		/// many task cards FillPageEmpireTask builds, and InitPageEmpireTask destroys these entries
		/// before each rebuild.
		/// </summary>
		[NonSerialized]
		public MonoBehaviour[] m_CreatedCards = new MonoBehaviour[4];
	}

	/// <summary>
	/// Passed to the gem prompt's ConfirmUseStar by OnLevelupClick. payDiamondCount reports the
	/// level-up cost, and Confirm only constructs an EvtEmpireLevelup without keeping a reference
	/// to it.
	/// </summary>
	[CustomAttributes.PayByServerInterface]
	private class CConfirmLevelUp : GemPromptBox.IConfirmUseDiamond
	{
		public int payDiamondCount
		{
			get
			{
				return EvtEmpireLevelup.LevelupPep;
			}
		}

		public CConfirmLevelUp()
				{
		}

		public void Confirm()
		{
			new EvtEmpireLevelup();
		}
	}

	/// <summary>
	/// Empty is the first member and so has value 0. The checks page != 0 and lastPage != 0
	/// throughout the class rely on Empty meaning "no page".
	/// </summary>
	public enum Page
	{
		Empty,
		TopEmpires,
		TopEmpiresActieve,
		TopPlayers,
		TopChallenge,
		JoinEmpire,
		CreateEmpire,
		SearchEmpires,
		MyEmpire,
		InvitePlayer,
		EmpireDetail,
		EditEmpire,
		BannerSelection,
		BattleLogD,
		BattleLogA,
		Inbox,
		Achievement,
		Task,
		EmpireAwardsDetail,
		EmpireTask,
		EmpireTaskHelp,
		ChallengeLog,
		ChallengeLogSingle,
		EmpireTeck,
		EmpireShop
	}

	/// <summary>
	/// Cast to int and used as an index into m_TabGroups, so the inspector array must list the
	/// groups in this order.
	/// </summary>
	public enum TabGroup
	{
		Rank,
		Joined,
		NoEmpire,
		Mail,
		Achievement
	}

	/// <summary>
	/// Each member is a distinct bit, so buttons combine bitwise; for example Visit | View is 0x5.
	/// </summary>
	[Flags]
	public enum PopupButton
	{
		None = 0x0,
		Visit = 0x1,
		Kick = 0x2,
		View = 0x4,
		Promote = 0x8,
		PromoteGoddess = 0x10,
		Demote = 0x20,
		Invite = 0x40,
		Impeach = 0x80
	}

	/// <summary>
	/// Seconds of real time during which reopening a list page reuses the stored list instead of
	/// sending a new request.
	/// </summary>
	public float m_GetDataInterval = 30f;

	/// <summary>
	/// Minimum seconds between server searches. A search answered from EmpireDataCache ignores this
	/// limit.
	/// </summary>
	public float m_SearchInterval = 10f;

	public CTabGroup[] m_TabGroups;

	public GameObject m_ReturnButton;

	public GameObject m_EmpireDetailsClipRoot;

	public GameObject m_EmpireDetailsUIRoot;

	public GameObject m_TopListUIRoot;

	public GameObject m_TopEmpiresUIRoot;

	public GameObject m_TopAvtieveUIRoot;

	public GameObject m_TopPlayerUIRoot;

	public GameObject m_TopChallengeUIRoot;

	public GameObject m_TopEmpireTeckUIRoot;

	public GameObject EmpireTeckPanelRoot;

	public EmpireTeckCardRoot mEmpireTeckCardRoot;

	public EmpireTeckObjectRoot mEmpireTeckObjectRoot;

	public EmpireShopObjectRoot mEmpireShopObjectRoot;

	public UIGrid m_TopListGrid;

	public UISprite m_EmpireBanner;

	public UILabel m_EmpireName;

	public UILabel m_EmpirePoint;

	public UILabelEx m_EmpireMembers;

	public UILabelEx m_EmpireJoinRequirement;

	public UILabel m_EmpireDescription;

	public UILabel m_JoinButtonText;

	public UISprite m_JoinButtonBackground;

	public UIButtonMessage m_JoinButtonRoot;

	public UILabel m_EmpireLevel;

	public UILabelEx m_EmpireStars;

	public UILabel m_TopEmpireTotalAwardTip;

	public UILabel m_TopPlayerAwardTip;

	public int m_TopPlayerAwardDetailAnnoId;

	/// <summary>
	/// Cards in the shared m_TopListGrid. The top lists, award rows, challenge log and member list
	/// all use this list, so each of those pages clears it before adding cards.
	/// </summary>
	private List<EmpireDetailCardUI> mListTopListCards = new List<EmpireDetailCardUI>();

	public UILabel m_EmpireDetailTip;

	public GameObject m_JoinEmpireRoot;

	public GameObject m_JoinEmpireClipRoot;

	public UIGrid m_JoinEmpireGrid;

	/// <summary>
	/// Also holds invite-player cards, because the invite page reuses m_JoinEmpireGrid.
	/// </summary>
	private List<EmpireDetailCardUI> mListJoinEmpireCards = new List<EmpireDetailCardUI>();

	public GameObject m_CreateEmpireUIRoot;

	public UILabel m_CreateRequirement;

	public UIInput m_CreateEmpireName;

	public UIInput m_CreateEmpireDescription;

	public UISprite m_CreateEmpireSelectedBanner;

	public UILabel m_CreateEmpireRequirement;

	public GameObject m_EditEmpireUIRoot;

	public UILabel m_EditRequirement;

	public UILabel m_EditEmpireName;

	public UIInput m_EditEmpireDescription;

	public UISprite m_EditEmpireSelectedBanner;

	public UILabel m_EditEmpireStars;

	public UILabel m_EditEmpireMembers;

	public UILabel m_EditEmpireLevel;

	public UISprite m_EditBtnEmpireLevelup;

	public GameObject m_SearchEmpiresRoot;

	public GameObject m_SearchEmpiresClipRoot;

	public UIInput m_InputSearchEmpiresName;

	public UIGrid m_SearchEmpiresGrid;

	/// <summary>
	/// Cleared only by FillPageSearchEmpires, so earlier results stay in the grid until the next
	/// search fills it.
	/// </summary>
	private List<EmpireDetailCardUI> mListSearchEmpireCards = new List<EmpireDetailCardUI>();

	public GameObject m_SelectEmpireBannerRoot;

	public GameObject m_BattleLogRoot;

	public GameObject m_BattleLogClipRoot;

	public UIGrid m_BattleLogGrid;

	public UILabel m_BattleLogTip;

	public UILabel m_AchievementRewardTip;

	public UILabel m_DailyTaskRewardTip;

	public GameObject m_AchievementRewardTipBg;

	public GameObject m_DailyTaskRewardTipBg;

	public GameObject m_PopupPanelRoot;

	public EmpirePopupUI m_PopupUI;

	public EmpireJoinCardUI m_EmpireJoinCardPrefab;

	public EmpireMemberCardUI m_EmpireMemberCardPrefab;

	public EmpireTopCardUI m_EmpireTopCardPrefab;

	public UILabel m_EmpireTopTime;

	public PlayerTopCardUI m_PlayerTopCardPrefab;

	public UILabel m_PlayerTopTime;

	public EmpireChallengeCard m_EmpireChallengeCardPrefab;

	public ChallengeLogCardUI m_ChallengeLogCardPrefab;

	public BattleLogCardUI m_BattleLogCardPrefab;

	public InboxInviteCardUI m_InboxInviteCardPrefab;

	public InboxSysGiftCardUI m_InboxSysGiftCardPrefab;

	public AchievementCardUI m_AchievementCardPrefab;

	public TaskCardUI m_TaskCardPrefab;

	public InvitePlayerCardUI m_InvitePlayerCardPrefab;

	public EmpireAwardDetailCardUI m_EmpireAwardDetailTitleCardPrefab;

	public EmpireAwardDetailCardUI m_EmpireAwardDetailCardPrefab;

	public GameObject m_BattleLogTips;

	public UILabel m_BattleLogTipNum;

	public GameObject m_MailTips;

	public UILabel m_MailTipNum;

	/// <summary>
	/// Shared by the battle log, inbox, achievement and task pages in m_BattleLogGrid. The list is
	/// typed as InboxCardUI, so each card type added here must derive from it.
	/// </summary>
	private List<InboxCardUI> mListBattleLogCards = new List<InboxCardUI>();

	public CEmpireTaskParams m_EmpireTaskParams;

	public UILabelEx lblChallengeLeftTimes;

	public UILabelEx lblChallengeSingleLeftTimes;

	public GameObject m_ForceObject;

	public UISprite m_ForceID;

	public UILabelEx m_ForceNum;

	public UILabelEx m_ForceName;

	public UILabelEx m_DonateNum;

	public ShareLogUI shareLogUI;

	private static EmpireAndRankUI _instance;

	/// <summary>
	/// Index of the active tab group, set only by Init(TabGroup). The other Init overloads leave it
	/// as it was, so tab names are still mapped with the last group chosen.
	/// </summary>
	private int mTabGroup;

	private Page mCurrPage;

	/// <summary>
	/// Page the return button goes back to. SwitchPage sets it only when it is given a non-Empty
	/// lastPage.
	/// </summary>
	private Page mLastPage;

	/// <summary>
	/// Position in the join-requirement list that the previous and next buttons cycle through.
	/// ConvertJoinEmpireRequirement turns it into the id sent to the server.
	/// </summary>
	private int mCurrRequirement;

	/// <summary>
	/// The empire shown on the detail page. The callers fill its banner, name and id before
	/// switching, so the header can be drawn before the members arrive.
	/// </summary>
	private GuildInfoData mEmpireData = new GuildInfoData();

	/// <summary>
	/// Achievements completed while the page is open. InitPageAchievement resets it and
	/// AchievementCompletes raises it.
	/// </summary>
	private int mCompleteCount;

	/// <summary>
	/// Deferred card creation still adding cards beyond the first few. It is stopped on every page
	/// switch and on close, so it cannot keep filling a grid that another page now uses.
	/// </summary>
	private DeferredCardsCreator.IProcess mDCCProcessEmpire;

	/// <summary>
	/// These request timestamps use Time.realtimeSinceStartup. Awake sets each one to minus its
	/// interval so that the first request after creation always goes out.
	/// </summary>
	private float mLastTimeGetInvitePlayer;

	private float mLastTimeGetJoinEmpire;

	private float mLastTimeGetTopEmpires;

	private float mLastTimeGetTopActieves;

	private float mLastTimeGetTopPlayers;

	private float mLastTimeGetTopChallenge;

	private float mLastTimeGetChallengeLog;

	private float mLastTimeGetChallengeLogSingle;

	private float mLastTimeSearch;

	private float mLastTimeGetEmpireDetail;

	/// <summary>
	/// Set by FillPageTopPlayers and FillPageTopChallenge and read by cards through isSelfInRank.
	/// </summary>
	private bool mIsSelfInRank;

	/// <summary>
	/// Returns null while TutWidgetReference.sInstance is missing. Otherwise it builds the window
	/// from "EmpireAndRankUIRoot" the first time it is needed.
	/// </summary>
	public static EmpireAndRankUI instance
	{
		get
		{
			if (_instance == null)
			{
				if (TutWidgetReference.sInstance == null)
				{
					return null;
				}
				if (_instance == null)
				{
					_instance = CocUIUtility.CreateUI<EmpireAndRankUI>("EmpireAndRankUIRoot");
				}
			}
			return _instance;
		}
	}

	public EmpireAndRankUI()
			{
	}

	/// <summary>
	/// An unknown tab name maps to Empty, and the &amp;&amp; then skips Switch entirely. When
	/// Switch returns false because the tab is already selected, the page is not reloaded.
	/// </summary>
	private void OnTabClick(GameObject tab)
	{
		int index;
		Page page;
		TabName2IndexAndPage(tab.name, out index, out page);
		if (page != 0 && m_TabGroups[mTabGroup].Switch(index))
		{
			SwitchPage(page, Page.Empty);
		}
	}

	private void OnCloseClick()
	{
		Close();
	}

	/// <summary>
	/// From the invite page this goes back to editing, passing the banner sprite name as "ES" plus
	/// the id, and keeps MyEmpire as the next return target. Otherwise it goes to mLastPage and
	/// clears it. Passing Empty as lastPage hides the return button, so a second press does
	/// nothing.
	/// </summary>
	private void OnReturnClick()
	{
		if (CurrentPage == Page.InvitePlayer)
		{
			SwitchPage(Page.EditEmpire, Page.MyEmpire, "ES" + mEmpireData.BannerId.ToString());
			mLastPage = Page.MyEmpire;
		}
		else if (mLastPage != 0)
		{
			SwitchPage(mLastPage, Page.Empty);
			mLastPage = Page.Empty;
		}
	}

	/// <summary>
	/// Remembers the create or edit page as mLastPage, so the banner picker can return to it.
	/// </summary>
	private void OnBannerBrowseClick()
	{
		if (mCurrPage == Page.CreateEmpire || mCurrPage == Page.EditEmpire)
		{
			SwitchPage(Page.BannerSelection, mCurrPage);
		}
	}

	/// <summary>
	/// The sprite name of the clicked banner travels as extra to InitPageCreateEmpire or
	/// InitPageEditEmpire, which show it as the selected banner.
	/// </summary>
	private void OnBannerClick(GameObject banner)
	{
		if (mCurrPage == Page.BannerSelection)
		{
			UISprite component = banner.GetComponent<UISprite>();
			SwitchPage(mLastPage, Page.Empty, component.spriteName);
		}
	}

	/// <summary>
	/// Wraps below zero to the last entry; with five requirements, pressing previous at 0 goes to
	/// 4. Any page other than CreateEmpire updates the edit label.
	/// </summary>
	private void OnPreviousReqClick()
	{
		mCurrRequirement--;
		if (mCurrRequirement < 0)
		{
			mCurrRequirement = CocUIUtility.GetJoinEmpireRequirementCount() - 1;
		}
		if (mCurrPage == Page.CreateEmpire)
		{
			m_CreateRequirement.text = CocUIUtility.ConvertJoinEmpireRequirementText(CocUIUtility.ConvertJoinEmpireRequirement(mCurrRequirement));
		}
		else
		{
			m_EditRequirement.text = CocUIUtility.ConvertJoinEmpireRequirementText(CocUIUtility.ConvertJoinEmpireRequirement(mCurrRequirement));
		}
	}

	/// <summary>
	/// Wraps past the end back to 0; with five requirements, pressing next at 4 gives 0.
	/// </summary>
	private void OnNextReqClick()
	{
		mCurrRequirement++;
		if (mCurrRequirement >= CocUIUtility.GetJoinEmpireRequirementCount())
		{
			mCurrRequirement = 0;
		}
		if (mCurrPage == Page.CreateEmpire)
		{
			m_CreateRequirement.text = CocUIUtility.ConvertJoinEmpireRequirementText(CocUIUtility.ConvertJoinEmpireRequirement(mCurrRequirement));
		}
		else
		{
			m_EditRequirement.text = CocUIUtility.ConvertJoinEmpireRequirementText(CocUIUtility.ConvertJoinEmpireRequirement(mCurrRequirement));
		}
	}

	/// <summary>
	/// Creating an empire passes through four checks in order: a non-empty name, the join cooldown,
	/// 50000 gold, and the banned-word check.
	/// </summary>
	private void OnCreateEmpireClick()
	{
		if (m_CreateEmpireName.text.Length > 0)
		{
			if (mCurrPage == Page.CreateEmpire)
			{
				// Cooldown left equals the interval minus the seconds since the player left an
				// empire. With an interval of 3600 and a departure 1000 seconds ago, num is 2600,
				// so a tip appears and nothing is created.
				int num = GameSettingAssets.Instance.m_JoinEmpireInterval - (int)(EFGlobal.ServerTimeStamp - XCPlayerManager.instance.Player.GuildInfo.LeftTime);
				if (num > 0)
				{
					EFGlobal.instance.popupTips.PushTipDefault(string.Format(COCLocalization.L.MSG_JOINEMPIREWAIT, EFUtility.ConvertToString(num)));
					return;
				}
				// Passes -50000 as the amount to check. When the gold is short, EventCreateEmpire
				// is registered as the gem exchange delegate, and after converting gems it calls
				// this method again.
				if (EFCamera.instance.buildSceneManager.HasEnoughResource(Resource.RESOURCE_Gold, -50000))
				{
					// A non-empty result opens a dialog naming the banned text. Its answer goes to
					// CheckBanStringHandle, so confirming still creates the empire.
					string banString = EFGlobal.instance.FindBanString(m_CreateEmpireName.text);
					if (banString != string.Empty)
					{
						EFGlobal.instance.dialogUI.InitComplex(CheckBanStringHandle, string.Format(COCLocalization.L.WM_BANUSERNAME, banString));
					}
					else
					{
						CheckBanStringHandle(true);
					}
				}
				else
				{
					EFCamera.instance.buildSceneManager.gemExchangeResDelegate = EventCreateEmpire;
				}
			}
		}
		else
		{
			EFGlobal.instance.popupTips.PushTip(COCLocalization.L.SCM_INPUTNAME);
		}
	}

	/// <summary>
	/// Takes the 50000 gold locally before sending the create request, then closes at once without
	/// waiting for a reply. The banner id is the sprite name after its two-character prefix, so
	/// "ES7" gives 7.
	/// </summary>
	private void CheckBanStringHandle(bool ret)
	{
		if (ret)
		{
			EFCamera.instance.buildSceneManager.ChangeResource(Resource.RESOURCE_Gold, -50000, 32);
			XCGuildManager.instance.CreateGuild(EFGlobal.instance.CheckBanString(m_CreateEmpireName.text), EFGlobal.instance.CheckBanString(m_CreateEmpireDescription.text), Convert.ToInt32(m_CreateEmpireSelectedBanner.spriteName.Substring(2)), CocUIUtility.ConvertJoinEmpireRequirement(mCurrRequirement));
			OnCloseClick();
		}
	}

	/// <summary>
	/// Only offered on the edit page. The confirmed result goes to OnDismissDialogResult.
	/// </summary>
	private void OnDismissEmpireClick()
	{
		if (mCurrPage == Page.EditEmpire)
		{
			EFGlobal.instance.dialogUI.InitComplex(OnDismissDialogResult, COCLocalization.L.IET_DISMISS_MSG);
		}
	}

	/// <summary>
	/// Sends the filtered description, the requirement id and the banner id parsed from the sprite
	/// name, then closes without waiting for a reply.
	/// </summary>
	private void OnSaveEmpireClick()
	{
		if (mCurrPage == Page.EditEmpire)
		{
			XCGuildManager.instance.SetGuildInfo(EFGlobal.instance.CheckBanString(m_EditEmpireDescription.text), CocUIUtility.ConvertJoinEmpireRequirement(mCurrRequirement), Convert.ToInt32(m_EditEmpireSelectedBanner.spriteName.Substring(2)));
			OnCloseClick();
		}
	}

	/// <summary>
	/// Dismissing goes through LeaveGuild. The cached detail of the player's own empire is removed
	/// so that a later view requests it again.
	/// </summary>
	private void OnDismissDialogResult(bool r)
	{
		if (r && mCurrPage == Page.EditEmpire)
		{
			XCGuildManager.instance.LeaveGuild();
			EmpireDataCache.RemoveGuildDetailData(XCPlayerManager.instance.Player.GuildInfo.GuildID);
			OnCloseClick();
		}
	}

	/// <summary>
	/// A cached search result fills the page at once. Otherwise a server search goes out only if
	/// m_SearchInterval has passed; with 10 seconds and a last search at 100, a click at 105 is
	/// dropped silently. The server reply arrives as GuildOperate.SearchGuild.
	/// </summary>
	private void OnSearchClick()
	{
		if (mCurrPage == Page.SearchEmpires)
		{
			List<GuildJoinData> list = EmpireDataCache.SearchData(m_InputSearchEmpiresName.text);
			if (list != null)
			{
				XCPlayerManager.instance.guildSearch = list;
				FillPageSearchEmpires();
			}
			else
			{
				float realtimeSinceStartup = Time.realtimeSinceStartup;
				if (realtimeSinceStartup - mLastTimeSearch >= m_SearchInterval)
				{
					mLastTimeSearch = realtimeSinceStartup;
					XCGuildManager.instance.SearchGuild(m_InputSearchEmpiresName.text, 10);
				}
			}
		}
	}

	/// <summary>
	/// Only reachable from the top-empires list. Setting it as lastPage lets the return button go
	/// back there.
	/// </summary>
	private void OnAwardsClick(GameObject a)
	{
		if (mCurrPage == Page.TopEmpires)
		{
			SwitchPage(Page.EmpireAwardsDetail, mCurrPage);
		}
	}

	/// <summary>
	/// Each OnViewEmpireDetail overload acts only on the pages that show its card type. It copies
	/// id, name and banner into mEmpireData, which InitPageEmpireDetail reads. The data passed as
	/// extra is ignored by the EmpireDetail branch of SwitchPage.
	/// </summary>
	private void OnViewEmpireDetail(GuildRankData data)
	{
		if (mCurrPage == Page.TopEmpires || mCurrPage == Page.TopEmpiresActieve)
		{
			mEmpireData.BannerId = data.BannerId;
			mEmpireData.GuildName = data.GuildName;
			mEmpireData.GuildID = data.GuildID;
			SwitchPage(Page.EmpireDetail, mCurrPage, data);
		}
	}

	private void OnViewEmpireDetail(GuildJoinData data)
	{
		if (mCurrPage == Page.JoinEmpire || mCurrPage == Page.SearchEmpires)
		{
			mEmpireData.BannerId = data.BannerId;
			mEmpireData.GuildName = data.GuildName;
			mEmpireData.GuildID = data.GuildID;
			SwitchPage(Page.EmpireDetail, mCurrPage, data);
		}
	}

	private void OnViewEmpireDetail(GuildInfoData data)
	{
		if (mCurrPage == Page.TopPlayers || mCurrPage == Page.BattleLogD || mCurrPage == Page.BattleLogA || mCurrPage == Page.Inbox || mCurrPage == Page.TopChallenge)
		{
			mEmpireData.BannerId = data.BannerId;
			mEmpireData.GuildName = data.GuildName;
			mEmpireData.GuildID = data.GuildID;
			SwitchPage(Page.EmpireDetail, mCurrPage, data);
		}
	}

	/// <summary>
	/// Each OnShowPopup overload opens the shared popup only on the pages that list that kind of
	/// entry, so a click from a card left over from another page does nothing.
	/// </summary>
	private void OnShowPopup(GuildMemberDetailData data)
	{
		if (mCurrPage == Page.EmpireDetail || mCurrPage == Page.MyEmpire)
		{
			m_PopupUI.Init(data, mEmpireData);
		}
	}

	private void OnShowPopup(PlayerRankData data)
	{
		if (mCurrPage == Page.TopPlayers)
		{
			m_PopupUI.Init(data);
		}
	}

	private void OnShowPopup(Record.Player data)
	{
		if (mCurrPage == Page.BattleLogD || mCurrPage == Page.BattleLogA)
		{
			m_PopupUI.Init(data);
		}
	}

	private void OnShowPopup(EFMailData.Invite data)
	{
		if (mCurrPage == Page.Inbox)
		{
			m_PopupUI.Init(data);
		}
	}

	private void OnShowPopup(InvitePlayerData data)
	{
		if (mCurrPage == Page.InvitePlayer)
		{
			m_PopupUI.Init(data);
		}
	}

	private void OnShowPopup(ChallengeRankData data)
	{
		if (mCurrPage == Page.TopChallenge)
		{
			m_PopupUI.Init(data);
		}
	}

	/// <summary>
	/// Applies the same cooldown as creating an empire. It then sends the join, evicts the cached
	/// detail of that empire so it is fetched fresh next time, and closes without waiting.
	/// </summary>
	private void OnJoinClick()
	{
		if (mCurrPage == Page.EmpireDetail)
		{
			int num = GameSettingAssets.Instance.m_JoinEmpireInterval - (int)(EFGlobal.ServerTimeStamp - XCPlayerManager.instance.Player.GuildInfo.LeftTime);
			if (num > 0)
			{
				EFGlobal.instance.popupTips.PushTipDefault(string.Format(COCLocalization.L.MSG_JOINEMPIREWAIT, EFUtility.ConvertToString(num)));
				return;
			}
			XCGuildManager.instance.JoinGuild(mEmpireData.GuildID);
			EmpireDataCache.RemoveGuildDetailData(mEmpireData.GuildID);
			OnCloseClick();
		}
	}

	/// <summary>
	/// The edit page receives the current banner as an "ES" sprite name, so it opens showing that
	/// banner.
	/// </summary>
	private void OnEditClick()
	{
		if (mCurrPage == Page.MyEmpire)
		{
			SwitchPage(Page.EditEmpire, mCurrPage, "ES" + mEmpireData.BannerId.ToString());
		}
	}

	/// <summary>
	/// The confirmation text includes the rejoin interval, because leaving starts the cooldown that
	/// OnJoinClick and OnCreateEmpireClick check.
	/// </summary>
	private void OnLeaveClick()
	{
		if (mCurrPage == Page.MyEmpire)
		{
			EFGlobal.instance.dialogUI.InitComplex(OnLeaveConfirm, string.Format(COCLocalization.L.IET_LEAVE_MSG, EFUtility.ConvertToString(GameSettingAssets.Instance.m_JoinEmpireInterval)));
		}
	}

	/// <summary>
	/// The page is checked again here because the dialog answers later and the page may have
	/// changed in between.
	/// </summary>
	private void OnLeaveConfirm(bool r)
	{
		if (mCurrPage == Page.MyEmpire && r)
		{
			EmpireDataCache.RemoveGuildDetailData(XCPlayerManager.instance.Player.GuildInfo.GuildID);
			XCGuildManager.instance.LeaveGuild();
			OnCloseClick();
		}
	}

	/// <summary>
	/// Only the popup panel is hidden; the current page and its cards stay as they are.
	/// </summary>
	private void HidePopup()
	{
		m_PopupPanelRoot.SetActive(false);
	}

	/// <summary>
	/// Compares the empire's stars with the level-up cost. With a cost of 100 and 60 stars, the
	/// dialog reports 40 missing; with enough stars, the star prompt runs CConfirmLevelUp.
	/// </summary>
	private void OnLevelupClick()
	{
		if (mCurrPage == Page.EditEmpire)
		{
			GuildDetailData guildDetail = XCPlayerManager.instance.guildDetail;
			if (guildDetail.Stars >= EvtEmpireLevelup.LevelupPep)
			{
				BrareVioManager.instance.gemPrompUI.ConfirmUseStar(new CConfirmLevelUp(), string.Format(COCLocalization.L.IET_DLG_LEVELUP, EvtEmpireLevelup.LevelupPep));
			}
			else
			{
				EFGlobal.instance.dialogUI.InitSimple(string.Format(COCLocalization.L.IET_DLG_LEVELUP_NEEDSTAR, EvtEmpireLevelup.LevelupPep - guildDetail.Stars));
			}
		}
	}

	/// <summary>
	/// Shows the announcement whose id is set in the inspector, from either the top-players page or
	/// the single-player challenge log.
	/// </summary>
	private void OnPlayerAwardDetailClick(GameObject a)
	{
		if (mCurrPage == Page.TopPlayers || mCurrPage == Page.ChallengeLogSingle)
		{
			AnnounceLog.instance.Display(m_TopPlayerAwardDetailAnnoId);
		}
	}

	private void OnHelpClick()
	{
		HelpLog.Init(HelpLog.HelpType.Strategy);
	}

	/// <summary>
	/// Opens the help view of the empire task page and keeps the task page as the return target.
	/// </summary>
	private void OnEmpireTaskHelpClick()
	{
		if (mCurrPage == Page.EmpireTask)
		{
			SwitchPage(Page.EmpireTaskHelp, mCurrPage);
		}
	}

	/// <summary>
	/// Shared by the challenge ranking page and both challenge log pages.
	/// </summary>
	private void OnPlayerChallengeRuleClick()
	{
		if (mCurrPage == Page.TopChallenge || mCurrPage == Page.ChallengeLog || mCurrPage == Page.ChallengeLogSingle)
		{
			HelpLog.Init(HelpLog.HelpType.Challenge, true);
		}
	}

	/// <summary>
	/// Keeps the challenge ranking as the return target, so the log's return button goes back
	/// there.
	/// </summary>
	private void OnPlayerChallengeLogClick()
	{
		if (mCurrPage == Page.TopChallenge)
		{
			SwitchPage(Page.ChallengeLog, mCurrPage);
		}
	}

	/// <summary>
	/// Reached from the top-players page, which becomes the return target.
	/// </summary>
	private void OnPlayerChallengeLogSingleClick()
	{
		if (mCurrPage == Page.TopPlayers)
		{
			SwitchPage(Page.ChallengeLogSingle, mCurrPage);
		}
	}

	/// <summary>
	/// Returns without doing anything when page equals lastPage. A non-Empty lastPage is stored and
	/// shows the return button. Empty hides the button but leaves mLastPage as it was.
	/// </summary>
	private void SwitchPage(Page page, Page lastPage, object extra = null)
	{
		if (page == lastPage)
		{
			return;
		}
		if (lastPage != 0)
		{
			mLastPage = lastPage;
			m_ReturnButton.SetActive(true);
		}
		else
		{
			m_ReturnButton.SetActive(false);
		}
		// mCurrPage must be set before the Init call, because InitPageBattleLog reads it to pick
		// attack or defence, and the FillPage guards compare against it.
		mCurrPage = page;
		if (mDCCProcessEmpire != null)
		{
			mDCCProcessEmpire.Stop();
			mDCCProcessEmpire = null;
		}
		switch (page)
		{
		case Page.TopEmpires:
			InitPageTopEmpires();
			break;
		case Page.TopEmpiresActieve:
			InitPageTopActive();
			break;
		case Page.TopPlayers:
			InitPageTopPlayers();
			break;
		case Page.TopChallenge:
			InitPageTopChallenge();
			break;
		case Page.JoinEmpire:
			InitPageJoinEmpire();
			break;
		// Only the create and edit pages use extra, and only as a string. Any other value becomes
		// null, which selects the default "ES0" banner.
		case Page.CreateEmpire:
			InitPageCreateEmpire(extra as string);
			break;
		case Page.SearchEmpires:
			InitPageSearchEmpires();
			break;
		case Page.MyEmpire:
			InitPageMyEmpire();
			break;
		case Page.EmpireDetail:
			InitPageEmpireDetail();
			break;
		case Page.InvitePlayer:
			InitPageInvitePlayer();
			break;
		case Page.EditEmpire:
			InitPageEditEmpire(extra as string);
			break;
		case Page.BannerSelection:
			InitPageBannerSelection();
			break;
		case Page.BattleLogD:
		case Page.BattleLogA:
			InitPageBattleLog();
			break;
		case Page.Inbox:
			InitPageInbox();
			break;
		case Page.Achievement:
			InitPageAchievement();
			break;
		case Page.Task:
			InitPageTask();
			break;
		case Page.EmpireAwardsDetail:
			InitPageEmpiresAwardsDetail();
			break;
		case Page.EmpireTask:
			InitPageEmpireTask(true);
			break;
		case Page.EmpireTaskHelp:
			InitPageEmpireTask(false);
			break;
		case Page.ChallengeLog:
			InitChallengeLog();
			break;
		case Page.ChallengeLogSingle:
			InitChallengeLogSingle();
			break;
		case Page.EmpireTeck:
			InitEmpireTeck();
			break;
		case Page.EmpireShop:
			InitEmpireShop();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Hides every page root. The top-list sub-roots are not touched here, so each ranking page
	/// sets all of them itself.
	/// </summary>
	private void CloseAll()
	{
		m_EmpireDetailsClipRoot.SetActive(false);
		m_JoinEmpireRoot.SetActive(false);
		m_JoinEmpireClipRoot.SetActive(false);
		m_CreateEmpireUIRoot.SetActive(false);
		m_EditEmpireUIRoot.SetActive(false);
		m_SearchEmpiresRoot.SetActive(false);
		m_SearchEmpiresClipRoot.SetActive(false);
		m_SelectEmpireBannerRoot.SetActive(false);
		m_PopupPanelRoot.SetActive(false);
		m_BattleLogRoot.SetActive(false);
		m_BattleLogClipRoot.SetActive(false);
		EmpireTeckPanelRoot.SetActive(false);
		m_TopEmpireTeckUIRoot.SetActive(false);
		m_EmpireTaskParams.m_EmpireTaskRoot.SetActive(false);
		mEmpireShopObjectRoot.gameObject.SetActive(false);
	}

	/// <summary>
	/// With a 30-second interval and a last fetch at 100 s, opening at 120 s rebuilds from the
	/// stored ranking, while opening at 131 s sends GetGuildList and the cards come later through
	/// the callback.
	/// </summary>
	private void InitPageTopEmpires()
	{
		CloseAll();
		m_EmpireDetailsClipRoot.SetActive(true);
		m_EmpireDetailsUIRoot.SetActive(false);
		m_TopListUIRoot.SetActive(true);
		m_TopEmpiresUIRoot.SetActive(true);
		m_TopAvtieveUIRoot.SetActive(false);
		m_TopPlayerUIRoot.SetActive(false);
		m_TopChallengeUIRoot.SetActive(false);
		m_EmpireDetailTip.text = COCLocalization.L.IET_TIP;
		ClearCards(mListTopListCards);
		float realtimeSinceStartup = Time.realtimeSinceStartup;
		if (realtimeSinceStartup - mLastTimeGetTopEmpires >= m_GetDataInterval)
		{
			XCGuildManager.instance.GetGuildList();
			mLastTimeGetTopEmpires = realtimeSinceStartup;
		}
		else
		{
			FillPageTopEmpires();
		}
		// FillPageEmpiresAwardsDetail only updates the award labels here, because it stops before
		// building cards unless the awards page is open. Missing data sends a request instead.
		if (EvtGetTopUnionsAwardsDetail.mTopEmpiresAwardsDetail != null && EvtGetTopUnionsAwardsDetail.mTotalCount >= 0)
		{
			m_TopEmpireTotalAwardTip.text = string.Format(COCLocalization.L.WM_TOPEMPIREREWARD, EvtGetTopUnionsAwardsDetail.mTotalCount);
			FillPageEmpiresAwardsDetail();
		}
		else
		{
			m_TopEmpireTotalAwardTip.text = COCLocalization.L.MSG_WAITING;
			new EvtGetTopUnionsAwardsDetail();
		}
	}

	/// <summary>
	/// Same pattern as InitPageTopEmpires, but for the active-empires ranking with its own
	/// timestamp.
	/// </summary>
	private void InitPageTopActive()
	{
		CloseAll();
		m_EmpireDetailsClipRoot.SetActive(true);
		m_EmpireDetailsUIRoot.SetActive(false);
		m_TopListUIRoot.SetActive(true);
		m_TopEmpiresUIRoot.SetActive(false);
		m_TopAvtieveUIRoot.SetActive(true);
		m_TopPlayerUIRoot.SetActive(false);
		m_TopChallengeUIRoot.SetActive(false);
		m_EmpireDetailTip.text = COCLocalization.L.IET_TIP;
		ClearCards(mListTopListCards);
		float realtimeSinceStartup = Time.realtimeSinceStartup;
		if (realtimeSinceStartup - mLastTimeGetTopActieves >= m_GetDataInterval)
		{
			XCGuildManager.instance.GetActieveList();
			mLastTimeGetTopActieves = realtimeSinceStartup;
		}
		else
		{
			FillPageTopActive();
		}
	}

	/// <summary>
	/// Has no timer. It relies on the award data stored on EvtGetTopUnionsAwardsDetail and requests
	/// that data only while it is missing.
	/// </summary>
	private void InitPageEmpiresAwardsDetail()
	{
		CloseAll();
		m_EmpireDetailsClipRoot.SetActive(true);
		m_EmpireDetailsUIRoot.SetActive(false);
		m_TopListUIRoot.SetActive(true);
		m_TopEmpiresUIRoot.SetActive(true);
		m_TopAvtieveUIRoot.SetActive(false);
		m_TopPlayerUIRoot.SetActive(false);
		m_TopChallengeUIRoot.SetActive(false);
		m_EmpireDetailTip.text = COCLocalization.L.IET_AWARD_TOP_TIP;
		ClearCards(mListTopListCards);
		if (EvtGetTopUnionsAwardsDetail.mTopEmpiresAwardsDetail != null && EvtGetTopUnionsAwardsDetail.mTotalCount >= 0)
		{
			m_TopEmpireTotalAwardTip.text = string.Format(COCLocalization.L.WM_TOPEMPIREREWARD, EvtGetTopUnionsAwardsDetail.mTotalCount);
			FillPageEmpiresAwardsDetail();
		}
		else
		{
			m_TopEmpireTotalAwardTip.text = COCLocalization.L.MSG_WAITING;
			new EvtGetTopUnionsAwardsDetail();
		}
	}

	/// <summary>
	/// A player effect count of zero is treated as not yet loaded and shows the waiting text.
	/// </summary>
	private void InitPageTopPlayers()
	{
		CloseAll();
		m_EmpireDetailsClipRoot.SetActive(true);
		m_EmpireDetailsUIRoot.SetActive(false);
		m_TopListUIRoot.SetActive(true);
		m_TopEmpiresUIRoot.SetActive(false);
		m_TopAvtieveUIRoot.SetActive(false);
		m_TopPlayerUIRoot.SetActive(true);
		m_TopChallengeUIRoot.SetActive(false);
		m_EmpireDetailTip.text = COCLocalization.L.IET_ChallengeTips;
		ClearCards(mListTopListCards);
		float realtimeSinceStartup = Time.realtimeSinceStartup;
		if (realtimeSinceStartup - mLastTimeGetTopPlayers >= m_GetDataInterval)
		{
			XCGuildManager.instance.GetPlayerList();
			mLastTimeGetTopPlayers = realtimeSinceStartup;
		}
		else
		{
			FillPageTopPlayers();
		}
		if (EvtGetTopUnionsAwardsDetail.sEffectPlayerCount == 0)
		{
			m_TopPlayerAwardTip.text = COCLocalization.L.MSG_WAITING;
		}
		else
		{
			m_TopPlayerAwardTip.text = string.Format(COCLocalization.L.WM_TOPPLAYERREWARD, EvtGetTopUnionsAwardsDetail.sEffectPlayerCount);
		}
	}

	/// <summary>
	/// A positive ChallengeGlobalRank setting selects the challenge tip; otherwise the general tip
	/// is shown.
	/// </summary>
	private void InitPageTopChallenge()
	{
		CloseAll();
		m_EmpireDetailsClipRoot.SetActive(true);
		m_EmpireDetailsUIRoot.SetActive(false);
		m_TopListUIRoot.SetActive(true);
		m_TopEmpiresUIRoot.SetActive(false);
		m_TopAvtieveUIRoot.SetActive(false);
		m_TopPlayerUIRoot.SetActive(false);
		m_TopChallengeUIRoot.SetActive(true);
		if (GameSettingAssets.Instance.ChallengeGlobalRank > 0)
		{
			m_EmpireDetailTip.text = COCLocalization.L.IET_ChallengeTips;
		}
		else
		{
			m_EmpireDetailTip.text = COCLocalization.L.IET_TIP;
		}
		ClearCards(mListTopListCards);
		float realtimeSinceStartup = Time.realtimeSinceStartup;
		if (realtimeSinceStartup - mLastTimeGetTopChallenge >= m_GetDataInterval)
		{
			XCGuildManager.instance.GetChallengeList();
			mLastTimeGetTopChallenge = realtimeSinceStartup;
		}
		else
		{
			FillPageTopChallenge();
		}
	}

	/// <summary>
	/// Same throttle as the ranking pages, using the list of empires the player can join.
	/// </summary>
	private void InitPageJoinEmpire()
	{
		CloseAll();
		m_JoinEmpireRoot.SetActive(true);
		m_JoinEmpireClipRoot.SetActive(true);
		ClearCards(mListJoinEmpireCards);
		float realtimeSinceStartup = Time.realtimeSinceStartup;
		if (realtimeSinceStartup - mLastTimeGetJoinEmpire >= m_GetDataInterval)
		{
			XCGuildManager.instance.GetCanJoinGuildList();
			mLastTimeGetJoinEmpire = realtimeSinceStartup;
		}
		else
		{
			FillPageJoinEmpire();
		}
	}

	/// <summary>
	/// mCurrRequirement is not reset here, so the label shows whatever requirement was last cycled
	/// to. A null banner falls back to "ES0".
	/// </summary>
	private void InitPageCreateEmpire(string banner)
	{
		CloseAll();
		m_CreateEmpireUIRoot.SetActive(true);
		m_CreateEmpireRequirement.text = string.Format(COCLocalization.L.IET_CREATEEMPIRE, "50000");
		m_CreateRequirement.text = CocUIUtility.ConvertJoinEmpireRequirementText(CocUIUtility.ConvertJoinEmpireRequirement(mCurrRequirement));
		m_CreateEmpireSelectedBanner.spriteName = ((banner != null) ? banner : "ES0");
		m_CreateEmpireSelectedBanner.MakePixelPerfect();
	}

	/// <summary>
	/// mCurrRequirement is set from the empire's current requirement through the inverse
	/// conversion, so previous and next start from the saved value. The level-up button is orange
	/// when stars are below the cost and green otherwise.
	/// </summary>
	private void InitPageEditEmpire(string banner)
	{
		CloseAll();
		m_EditEmpireUIRoot.SetActive(true);
		m_CreateEmpireUIRoot.SetActive(false);
		m_EditEmpireUIRoot.SetActive(true);
		GuildInfoData guildInfo = XCPlayerManager.instance.Player.GuildInfo;
		m_EditEmpireName.text = guildInfo.GuildName;
		m_EditEmpireDescription.text = guildInfo.Description;
		mCurrRequirement = CocUIUtility.ConvertJoinEmpireRequirementInv(guildInfo.RequirementId);
		m_EditRequirement.text = CocUIUtility.ConvertJoinEmpireRequirementText(CocUIUtility.ConvertJoinEmpireRequirement(mCurrRequirement));
		m_EditEmpireSelectedBanner.spriteName = ((banner != null) ? banner : "ES0");
		m_EditEmpireSelectedBanner.MakePixelPerfect();
		GuildDetailData guildDetail = XCPlayerManager.instance.guildDetail;
		m_EditEmpireStars.text = guildDetail.Stars.ToString();
		m_EditEmpireMembers.text = guildDetail.guildMemberDetail.Count + "/" + guildDetail.MaxCount;
		m_EditEmpireLevel.text = guildDetail.Level.ToString();
		m_EditBtnEmpireLevelup.spriteName = ((guildDetail.Stars < EvtEmpireLevelup.LevelupPep) ? "V2_BtnOrange" : "V2_BtnGreen");
		m_EditBtnEmpireLevelup.MakePixelPerfect();
	}

	/// <summary>
	/// Only shows the search roots. No request goes out until OnSearchClick.
	/// </summary>
	private void InitPageSearchEmpires()
	{
		CloseAll();
		m_SearchEmpiresRoot.SetActive(true);
		m_SearchEmpiresClipRoot.SetActive(true);
	}

	/// <summary>
	/// Loads the player's own empire into mEmpireData and reuses the detail page.
	/// FillPageEmpireDetail then recognises the empire by its id.
	/// </summary>
	private void InitPageMyEmpire()
	{
		GuildInfoData guildInfo = XCPlayerManager.instance.Player.GuildInfo;
		mEmpireData.BannerId = guildInfo.BannerId;
		mEmpireData.GuildName = guildInfo.GuildName;
		mEmpireData.GuildID = guildInfo.GuildID;
		InitPageEmpireDetail();
	}

	/// <summary>
	/// Clears every label and hides the join button first, so values from a previous empire never
	/// show while the new data loads.
	/// </summary>
	private void InitPageEmpireDetail()
	{
		CloseAll();
		m_EmpireDetailsClipRoot.SetActive(true);
		m_EmpireDetailsUIRoot.SetActive(true);
		m_TopListUIRoot.SetActive(false);
		m_EmpireDetailTip.text = COCLocalization.L.IET_TIP + "\n" + COCLocalization.L.IET_DETAILTIP;
		m_EmpireBanner.spriteName = "ES" + mEmpireData.BannerId;
		m_EmpireBanner.MakePixelPerfect();
		m_EmpireName.text = mEmpireData.GuildName;
		m_JoinButtonRoot.gameObject.SetActive(false);
		m_EmpirePoint.text = string.Empty;
		m_EmpireMembers.text = string.Empty;
		m_EmpireJoinRequirement.text = string.Empty;
		m_EmpireDescription.text = string.Empty;
		m_EmpireLevel.text = string.Empty;
		m_EmpireStars.text = string.Empty;
		ClearCards(mListTopListCards);
		UpdateEmpireTaskClaimableTip();
		float realtimeSinceStartup = Time.realtimeSinceStartup;
		// The timer is shared by all empires. Inside the interval, a cached detail is copied into
		// guildDetail and shown without caching again; without a cached detail, a request goes out
		// anyway.
		if (realtimeSinceStartup - mLastTimeGetEmpireDetail >= m_GetDataInterval)
		{
			mLastTimeGetEmpireDetail = realtimeSinceStartup;
			XCGuildManager.instance.GetGuildMembers(mEmpireData.GuildID);
		}
		else if (EmpireDataCache.GetDetail(mEmpireData.GuildID, XCPlayerManager.instance.guildDetail))
		{
			Debug.Log(XCPlayerManager.instance.guildDetail.guildMemberDetail[0].NickName);
			FillPageEmpireDetail(false);
		}
		else
		{
			XCGuildManager.instance.GetGuildMembers(mEmpireData.GuildID);
		}
	}

	/// <summary>
	/// Invites are listed only when the player has an empire, Job is at least 2 and RequirementId
	/// is not -3. Otherwise a tip appears over an empty grid.
	/// </summary>
	private void InitPageInvitePlayer()
	{
		CloseAll();
		m_JoinEmpireRoot.SetActive(true);
		m_JoinEmpireClipRoot.SetActive(true);
		ClearCards(mListJoinEmpireCards);
		UpdateEmpireTaskClaimableTip();
		GuildInfoData guildInfo = XCPlayerManager.instance.Player.GuildInfo;
		if (guildInfo.HasGuild && guildInfo.Job >= 2 && guildInfo.RequirementId != -3)
		{
			float realtimeSinceStartup = Time.realtimeSinceStartup;
			if (realtimeSinceStartup - mLastTimeGetInvitePlayer >= m_GetDataInterval)
			{
				XCGuildManager.instance.GetInvitePlayerList(10);
				mLastTimeGetInvitePlayer = realtimeSinceStartup;
			}
			else
			{
				FillPageInvitePlayer();
			}
		}
		else
		{
			EFGlobal.instance.popupTips.PushTipDefault(COCLocalization.L.MSG_CANNOTINVITEPLAYER);
		}
	}

	private void InitPageBannerSelection()
	{
		CloseAll();
		m_SelectEmpireBannerRoot.SetActive(true);
	}

	/// <summary>
	/// Saving the timestamp and hiding the battle-log badge marks the log as seen, while the mail
	/// badge is recounted. The result request answers asynchronously into FillPageBattleLog, and
	/// attack or defence is chosen from the mCurrPage that SwitchPage has just set.
	/// </summary>
	private void InitPageBattleLog()
	{
		CloseAll();
		m_BattleLogRoot.SetActive(true);
		m_BattleLogClipRoot.SetActive(true);
		ClearCards(mListBattleLogCards);
		XCSaveDataManager.instance.SaveTimeStamp(XCSaveDataManager.SAVETIMESTAMP.BattleLog, Convert.ToInt32(EFGlobal.ServerTimeStamp));
		m_BattleLogTips.SetActive(false);
		int num = XCPlayerManager.instance.CheckMailTipsCount();
		if (num > 0)
		{
			m_MailTips.SetActive(true);
			m_MailTipNum.text = num.ToString();
		}
		else
		{
			m_MailTips.SetActive(false);
		}
		m_BattleLogTip.text = COCLocalization.L.MSG_WAITING;
		ResultClass result = ((mCurrPage == Page.BattleLogA) ? ResultClass.Attack : ResultClass.Defend);
		MsgGetResult.GetResult(result, FillPageBattleLog);
	}

	/// <summary>
	/// Mails are already held locally, so the page fills at once. The mail timestamp is then saved,
	/// and only the battle-log badge is recounted.
	/// </summary>
	private void InitPageInbox()
	{
		CloseAll();
		m_BattleLogRoot.SetActive(true);
		m_BattleLogClipRoot.SetActive(true);
		ClearCards(mListBattleLogCards);
		if (XCPlayerManager.instance.mails.Count > 0)
		{
			m_BattleLogTip.text = COCLocalization.L.IET_INBOXTIP;
			FillPageInbox();
		}
		else
		{
			m_BattleLogTip.text = COCLocalization.L.IET_NOMAIL;
		}
		XCSaveDataManager.instance.SaveTimeStamp(XCSaveDataManager.SAVETIMESTAMP.Mail, Convert.ToInt32(EFGlobal.ServerTimeStamp));
		m_BattleLogTips.SetActive(false);
		m_MailTips.SetActive(false);
		int num = XCPlayerManager.instance.CheckBattleLogTipsCount();
		if (num > 0)
		{
			m_BattleLogTips.SetActive(true);
			m_BattleLogTipNum.text = num.ToString();
		}
		else
		{
			m_BattleLogTips.SetActive(false);
		}
	}

	/// <summary>
	/// Refreshes all three reward badges, hides the task popup, and resets the completion count
	/// before the tip and the cards are drawn.
	/// </summary>
	private void InitPageAchievement()
	{
		CloseAll();
		m_BattleLogRoot.SetActive(true);
		m_BattleLogClipRoot.SetActive(true);
		ClearCards(mListBattleLogCards);
		UpdateAchievementClaimableTip();
		UpdateTaskClaimableTip();
		UpdateEmpireTaskClaimableTip();
		BrareVioManager.instance.buildUI.taskPopup.HideForMoment();
		mCompleteCount = 0;
		UpdateAchievementUI();
		FillPageAchievement();
	}

	/// <summary>
	/// The tip is cleared first. FillPageTask is skipped entirely when no task is active.
	/// </summary>
	private void InitPageTask()
	{
		CloseAll();
		m_BattleLogRoot.SetActive(true);
		m_BattleLogClipRoot.SetActive(true);
		ClearCards(mListBattleLogCards);
		UpdateAchievementClaimableTip();
		UpdateTaskClaimableTip();
		UpdateEmpireTaskClaimableTip();
		BrareVioManager.instance.buildUI.taskPopup.HideForMoment();
		m_BattleLogTip.text = string.Empty;
		if (RuntimeTask.ActiveTaskCount > 0)
		{
			FillPageTask();
		}
	}

	/// <summary>
	/// One method serves both the task list and its help view. The task view destroys the cards of
	/// the previous visit from m_CreatedCards before building new ones.
	/// </summary>
	private void InitPageEmpireTask(bool isTaskPage)
	{
		CloseAll();
		m_EmpireTaskParams.m_EmpireTaskRoot.SetActive(true);
		if (isTaskPage)
		{
			m_EmpireTaskParams.m_EmpireTaskHelpRoot.SetActive(false);
			m_EmpireTaskParams.m_EmpireTaskCardGrid.gameObject.SetActive(true);
			for (int i = 0; i < m_EmpireTaskParams.m_CreatedCards.Length; i++)
			{
				if (m_EmpireTaskParams.m_CreatedCards[i] != null)
				{
					UnityEngine.Object.Destroy(m_EmpireTaskParams.m_CreatedCards[i].gameObject);
					m_EmpireTaskParams.m_CreatedCards[i] = null;
				}
			}
			UpdateAchievementClaimableTip();
			UpdateTaskClaimableTip();
			UpdateEmpireTaskClaimableTip();
			// A pending request builds the cards through FillPageEmpireTask when the server
			// answers; otherwise the stored task data is used at once.
			if (EmpireTaskExtraData.Instance.m_NeedRequest)
			{
				new EvtEmpireTaskRequest(FillPageEmpireTask);
			}
			else
			{
				FillPageEmpireTask();
			}
		}
		else
		{
			m_EmpireTaskParams.m_EmpireTaskHelpRoot.SetActive(true);
			m_EmpireTaskParams.m_EmpireTaskCardGrid.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The single-player variant shows the player root and requests the log with true. It keeps a
	/// timestamp separate from InitChallengeLog, and both pages fill through FillPageChallengeLog.
	/// </summary>
	private void InitChallengeLogSingle()
	{
		CloseAll();
		m_EmpireDetailsClipRoot.SetActive(true);
		m_EmpireDetailsUIRoot.SetActive(false);
		m_TopAvtieveUIRoot.SetActive(false);
		m_TopListUIRoot.SetActive(true);
		m_TopEmpiresUIRoot.SetActive(false);
		m_TopPlayerUIRoot.SetActive(true);
		m_TopChallengeUIRoot.SetActive(false);
		m_EmpireDetailTip.text = COCLocalization.L.IET_ChallengeTips;
		ClearCards(mListTopListCards);
		float realtimeSinceStartup = Time.realtimeSinceStartup;
		if (realtimeSinceStartup - mLastTimeGetChallengeLogSingle >= m_GetDataInterval)
		{
			XCGuildManager.instance.GetChallengeLogList(true);
			mLastTimeGetChallengeLogSingle = realtimeSinceStartup;
		}
		else
		{
			FillPageChallengeLog();
		}
	}

	private void InitChallengeLog()
	{
		CloseAll();
		m_EmpireDetailsClipRoot.SetActive(true);
		m_EmpireDetailsUIRoot.SetActive(false);
		m_TopListUIRoot.SetActive(true);
		m_TopEmpiresUIRoot.SetActive(false);
		m_TopAvtieveUIRoot.SetActive(false);
		m_TopPlayerUIRoot.SetActive(false);
		m_TopChallengeUIRoot.SetActive(true);
		m_EmpireDetailTip.text = COCLocalization.L.IET_ChallengeTips;
		ClearCards(mListTopListCards);
		float realtimeSinceStartup = Time.realtimeSinceStartup;
		if (realtimeSinceStartup - mLastTimeGetChallengeLog >= m_GetDataInterval)
		{
			XCGuildManager.instance.GetChallengeLogList(false);
			mLastTimeGetChallengeLog = realtimeSinceStartup;
		}
		else
		{
			FillPageChallengeLog();
		}
	}

	/// <summary>
	/// Always opens with the food tech selected. SetSelectTeck updates both the card list and the
	/// detail panel.
	/// </summary>
	private void InitEmpireTeck()
	{
		CloseAll();
		m_TopEmpireTeckUIRoot.SetActive(true);
		EmpireTeckPanelRoot.SetActive(true);
		mEmpireTeckCardRoot.Init();
		SetSelectTeck(EmpireTeckType.TeckFood);
	}

	private void InitEmpireShop()
	{
		CloseAll();
		mEmpireShopObjectRoot.gameObject.SetActive(true);
	}

	/// <summary>
	/// Routes each finished server operation to its fill method. FillPageJoinEmpire,
	/// FillPageSearchEmpires and FillPageInvitePlayer have no page check and build cards whenever
	/// they are called; the others return when their page is no longer shown.
	/// </summary>
	private void GuildOperateCompleteCallback(GuildOperate opt)
	{
		switch (opt)
		{
		case GuildOperate.GetGuildList:
			FillPageTopEmpires();
			break;
		case GuildOperate.GetActieveList:
			FillPageTopActive();
			break;
		case GuildOperate.GetGuildMemberList:
			FillPageEmpireDetail(true);
			break;
		case GuildOperate.SearchGuild:
			FillPageSearchEmpires();
			break;
		case GuildOperate.GetPlayerList:
			FillPageTopPlayers();
			break;
		case GuildOperate.GetCanJoinGuildList:
			FillPageJoinEmpire();
			break;
		case GuildOperate.GetInvitePlayerList:
			FillPageInvitePlayer();
			break;
		case GuildOperate.GetTopEmpiresAwardsDetail:
			FillPageEmpiresAwardsDetail();
			break;
		case GuildOperate.GetChallengeList:
			FillPageTopChallenge();
			break;
		case GuildOperate.GetChallengeLog:
			FillPageChallengeLog();
			break;
		}
	}

	/// <summary>
	/// Builds the first six cards at once. On reaching index 6 it hands the whole ranking to
	/// DeferredCardsCreator and leaves the loop, so 50 entries give 6 cards now and the rest later.
	/// </summary>
	private void FillPageTopEmpires()
	{
		if (mCurrPage != Page.TopEmpires)
		{
			return;
		}
		List<GuildRankData> guildRank = XCPlayerManager.instance.guildRank;
		Transform transform = m_TopListGrid.transform;
		int count = guildRank.Count;
		UIDraggablePanel component = m_EmpireDetailsClipRoot.GetComponent<UIDraggablePanel>();
		for (int i = 0; i != count; i++)
		{
			GuildRankData data = guildRank[i];
			EmpireTopCardUI empireTopCardUI;
			if (i < 6)
			{
				empireTopCardUI = CocUIUtility.CreateInstance<EmpireTopCardUI>(m_EmpireTopCardPrefab, transform);
				empireTopCardUI.Init(this, data, i, true);
				mListTopListCards.Add(empireTopCardUI);
				continue;
			}
			mDCCProcessEmpire = DeferredCardsCreator.sInstance.SetTopEmpireCards(this, guildRank, m_TopListGrid, transform, m_EmpireTopCardPrefab, component, mListTopListCards);
			break;
		}
		m_TopListGrid.Reposition();
		m_EmpireDetailsClipRoot.GetComponent<UIDraggablePanel>().ResetPosition();
	}

	/// <summary>
	/// Identical to FillPageTopEmpires except that the card's last Init argument is false and it
	/// uses the active-empire ranking.
	/// </summary>
	private void FillPageTopActive()
	{
		if (mCurrPage != Page.TopEmpiresActieve)
		{
			return;
		}
		List<GuildRankData> actieveRank = XCPlayerManager.instance.actieveRank;
		Transform transform = m_TopListGrid.transform;
		int count = actieveRank.Count;
		UIDraggablePanel component = m_EmpireDetailsClipRoot.GetComponent<UIDraggablePanel>();
		for (int i = 0; i != count; i++)
		{
			GuildRankData data = actieveRank[i];
			EmpireTopCardUI empireTopCardUI;
			if (i < 6)
			{
				empireTopCardUI = CocUIUtility.CreateInstance<EmpireTopCardUI>(m_EmpireTopCardPrefab, transform);
				empireTopCardUI.Init(this, data, i, false);
				mListTopListCards.Add(empireTopCardUI);
				continue;
			}
			mDCCProcessEmpire = DeferredCardsCreator.sInstance.SetTopActieveCards(this, actieveRank, m_TopListGrid, transform, m_EmpireTopCardPrefab, component, mListTopListCards);
			break;
		}
		m_TopListGrid.Reposition();
		m_EmpireDetailsClipRoot.GetComponent<UIDraggablePanel>().ResetPosition();
	}

	/// <summary>
	/// Both award labels are updated whenever data exists, but cards are only built on the awards
	/// page. The title card is named "B" and the rows "C01", "C02" and so on, so the sorted
	/// Reposition puts the title first. Sorting is then switched off again for the other pages that
	/// share the grid.
	/// </summary>
	private void FillPageEmpiresAwardsDetail()
	{
		int[] mTopEmpiresAwardsDetail = EvtGetTopUnionsAwardsDetail.mTopEmpiresAwardsDetail;
		int[] mTopEmpiresAwards10pDetail = EvtGetTopUnionsAwardsDetail.mTopEmpiresAwards10pDetail;
		if (mTopEmpiresAwardsDetail == null || EvtGetTopUnionsAwardsDetail.mTotalCount < 0)
		{
			return;
		}
		m_TopEmpireTotalAwardTip.text = string.Format(COCLocalization.L.WM_TOPEMPIREREWARD, EvtGetTopUnionsAwardsDetail.mTotalCount);
		m_TopPlayerAwardTip.text = string.Format(COCLocalization.L.WM_TOPPLAYERREWARD, EvtGetTopUnionsAwardsDetail.sEffectPlayerCount);
		if (mCurrPage != Page.EmpireAwardsDetail)
		{
			return;
		}
		Transform transform = m_TopListGrid.transform;
		EmpireAwardDetailCardUI empireAwardDetailCardUI = CocUIUtility.CreateInstance<EmpireAwardDetailCardUI>(m_EmpireAwardDetailTitleCardPrefab, transform);
		empireAwardDetailCardUI.name = "B";
		mListTopListCards.Add(empireAwardDetailCardUI);
		int rank = 1;
		// Each row covers ten entries: a 30-entry array gives starts 0, 10 and 20, with ranks 1 to
		// 3. Because the loop compares with !=, it relies on the length being a multiple of 10.
		for (int start = 0; start != mTopEmpiresAwardsDetail.Length; start += 10)
		{
			EmpireAwardDetailCardUI empireAwardDetailCardUI2 = CocUIUtility.CreateInstance<EmpireAwardDetailCardUI>(m_EmpireAwardDetailCardPrefab, transform);
			empireAwardDetailCardUI2.Init(mTopEmpiresAwardsDetail, mTopEmpiresAwards10pDetail, start, rank);
			empireAwardDetailCardUI2.name = "C" + rank.ToString("d2");
			mListTopListCards.Add(empireAwardDetailCardUI2);
			rank++;
		}
		m_TopListGrid.sorted = true;
		m_TopListGrid.Reposition();
		m_TopListGrid.sorted = false;
		m_EmpireDetailsClipRoot.GetComponent<UIDraggablePanel>().ResetPosition();
	}

	/// <summary>
	/// The player counts as ranked only with a matching UID and a Rank no higher than
	/// ChallengeSingleRank; only then is the remaining-challenges label shown. The deferred creator
	/// is told to start at index 6.
	/// </summary>
	private void FillPageTopPlayers()
	{
		if (mCurrPage != Page.TopPlayers)
		{
			return;
		}
		List<PlayerRankData> playerRank = XCPlayerManager.instance.playerRank;
		Transform transform = m_TopListGrid.transform;
		int count = playerRank.Count;
		UIDraggablePanel component = m_EmpireDetailsClipRoot.GetComponent<UIDraggablePanel>();
		mIsSelfInRank = false;
		foreach (PlayerRankData item in playerRank)
		{
			if (item.UID == XCPlayerManager.instance.Player.GUID && item.Rank <= GameSettingAssets.Instance.ChallengeSingleRank)
			{
				mIsSelfInRank = true;
				break;
			}
		}
		if (mIsSelfInRank)
		{
			lblChallengeSingleLeftTimes.gameObject.SetActive(true);
			lblChallengeSingleLeftTimes.text = string.Format(COCLocalization.L.IBT_ChallengeLeftTimes, XCPlayerManager.instance.challengeLeftTimes);
		}
		else
		{
			lblChallengeSingleLeftTimes.gameObject.SetActive(false);
		}
		for (int i = 0; i != count; i++)
		{
			PlayerRankData data = playerRank[i];
			PlayerTopCardUI playerTopCardUI;
			if (i < 6)
			{
				playerTopCardUI = CocUIUtility.CreateInstance<PlayerTopCardUI>(m_PlayerTopCardPrefab, transform);
				playerTopCardUI.Init(this, data, i);
				mListTopListCards.Add(playerTopCardUI);
				continue;
			}
			mDCCProcessEmpire = DeferredCardsCreator.sInstance.SetTopPlayerCards(this, playerRank, m_TopListGrid, transform, m_PlayerTopCardPrefab, component, mListTopListCards, 6);
			break;
		}
		m_TopListGrid.Reposition();
		component.ResetPosition();
	}

	/// <summary>
	/// Unlike the player ranking, a matching UID alone counts as ranked here.
	/// </summary>
	private void FillPageTopChallenge()
	{
		if (mCurrPage != Page.TopChallenge)
		{
			return;
		}
		List<ChallengeRankData> challengeRank = XCPlayerManager.instance.challengeRank;
		Transform transform = m_TopListGrid.transform;
		int count = challengeRank.Count;
		UIDraggablePanel component = m_EmpireDetailsClipRoot.GetComponent<UIDraggablePanel>();
		mIsSelfInRank = false;
		foreach (ChallengeRankData item in challengeRank)
		{
			if (item.UID == XCPlayerManager.instance.Player.GUID)
			{
				mIsSelfInRank = true;
				break;
			}
		}
		if (mIsSelfInRank)
		{
			lblChallengeLeftTimes.gameObject.SetActive(true);
			lblChallengeLeftTimes.text = string.Format(COCLocalization.L.IBT_ChallengeLeftTimes, XCPlayerManager.instance.challengeLeftTimes);
		}
		else
		{
			lblChallengeLeftTimes.gameObject.SetActive(false);
		}
		for (int i = 0; i != count; i++)
		{
			ChallengeRankData data = challengeRank[i];
			EmpireChallengeCard empireChallengeCard;
			if (i < 6)
			{
				empireChallengeCard = CocUIUtility.CreateInstance<EmpireChallengeCard>(m_EmpireChallengeCardPrefab, transform);
				empireChallengeCard.Init(this, data, i);
				mListTopListCards.Add(empireChallengeCard);
				continue;
			}
			mDCCProcessEmpire = DeferredCardsCreator.sInstance.SetTopChallengeCards(this, challengeRank, m_TopListGrid, transform, m_EmpireChallengeCardPrefab, component, mListTopListCards, 6);
			break;
		}
		m_TopListGrid.Reposition();
		component.ResetPosition();
	}

	/// <summary>
	/// Builds every log card at once with no deferred creation, and updates the shared
	/// remaining-challenges label.
	/// </summary>
	private void FillPageChallengeLog()
	{
		if (mCurrPage != Page.ChallengeLog && mCurrPage != Page.ChallengeLogSingle)
		{
			return;
		}
		lblChallengeLeftTimes.text = string.Format(COCLocalization.L.IBT_ChallengeLeftTimes, XCPlayerManager.instance.challengeLeftTimes);
		List<ChallengeLogData> challengeLog = XCPlayerManager.instance.challengeLog;
		Transform transform = m_TopListGrid.transform;
		int count = challengeLog.Count;
		UIDraggablePanel component = m_EmpireDetailsClipRoot.GetComponent<UIDraggablePanel>();
		for (int i = 0; i != count; i++)
		{
			ChallengeLogData data = challengeLog[i];
			ChallengeLogCardUI challengeLogCardUI = CocUIUtility.CreateInstance<ChallengeLogCardUI>(m_ChallengeLogCardPrefab, transform);
			challengeLogCardUI.Init(this, data, i);
			mListTopListCards.Add(challengeLogCardUI);
		}
		m_TopListGrid.Reposition();
		component.ResetPosition();
	}

	/// <summary>
	/// Builds every card at once, passing a running index to each card.
	/// </summary>
	private void FillPageJoinEmpire()
	{
		List<GuildJoinData> guildJoin = XCPlayerManager.instance.guildJoin;
		Transform transform = m_JoinEmpireGrid.transform;
		int num = 0;
		foreach (GuildJoinData item in guildJoin)
		{
			EmpireJoinCardUI empireJoinCardUI = CocUIUtility.CreateInstance<EmpireJoinCardUI>(m_EmpireJoinCardPrefab, transform);
			empireJoinCardUI.Init(this, item, num++);
			mListJoinEmpireCards.Add(empireJoinCardUI);
		}
		m_JoinEmpireGrid.Reposition();
		m_JoinEmpireClipRoot.GetComponent<UIDraggablePanel>().ResetPosition();
	}

	/// <summary>
	/// Clears its own list first, because InitPageSearchEmpires leaves old results in place.
	/// </summary>
	private void FillPageSearchEmpires()
	{
		ClearCards(mListSearchEmpireCards);
		List<GuildJoinData> guildSearch = XCPlayerManager.instance.guildSearch;
		Transform transform = m_SearchEmpiresGrid.transform;
		int num = 0;
		foreach (GuildJoinData item in guildSearch)
		{
			EmpireJoinCardUI empireJoinCardUI = CocUIUtility.CreateInstance<EmpireJoinCardUI>(m_EmpireJoinCardPrefab, transform);
			empireJoinCardUI.Init(this, item, num++);
			mListSearchEmpireCards.Add(empireJoinCardUI);
		}
		m_SearchEmpiresGrid.Reposition();
		m_SearchEmpiresClipRoot.GetComponent<UIDraggablePanel>().ResetPosition();
	}

	/// <summary>
	/// cacheData is true only for fresh server data, which is then stored under mEmpireData; a fill
	/// from the cache passes false. num starts at 10 and is passed by ref through each member card,
	/// then handed to the deferred creator, so later cards continue from the value the earlier ones
	/// left.
	/// </summary>
	private void FillPageEmpireDetail(bool cacheData)
	{
		if (mCurrPage != Page.MyEmpire && mCurrPage != Page.EmpireDetail)
		{
			return;
		}
		GuildDetailData guildDetail = XCPlayerManager.instance.guildDetail;
		if (cacheData)
		{
			EmpireDataCache.CacheData(mEmpireData, guildDetail);
		}
		List<GuildMemberDetailData> guildMemberDetail = guildDetail.guildMemberDetail;
		Transform transform = m_TopListGrid.transform;
		int count = guildMemberDetail.Count;
		UIDraggablePanel component = m_EmpireDetailsClipRoot.GetComponent<UIDraggablePanel>();
		int num = 10;
		if (guildDetail.ForceID == EFObjectID.FCID_NONE)
		{
			m_ForceObject.SetActive(false);
		}
		else
		{
			m_ForceObject.SetActive(true);
			m_ForceID.spriteName = EFUtility.GetForceIcon(guildDetail.ForceID);
			m_ForceNum.text = guildDetail.ForceMedalNum.ToString();
			m_ForceName.text = EFUtility.GetForceName(guildDetail.ForceID);
		}
		m_EmpirePoint.text = guildDetail.ReputationPoint.ToString();
		m_EmpireMembers.text = string.Format(COCLocalization.L.IET_MEMBERS, guildDetail.guildMemberDetail.Count.ToString(), guildDetail.MaxCount.ToString());
		m_EmpireJoinRequirement.text = CocUIUtility.ConvertJoinEmpireRequirementText(guildDetail.RequirementId);
		m_EmpireDescription.text = guildDetail.Description;
		m_EmpireStars.text = guildDetail.Stars.ToString();
		m_EmpireLevel.text = guildDetail.Level.ToString();
		GuildInfoData guildInfo = XCPlayerManager.instance.Player.GuildInfo;
		// Viewing the player's own empire switches mCurrPage to MyEmpire even when the page was
		// entered as EmpireDetail, which is what OnEditClick and OnLeaveClick require. Job 3 or 4
		// gets the edit button; any other job gets the leave button. UIButtonMessage calls the
		// handler by its name.
		if (guildInfo.GuildID == mEmpireData.GuildID)
		{
			mCurrPage = Page.MyEmpire;
			guildInfo.Description = guildDetail.Description;
			m_JoinButtonRoot.gameObject.SetActive(true);
			if (guildInfo.Job == 4 || guildInfo.Job == 3)
			{
				m_JoinButtonBackground.spriteName = "V2_BtnGreen";
				m_JoinButtonText.text = COCLocalization.L.IET_EDIT;
				m_JoinButtonRoot.functionName = "OnEditClick";
			}
			else
			{
				m_JoinButtonBackground.spriteName = "V2_BtnOrange";
				m_JoinButtonText.text = COCLocalization.L.IET_LEAVE;
				m_JoinButtonRoot.functionName = "OnLeaveClick";
			}
			// Recounts members with Job 2 and Job 3 from the member list. GoddessCount is reset
			// but not counted here.
			guildDetail.ElderCount = 0;
			guildDetail.PraetorCount = 0;
			guildDetail.GoddessCount = 0;
			foreach (GuildMemberDetailData item in guildMemberDetail)
			{
				if (item.Job == 2)
				{
					guildDetail.ElderCount++;
				}
				else if (item.Job == 3)
				{
					guildDetail.PraetorCount++;
				}
			}
			guildInfo.Level = guildDetail.Level;
			if (XCChatManager.instance != null)
			{
				XCChatManager.instance.m_UnionLevel.text = guildDetail.Level.ToString();
			}
			m_DonateNum.text = XCPlayerManager.instance.Player.GuildInfo.empireDonate.ToString();
		}
		else
		{
			// The join button appears only with no current empire, a requirement of -1 or
			// achievement points strictly above a positive requirement, and a castle level above
			// 0. With a requirement of 500, exactly 500 points is not enough; the button then
			// stays hidden as InitPageEmpireDetail left it.
			if (!guildInfo.HasGuild && (guildDetail.RequirementId == -1 || (guildDetail.RequirementId > 0 && XCPlayerManager.instance.Player.GetAcheivePoint() > guildDetail.RequirementId)) && EFCamera.instance.buildSceneManager.empireCastle.level > 0)
			{
				m_JoinButtonRoot.gameObject.SetActive(true);
				m_JoinButtonBackground.spriteName = "V2_BtnGreen";
				m_JoinButtonText.text = COCLocalization.L.IET_JOIN;
				m_JoinButtonRoot.functionName = "OnJoinClick";
			}
			m_DonateNum.text = "?????";
		}
		for (int i = 0; i != count; i++)
		{
			GuildMemberDetailData data = guildMemberDetail[i];
			EmpireMemberCardUI empireMemberCardUI;
			if (i < 6)
			{
				empireMemberCardUI = CocUIUtility.CreateInstance<EmpireMemberCardUI>(m_EmpireMemberCardPrefab, transform);
				empireMemberCardUI.Init(this, data, i, ref num);
				mListTopListCards.Add(empireMemberCardUI);
				continue;
			}
			mDCCProcessEmpire = DeferredCardsCreator.sInstance.SetEmpireDetailCards(this, guildMemberDetail, m_TopListGrid, transform, m_EmpireMemberCardPrefab, component, mListTopListCards, num);
			break;
		}
		m_TopListGrid.Reposition();
		component.ResetPosition();
	}

	/// <summary>
	/// Public info handlers, each showing one fixed localized explanation in a simple dialog.
	/// </summary>
	public void OnUnoinPepClick()
	{
		EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_UnionPepInfo);
	}

	public void OnUnoinMedalClick()
	{
		EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_UnionMedalInfo);
	}

	public void OnUnoinDonateClick()
	{
		EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_UnionDonateInfo);
	}

	public void OnUnoinForceClick()
	{
		EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_UnionForceInfo);
	}

	public void OnPlayerDonateClick()
	{
		EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_PlayerDonateInfo);
	}

	public void OnPlayerMedalClick()
	{
		EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_PlayerMedalInfo);
	}

	/// <summary>
	/// Builds every invite card at once into the join grid, which InitPageInvitePlayer has already
	/// cleared.
	/// </summary>
	private void FillPageInvitePlayer()
	{
		List<InvitePlayerData> invitePlayers = XCPlayerManager.instance.invitePlayers;
		Transform transform = m_JoinEmpireGrid.transform;
		int num = 0;
		foreach (InvitePlayerData item in invitePlayers)
		{
			InvitePlayerCardUI invitePlayerCardUI = CocUIUtility.CreateInstance<InvitePlayerCardUI>(m_InvitePlayerCardPrefab, transform);
			invitePlayerCardUI.Init(this, item, num++);
			mListJoinEmpireCards.Add(invitePlayerCardUI);
		}
		m_JoinEmpireGrid.Reposition();
		m_JoinEmpireClipRoot.GetComponent<UIDraggablePanel>().ResetPosition();
	}

	/// <summary>
	/// Runs as the result callback, so the page is checked again because the player may have
	/// switched away. No records shows the empty-log text; otherwise three cards are built at once
	/// and the rest are deferred.
	/// </summary>
	private void FillPageBattleLog()
	{
		bool flag = mCurrPage == Page.BattleLogA;
		if (flag || mCurrPage == Page.BattleLogD)
		{
			ResultClass result = (flag ? ResultClass.Attack : ResultClass.Defend);
			List<Record> records = Manager.GetRecords(result);
			int count = records.Count;
			if (count == 0)
			{
				m_BattleLogTip.text = ((!flag) ? COCLocalization.L.IET_NOBATTLELOG : COCLocalization.L.IET_NOBATTLELOGAttack);
				return;
			}
			m_BattleLogTip.text = ((!flag) ? COCLocalization.L.IET_BATTLELOGTIP : COCLocalization.L.IET_BATTLELOGTIPAttack);
			Transform transform = m_BattleLogGrid.transform;
			UIDraggablePanel component = m_BattleLogClipRoot.GetComponent<UIDraggablePanel>();
			for (int i = 0; i != count; i++)
			{
				Record data = records[i];
				BattleLogCardUI battleLogCardUI;
				if (i < 3)
				{
					battleLogCardUI = CocUIUtility.CreateInstance<BattleLogCardUI>(m_BattleLogCardPrefab, transform);
					battleLogCardUI.Init(this, data);
					mListBattleLogCards.Add(battleLogCardUI);
					continue;
				}
				mDCCProcessEmpire = DeferredCardsCreator.sInstance.SetBattleLogCards(this, records, m_BattleLogGrid, transform, m_BattleLogCardPrefab, component, mListBattleLogCards);
				break;
			}
			m_BattleLogGrid.Reposition();
			component.ResetPosition();
		}
	}

	/// <summary>
	/// Invite mails and system gifts get different card prefabs, and any other mail type gets no
	/// card. Cards are named "card 00" to "card 02" so that sorting by name keeps mail order. From
	/// index 3 the full mail list goes to the deferred creator.
	/// </summary>
	private void FillPageInbox()
	{
		if (mCurrPage != Page.Inbox)
		{
			return;
		}
		List<EFMailData> mails = XCPlayerManager.instance.mails;
		Transform transform = m_BattleLogGrid.transform;
		int num = Mathf.Min(mails.Count, 10);
		UIDraggablePanel component = m_BattleLogClipRoot.GetComponent<UIDraggablePanel>();
		string format = "D2";
		for (int i = 0; i != num; i++)
		{
			EFMailData efmailData = mails[i];
			if (i < 3)
			{
				EFMailData.Invite invite = efmailData as EFMailData.Invite;
				if (invite != null)
				{
					InboxInviteCardUI inboxInviteCardUI = CocUIUtility.CreateInstance<InboxInviteCardUI>(m_InboxInviteCardPrefab, transform);
					inboxInviteCardUI.Init(this, invite);
					inboxInviteCardUI.name = "card " + i.ToString(format);
					mListBattleLogCards.Add(inboxInviteCardUI);
				}
				else
				{
					EFMailData.SystemGift systemGift = efmailData as EFMailData.SystemGift;
					if (systemGift != null)
					{
						InboxSysGiftCardUI inboxSysGiftCardUI = CocUIUtility.CreateInstance<InboxSysGiftCardUI>(m_InboxSysGiftCardPrefab, transform);
						inboxSysGiftCardUI.Init(this, systemGift);
						inboxSysGiftCardUI.name = "card " + i.ToString(format);
						mListBattleLogCards.Add(inboxSysGiftCardUI);
					}
				}
			}
			else
			{
				mDCCProcessEmpire = DeferredCardsCreator.sInstance.SetInboxCards(this, mails, m_BattleLogGrid, transform, m_InboxInviteCardPrefab, m_InboxSysGiftCardPrefab, component, mListBattleLogCards);
				break;
			}
		}
		m_BattleLogGrid.sorted = true;
		m_BattleLogGrid.Reposition();
		m_BattleLogGrid.sorted = false;
		component.ResetPosition();
	}

	/// <summary>
	/// Each card's name is the string returned by its Init followed by its index, and the sorted
	/// Reposition orders cards by that name.
	/// </summary>
	private void FillPageAchievement()
	{
		if (mCurrPage != Page.Achievement)
		{
			return;
		}
		Transform transform = m_BattleLogGrid.transform;
		AchievementBasePreData[] data = AchievementPreData.sInstance.data;
		UIDraggablePanel component = m_BattleLogClipRoot.GetComponent<UIDraggablePanel>();
		for (int i = 0; i != data.Length; i++)
		{
			AchievementBasePreData data2 = data[i];
			if (i < 3)
			{
				AchievementCardUI achievementCardUI = CocUIUtility.CreateInstance<AchievementCardUI>(m_AchievementCardPrefab, transform);
				achievementCardUI.name = achievementCardUI.Init(this, data2) + i.ToString();
				mListBattleLogCards.Add(achievementCardUI);
				continue;
			}
			mDCCProcessEmpire = DeferredCardsCreator.sInstance.SetAchievementCards(this, data, m_BattleLogGrid, transform, m_AchievementCardPrefab, component, mListBattleLogCards);
			break;
		}
		m_BattleLogGrid.sorted = true;
		m_BattleLogGrid.Reposition();
		m_BattleLogGrid.sorted = false;
		component.ResetPosition();
	}

	/// <summary>
	/// Complete tasks come first, then ascending Id: tasks 5 (open), 2 (complete) and 3 (open) end
	/// up as 2, 3, 5. Names are "T" plus the Id padded to three digits.
	/// </summary>
	private void FillPageTask()
	{
		if (mCurrPage != Page.Task)
		{
			return;
		}
		if (RuntimeTask.ActiveTaskCount == 0)
		{
			m_BattleLogTip.text = COCLocalization.L.IET_NO_TASK;
			return;
		}
		List<RuntimeTask> list = new List<RuntimeTask>();
		RuntimeTask.GetActiveTasks(list);
		list.Sort(delegate(RuntimeTask rta, RuntimeTask rtb)
		{
			if (rta == rtb)
			{
				return 0;
			}
			bool isComplete = rta.IsComplete;
			bool isComplete2 = rtb.IsComplete;
			if (isComplete && !isComplete2)
			{
				return -1;
			}
			if (isComplete2 && !isComplete)
			{
				return 1;
			}
			return rta.Id.CompareTo(rtb.Id);
		});
		Transform transform = m_BattleLogGrid.transform;
		UIDraggablePanel component = m_BattleLogClipRoot.GetComponent<UIDraggablePanel>();
		foreach (RuntimeTask task in list)
		{
			TaskCardUI taskCardUI = CocUIUtility.CreateInstance<TaskCardUI>(m_TaskCardPrefab, transform);
			taskCardUI.name = "T" + task.Id.ToString("D3");
			taskCardUI.Init(task, component);
			mListBattleLogCards.Add(taskCardUI);
		}
		m_BattleLogGrid.Reposition();
		m_BattleLogGrid.sorted = false;
		component.ResetPosition();
	}

	/// <summary>
	/// Builds one card per m_CreatedCards slot from the matching m_TaskData entry, so m_TaskData
	/// needs at least that many entries. After the first Lock card, any later Lock card shows the
	/// previous-unfinished warning instead: Claimed, Begin, Lock, Lock gives Init for slot 2 and
	/// the warning for slot 3.
	/// </summary>
	private void FillPageEmpireTask()
	{
		if (mCurrPage != Page.EmpireTask)
		{
			return;
		}
		PlayerData player = XCPlayerManager.instance.Player;
		Transform transform = m_EmpireTaskParams.m_EmpireTaskCardGrid.transform;
		if (player.GuildInfo.HasGuild)
		{
			EmpireTaskSingleData[] mTaskData = EmpireTaskExtraData.Instance.m_TaskData;
			bool flag = false;
			for (int i = 0; i < m_EmpireTaskParams.m_CreatedCards.Length; i++)
			{
				EmpireTaskSingleData empireTaskSingleData = mTaskData[i];
				switch (empireTaskSingleData.mState)
				{
				case EmpireTaskSingleData.State.Lock:
				{
					EmpireTaskCardLock empireTaskCardLock = CocUIUtility.CreateInstance<EmpireTaskCardLock>(m_EmpireTaskParams.m_EmpireTaskCardLockPrefab, transform);
					if (flag)
					{
						empireTaskCardLock.InitWithWarning(COCLocalization.L.IET_ET_E_PREVIOUS_UNP);
					}
					else
					{
						empireTaskCardLock.Init(player, i);
					}
					m_EmpireTaskParams.m_CreatedCards[i] = empireTaskCardLock;
					flag = true;
					break;
				}
				case EmpireTaskSingleData.State.Disable:
				{
					EmpireTaskCardLock empireTaskCardLock = CocUIUtility.CreateInstance<EmpireTaskCardLock>(m_EmpireTaskParams.m_EmpireTaskCardLockPrefab, transform);
					empireTaskCardLock.InitWithWarning(COCLocalization.L.IET_ET_E_DISABLE);
					m_EmpireTaskParams.m_CreatedCards[i] = empireTaskCardLock;
					break;
				}
				case EmpireTaskSingleData.State.Begin:
				{
					EmpireTaskCard empireTaskCard = CocUIUtility.CreateInstance<EmpireTaskCard>(m_EmpireTaskParams.m_EmpireTaskCardPrefab, transform);
					empireTaskCard.InitUnclaimed(empireTaskSingleData, i);
					m_EmpireTaskParams.m_CreatedCards[i] = empireTaskCard;
					break;
				}
				case EmpireTaskSingleData.State.Claimed:
				{
					EmpireTaskCard empireTaskCard = CocUIUtility.CreateInstance<EmpireTaskCard>(m_EmpireTaskParams.m_EmpireTaskCardPrefab, transform);
					empireTaskCard.InitClaimed(empireTaskSingleData);
					m_EmpireTaskParams.m_CreatedCards[i] = empireTaskCard;
					break;
				}
				// A state outside the four handled ones gets a lock card with the change warning.
				default:
				{
					EmpireTaskCardLock empireTaskCardLock = CocUIUtility.CreateInstance<EmpireTaskCardLock>(m_EmpireTaskParams.m_EmpireTaskCardLockPrefab, transform);
					empireTaskCardLock.InitWithWarning(COCLocalization.L.IET_ET_E_CHANGE);
					m_EmpireTaskParams.m_CreatedCards[i] = empireTaskCardLock;
					break;
				}
				}
			}
		}
		else
		{
			// Without an empire, every slot gets a lock card with the no-empire warning.
			for (int j = 0; j != m_EmpireTaskParams.m_CreatedCards.Length; j++)
			{
				EmpireTaskCardLock empireTaskCardLock = CocUIUtility.CreateInstance<EmpireTaskCardLock>(m_EmpireTaskParams.m_EmpireTaskCardLockPrefab, transform);
				empireTaskCardLock.InitWithWarning(COCLocalization.L.IET_ET_E_NOEMPIRE);
				m_EmpireTaskParams.m_CreatedCards[j] = empireTaskCardLock;
			}
		}
		// Asks the grid to lay itself out on its next update instead of calling Reposition
		// directly.
		m_EmpireTaskParams.m_EmpireTaskCardGrid.repositionNow = true;
	}

	public Page CurrentPage
	{
		get
		{
			return mCurrPage;
		}
	}

	/// <summary>
	/// Tells the cards whether the last ranking fill found the player.
	/// </summary>
	public bool isSelfInRank()
	{
		return mIsSelfInRank;
	}

	/// <summary>
	/// Each index must match the tab's position in its group's m_Tabs. "EmpireTask3" sits at index
	/// 3 in the Joined group and index 2 in the Achievement group, and mTabGroup decides which
	/// applies. An unknown name leaves index -1 and page Empty.
	/// </summary>
	private void TabName2IndexAndPage(string tabName, out int index, out Page page)
	{
		index = -1;
		page = Page.Empty;
		switch ((TabGroup)mTabGroup)
		{
		case TabGroup.Rank:
			switch (tabName)
			{
			case "TopEmpire2":
				index = 0;
				page = Page.TopEmpires;
				break;
			case "TopEmpireAvtiev2":
				index = 1;
				page = Page.TopEmpiresActieve;
				break;
			case "TopPlayer2":
				index = 2;
				page = Page.TopPlayers;
				break;
			case "TopChallenge2":
				index = 3;
				page = Page.TopChallenge;
				break;
			}
			break;
		case TabGroup.Joined:
			switch (tabName)
			{
			case "MyEmpire2":
				index = 0;
				page = Page.MyEmpire;
				break;
			case "EmpireShop":
				index = 1;
				page = Page.EmpireShop;
				break;
			case "EmpireTeck":
				index = 2;
				page = Page.EmpireTeck;
				break;
			case "EmpireTask3":
				index = 3;
				page = Page.EmpireTask;
				break;
			}
			break;
		case TabGroup.NoEmpire:
			switch (tabName)
			{
			case "JoinEmpire3":
				index = 0;
				page = Page.JoinEmpire;
				break;
			case "CreateEmpire3":
				index = 1;
				page = Page.CreateEmpire;
				break;
			case "SearchEmpire3":
				index = 2;
				page = Page.SearchEmpires;
				break;
			}
			break;
		case TabGroup.Mail:
			switch (tabName)
			{
			case "0-BattleLogD":
				index = 0;
				page = Page.BattleLogD;
				break;
			case "1-BattleLogA":
				index = 1;
				page = Page.BattleLogA;
				break;
			case "2-Inbox2":
				index = 2;
				page = Page.Inbox;
				break;
			}
			break;
		case TabGroup.Achievement:
			switch (tabName)
			{
			case "Achievement3":
				index = 0;
				page = Page.Achievement;
				break;
			case "DailyTask3":
				index = 1;
				page = Page.Task;
				break;
			case "EmpireTask3":
				index = 2;
				page = Page.EmpireTask;
				break;
			}
			break;
		}
	}

	/// <summary>
	/// Object.Destroy only takes effect at the end of the frame, so each card is deactivated first
	/// to vanish at once. Entries that are already destroyed compare equal to null and are skipped.
	/// </summary>
	private void ClearCards<T>(List<T> list) where T : MonoBehaviour
	{
		foreach (T item in list)
		{
			if (item != null)
			{
				GameObject gameObject = item.gameObject;
				gameObject.SetActive(false);
				UnityEngine.Object.Destroy(gameObject);
			}
		}
		list.Clear();
	}

	/// <summary>
	/// The badge is hidden at zero; otherwise it shows the claimable count.
	/// </summary>
	private void UpdateAchievementClaimableTip()
	{
		if (AchievementPreData.sClaimableCount == 0)
		{
			m_AchievementRewardTipBg.SetActive(false);
			return;
		}
		m_AchievementRewardTipBg.SetActive(true);
		m_AchievementRewardTip.text = AchievementPreData.sClaimableCount.ToString();
	}

	private void UpdateTaskClaimableTip()
	{
		if (RuntimeTask.RewardableCount == 0)
		{
			m_DailyTaskRewardTipBg.SetActive(false);
			return;
		}
		m_DailyTaskRewardTipBg.SetActive(true);
		m_DailyTaskRewardTip.text = RuntimeTask.RewardableCount.ToString();
	}

	/// <summary>
	/// Both task badges show the same count and are shown or hidden together.
	/// </summary>
	private void UpdateEmpireTaskClaimableTip()
	{
		if (EmpireTaskExtraData.sClaimableCount == 0)
		{
			m_EmpireTaskParams.m_EmpireTaskTipRoot1.SetActive(false);
			m_EmpireTaskParams.m_EmpireTaskTipRoot2.SetActive(false);
			return;
		}
		string text = EmpireTaskExtraData.sClaimableCount.ToString();
		m_EmpireTaskParams.m_EmpireTaskTipRoot1.SetActive(true);
		m_EmpireTaskParams.m_EmpireTaskTipRoot2.SetActive(true);
		m_EmpireTaskParams.m_LblEmpireTaskTipCount1.text = text;
		m_EmpireTaskParams.m_LblEmpireTaskTipCount2.text = text;
	}

	/// <summary>
	/// Walks backward so that RemoveAt does not shift entries not yet visited. Each invite card
	/// fades out and is destroyed in RemoveInboxCardCallback. num ends at the lowest removed index,
	/// or stays at count when no invite was found, and the cards from num onward fly up to their
	/// new rows.
	/// </summary>
	public void RemoveInviteCards()
	{
		if (mCurrPage != Page.Inbox)
		{
			return;
		}
		int count = mListBattleLogCards.Count;
		int num = count;
		for (int num2 = count - 1; num2 >= 0; num2--)
		{
			InboxCardUI inboxCardUI = mListBattleLogCards[num2];
			if (inboxCardUI is InboxInviteCardUI)
			{
				CardFadeEffect cardFadeEffect = inboxCardUI.GetComponent<CardFadeEffect>();
				if (cardFadeEffect == null)
				{
					cardFadeEffect = inboxCardUI.gameObject.AddComponent<CardFadeEffect>();
				}
				cardFadeEffect.Play(0f, 4f, RemoveInboxCardCallback);
				mListBattleLogCards.RemoveAt(num2);
				num = num2;
			}
		}
		count = mListBattleLogCards.Count;
		float cellHeight = m_BattleLogGrid.cellHeight;
		for (int i = num; i < count; i++)
		{
			InboxCardUI inboxCardUI2 = mListBattleLogCards[i];
			CardFlyEffect cardFlyEffect = inboxCardUI2.GetComponent<CardFlyEffect>();
			if (cardFlyEffect == null)
			{
				cardFlyEffect = inboxCardUI2.gameObject.AddComponent<CardFlyEffect>();
			}
			// The target row is y = -cellHeight * i. With a cell height of 100 and cards gift,
			// invite, gift, the second gift moves to index 1 and flies to y = -100.
			cardFlyEffect.Play(new Vector3(0f, 0f - cellHeight * (float)i, 0f), 400f);
		}
		// Reads the player manager's mail count, so the mails must already be removed there before
		// this runs.
		if (XCPlayerManager.instance.mails.Count == 0)
		{
			m_BattleLogTip.text = COCLocalization.L.IET_NOMAIL;
		}
		else
		{
			m_BattleLogClipRoot.GetComponent<UIDraggablePanel>().RestrictWithinBounds(false);
		}
	}

	/// <summary>
	/// Removes the first card whose mail id matches and fades it out. The inner loop stops at the
	/// old count minus one, which covers each card that shifted up; with four cards and a match at
	/// 1, the cards now at 1 and 2 fly to -cellHeight and -2 × cellHeight.
	/// </summary>
	public void RemoveInboxCard(string mailId)
	{
		if (mCurrPage != Page.Inbox)
		{
			return;
		}
		int count = mListBattleLogCards.Count;
		for (int i = 0; i != count; i++)
		{
			InboxCardUI inboxCardUI = mListBattleLogCards[i];
			if (inboxCardUI.mMailData != null && inboxCardUI.mMailData.MailId == mailId)
			{
				mListBattleLogCards.RemoveAt(i);
				CardFadeEffect cardFadeEffect = inboxCardUI.GetComponent<CardFadeEffect>();
				if (cardFadeEffect == null)
				{
					cardFadeEffect = inboxCardUI.gameObject.AddComponent<CardFadeEffect>();
				}
				cardFadeEffect.Play(0f, 4f, RemoveInboxCardCallback);
				float cellHeight = m_BattleLogGrid.cellHeight;
				for (int j = i; j < count - 1; j++)
				{
					InboxCardUI inboxCardUI2 = mListBattleLogCards[j];
					CardFlyEffect cardFlyEffect = inboxCardUI2.GetComponent<CardFlyEffect>();
					if (cardFlyEffect == null)
					{
						cardFlyEffect = inboxCardUI2.gameObject.AddComponent<CardFlyEffect>();
					}
					cardFlyEffect.Play(new Vector3(0f, 0f - cellHeight * (float)j, 0f), 400f);
				}
				break;
			}
		}
		if (XCPlayerManager.instance.mails.Count == 0)
		{
			m_BattleLogTip.text = COCLocalization.L.IET_NOMAIL;
		}
		else
		{
			m_BattleLogClipRoot.GetComponent<UIDraggablePanel>().RestrictWithinBounds(false);
		}
	}

	/// <summary>
	/// Runs when a fade ends, destroying the faded card's object.
	/// </summary>
	private void RemoveInboxCardCallback(CardFadeEffect fx)
	{
		UnityEngine.Object.Destroy(fx.gameObject);
	}

	/// <summary>
	/// Registered by OnCreateEmpireClick when gold is short. It spends the gems, adds the bought
	/// resource, hides the prompt, and retries creation, which checks the gold again; without
	/// enough gems it opens the gem shop instead.
	/// </summary>
	private void EventCreateEmpire(Resource resource, int gemNum, int resourceNum)
	{
		if (XCPlayerManager.instance.Player.GetGem() >= gemNum)
		{
			EFCamera.instance.buildSceneManager.ChangeResource(Resource.RESOURCE_Diamond, -gemNum, EFUtility.EXR(resource));
			EFCamera.instance.buildSceneManager.ChangeResource(resource, resourceNum, -1);
			BrareVioManager.instance.gemPrompUI.gameObject.SetActive(false);
			OnCreateEmpireClick();
		}
		else
		{
			BrareVioManager.instance.gemPrompUI.EnterGemShop();
		}
	}

	private void DestroyOnFlyout(CardFlyEffect fx)
	{
		UnityEngine.Object.Destroy(fx.gameObject);
	}

	/// <summary>
	/// Called once per completed achievement so the tip's completed count rises without a rebuild.
	/// </summary>
	public void AchievementCompletes()
	{
		mCompleteCount++;
		UpdateAchievementUI();
	}

	/// <summary>
	/// The tip shows the completed count against the total number of achievements, for example 3 of
	/// 40.
	/// </summary>
	private void UpdateAchievementUI()
	{
		int num = AchievementPreData.sInstance.data.Length;
		m_BattleLogTip.text = string.Format(COCLocalization.L.IET_ACHIEVEMENTTIP, mCompleteCount, num);
	}

	/// <summary>
	/// Rebuilds the inbox only while it is shown.
	/// </summary>
	public void InboxRefreshed()
	{
		if (mCurrPage == Page.Inbox)
		{
			InitPageInbox();
		}
	}

	/// <summary>
	/// Sets the page directly instead of through SwitchPage, so the return button, mLastPage and
	/// any running deferred creation are left unchanged.
	/// </summary>
	public void OnClickInvitePlayer()
	{
		mCurrPage = Page.InvitePlayer;
		InitPageInvitePlayer();
	}

	/// <summary>
	/// Rebuilds the task page only while it is shown.
	/// </summary>
	internal void RefreshTaskUI()
	{
		if (mCurrPage != Page.Task)
		{
			return;
		}
		InitPageTask();
	}

	/// <summary>
	/// Only system gift cards are matched; invite cards are never returned.
	/// </summary>
	internal InboxCardUI FindMessageCard(string id)
	{
		if (mCurrPage != Page.Inbox)
		{
			return null;
		}
		foreach (InboxCardUI card in mListBattleLogCards)
		{
			InboxSysGiftCardUI inboxSysGiftCardUI = card as InboxSysGiftCardUI;
			if (inboxSysGiftCardUI != null && inboxSysGiftCardUI.mMailData.MailId == id)
			{
				return card;
			}
		}
		return null;
	}

	/// <summary>
	/// The tab group's stored selection decides the page, so the window reopens on whichever tab
	/// was selected last in that group. Its tab name goes through TabName2IndexAndPage like a click
	/// would.
	/// </summary>
	public void Init(TabGroup tabGroup)
	{
		Open(true);
		CTabGroup[] array = m_TabGroups;
		foreach (CTabGroup cTabGroup in array)
		{
			cTabGroup.m_Root.SetActive(false);
		}
		mTabGroup = (int)tabGroup;
		m_TabGroups[mTabGroup].m_Root.SetActive(true);
		m_TabGroups[mTabGroup].Init();
		int index;
		Page page;
		CTabGroup cTabGroup2 = m_TabGroups[mTabGroup];
		TabName2IndexAndPage(cTabGroup2.m_Tabs[cTabGroup2.m_SelectedTabIndex].m_FackTab.name, out index, out page);
		if (page != 0)
		{
			SwitchPage(page, Page.Empty);
		}
        // Hides the share log panel each time the window opens through a tab group.
        shareLogUI.gameObject.SetActive(false);
	}

	/// <summary>
	/// Opens straight on another empire's detail page with no tab group shown and no return button.
	/// </summary>
	public void Init(GuildInfoData data)
	{
		Open(true);
		CTabGroup[] array = m_TabGroups;
		foreach (CTabGroup cTabGroup in array)
		{
			cTabGroup.m_Root.SetActive(false);
		}
		mEmpireData.BannerId = data.BannerId;
		mEmpireData.GuildName = data.GuildName;
		mEmpireData.GuildID = data.GuildID;
		SwitchPage(Page.EmpireDetail, Page.Empty, data);
	}

	/// <summary>
	/// Opens on any page with no tab group shown. extra reaches SwitchPage, where only the create
	/// and edit pages use it.
	/// </summary>
	public void Init(Page page, object extra = null)
	{
		Open(true);
		CTabGroup[] array = m_TabGroups;
		foreach (CTabGroup cTabGroup in array)
		{
			cTabGroup.m_Root.SetActive(false);
		}
		SwitchPage(page, Page.Empty, extra);
	}

	/// <summary>
	/// Routes server completions here only while the window is open.
	/// </summary>
	protected override void OnOpen()
	{
		XCGuildManager.instance.guildOperateCompleteDelegate = GuildOperateCompleteCallback;
	}

	/// <summary>
	/// Dropping the callback and resetting the page to Empty makes replies that arrive after
	/// closing either unrouted or stopped by the FillPage page checks.
	/// </summary>
	protected override void OnClose()
	{
		XCGuildManager.instance.guildOperateCompleteDelegate = null;
		mCurrPage = Page.Empty;
		if (mDCCProcessEmpire != null)
		{
			mDCCProcessEmpire.Stop();
			mDCCProcessEmpire = null;
		}
	}

	/// <summary>
	/// Destroying the object on close makes the instance getter build a new window next time.
	/// </summary>
	protected override void OnCloseComplete()
	{
		base.OnCloseComplete();
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// Sets each timestamp to minus its interval so the first check passes even at startup: with a
	/// 30-second interval, a page opened at 5 s gives 5 - (-30) = 35, which is at least 30. The
	/// intervals are read here, so later inspector changes do not move these starting values.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		mLastTimeGetInvitePlayer = 0f - m_GetDataInterval;
		mLastTimeGetJoinEmpire = 0f - m_GetDataInterval;
		mLastTimeGetTopEmpires = 0f - m_GetDataInterval;
		mLastTimeGetTopActieves = 0f - m_GetDataInterval;
		mLastTimeGetTopPlayers = 0f - m_GetDataInterval;
		mLastTimeGetTopChallenge = 0f - m_GetDataInterval;
		mLastTimeSearch = 0f - m_SearchInterval;
		mLastTimeGetEmpireDetail = 0f - m_GetDataInterval;
		mLastTimeGetChallengeLog = 0f - m_GetDataInterval;
		mLastTimeGetChallengeLogSingle = 0f - m_GetDataInterval;
	}

	/// <summary>
	/// Checks run in order: an empire, Job of at least 3, then either the empire level (when the
	/// tech has no prerequisite) or the prerequisite tech's level, then resources, and finally a
	/// confirmation dialog. Each failure shows its own tip and stops.
	/// </summary>
	private void OnEmpireTeckUpdateClick()
	{
		if (!XCPlayerManager.instance.Player.GuildInfo.HasGuild)
		{
			return;
		}
		if (XCPlayerManager.instance.Player.GuildInfo.Job < 3)
		{
			EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IET_NoAuthority);
			return;
		}
		if (mEmpireTeckObjectRoot.mData.preTeck == EmpireTeckType.TeckNone)
		{
			if (!mEmpireTeckObjectRoot.CheckTeckEmpireRank())
			{
				int needLevel = mEmpireTeckObjectRoot.mData.GetNeedLevel(mEmpireTeckObjectRoot.nLevel);
				EFGlobal.instance.popupTips.PushTip(string.Format(COCLocalization.L.IET_NeedUnionLevelDetail, needLevel));
				return;
			}
		}
		else if (!mEmpireTeckObjectRoot.CheckPreTaskLevel())
		{
			int needPreTeckLevel = mEmpireTeckObjectRoot.mData.GetNeedPreTeckLevel(mEmpireTeckObjectRoot.nLevel);
			string arg = COCLocalization.L.GetString("IET_" + EmpireTeckAssets.Instance.GetEmpireTeckData(mEmpireTeckObjectRoot.mData.preTeck).teckName);
			EFGlobal.instance.popupTips.PushTip(string.Format(COCLocalization.L.IET_NeedPreTeckLevelDetail, arg, needPreTeckLevel));
			return;
		}
		if (!mEmpireTeckObjectRoot.CheckTeckResource())
		{
			EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IET_NoEnoughResource);
			return;
		}
		EFGlobal.instance.dialogUI.InitComplex(OnEmpireTeckUpdateClickHandle, COCLocalization.L.IET_TeckLevelUpTips);
	}

	/// <summary>
	/// On confirmation, sends the level-up for the selected tech and level, with
	/// EmpireTeckLevelUpHandle as the reply callback.
	/// </summary>
	private void OnEmpireTeckUpdateClickHandle(bool ret)
	{
		if (ret)
		{
			new EvtUnionSkillLevelUp(mEmpireTeckObjectRoot.mData.teckType, mEmpireTeckObjectRoot.nLevel, EmpireTeckLevelUpHandle);
		}
	}

	/// <summary>
	/// On success the new level is stored on the player, and the same tech is selected again so the
	/// detail panel and the cards show it.
	/// </summary>
	public void EmpireTeckLevelUpHandle(bool ret, EmpireTeckType type)
	{
		if (ret)
		{
			XCPlayerManager.instance.Player.SetEmpireSkillLevel(type, mEmpireTeckObjectRoot.nLevel);
			SetSelectTeck(type);
			mEmpireTeckCardRoot.TeckInfoUpdate();
		}
	}

	/// <summary>
	/// Keeps the card list's highlight and the detail panel on the same tech type.
	/// </summary>
	public void SetSelectTeck(EmpireTeckType type)
	{
		mEmpireTeckCardRoot.SetSelectTeck(type);
		mEmpireTeckObjectRoot.Init(type);
	}
}
