/*
 * Drives the friend list window as one shared instance. Display creates or reopens it, then either
 * asks the server for the list or draws the cached FriendData. The static GotFriends, GotRequests,
 * DeleteFriend and FriendRequestOp methods let outside code update that cached data and redraw
 * whichever view is open. CommonRefresh switches between the friends view and the requests view,
 * and other methods check whether m_BtnAdd is active to tell which view is showing. Tapping a card
 * opens a popup menu whose buttons act on the card held in _menuTarget.
 */
using System;
using UnityEngine;
using ValvaTix;

public class FriendListUI : CocUIBase
{
    #region 组件
    // part
    public GameObject m_BtnAdd;
    public GameObject m_BtnReturn;
    public GameObject m_BtnRefresh;
    public GameObject m_NewRequestBG;
    public UILabel m_NewRequestCount;
    public UILabel m_LblMyCode;
    public UILabelEx m_LblFriendCount;

    // 菜单
    public Transform m_MenuRoot;
    public Transform m_MenuBG;
    public UICenterGrid m_MenuGrid;
    public Transform m_CardRoot;
    public FriendCardUI m_PfFriendCard;
    public FriendCardUI m_PfRequestCard;
    public InvitationPanel m_PfAddCard;

    //chk
    public UICheckbox chkOption;

    //试炼冷却时间
    private int mTime;

    /// <summary>
    /// Stays false until ShowFriends has finished once, so OnChkChange ignores the change fired
    /// when ShowFriends first sets isChecked from the player's stored option.
    /// </summary>
    private bool isInited;

    /// <summary>
    /// The card the popup menu was last opened for. GetMenuData reads its _data for every menu
    /// action, and ShowMenu compares against it so that a second tap on the same card closes the
    /// menu.
    /// </summary>
    private FriendCardUI _menuTarget;
    #endregion

    #region 生命周期
    /// <summary>
    /// Set by Display and cleared in OnDestroy. The static callbacks check it, so updates that
    /// arrive while the window is closed only change the cached data.
    /// </summary>
    private static FriendListUI _inst = null;
    void Awake()
    {
        isInited = false;
        chkOption.gameObject.SetActive(false);
    }
    #endregion

    #region 消息响应
    internal static void Display()
    {
        FriendListUI ui = _inst;
        if (ui == null)
        {
            ui = _inst = CocUIUtility.CreateUI<FriendListUI>("Friend");
        }
        ui.Open(true);
        FriendData data = XCPlayerManager.instance.FriendData;
        // With no cached FriendData, Init shows a loading state and asks the server; the reply is
        // expected to arrive through GotFriends.
        if (data == null)
        {
            ui.Init();
        }
        else
        {
            ui.ShowFriends(data);
        }
    }

    /// <summary>
    /// Puts the window into a loading state: the buttons, menu and cards are cleared, the
    /// processing mask is shown and EvtFriendGetList is sent. Resetting mTime also drops any
    /// try-battle cooldown learned earlier.
    /// </summary>
    void Init() 
    {
        m_BtnAdd.SetActive(false);
        m_BtnRefresh.SetActive(false);
        m_BtnReturn.SetActive(false);
        m_MenuRoot.gameObject.SetActive(false);
        Utility.ClearChildren(m_CardRoot);
        m_LblMyCode.text = COCLocalization.L.OM_LOADING;
        m_LblFriendCount.text = string.Empty;
        ProcessingMask.Show();
        new EvtFriendGetList();
        mTime = 0;
    }

    /// <summary>
    /// Prepares m_CardRoot for either view. With friends true, Add and Refresh show and Return
    /// hides, and the reverse for requests. The scroll position is reset before the old cards are
    /// removed, and the returned draggable panel is handed to each new card.
    /// </summary>
    UIDraggablePanel CommonRefresh(bool friends)
    {
        m_BtnAdd.SetActive(friends);
        m_BtnRefresh.SetActive(friends);
        m_BtnReturn.SetActive(!friends);
        m_MenuRoot.gameObject.SetActive(false);
        UIDraggablePanel ret = m_CardRoot.GetComponent<UIDraggablePanel>();
        ret.ResetPosition();
        Utility.ClearChildren(m_CardRoot);
        ret.GetComponent<UIPanel>().advanced = !friends;
        return ret;
    }

    void ShowFriends(FriendData fd)
    {
        var scrPanel = CommonRefresh(true);
        var fds = fd.Friends;
        var fCount = fds.Count;
        m_LblMyCode.text = COCLocalization.L.OM_INVITATION_MY_CODE + " [609900]" + fd.InviteCode;
        m_LblFriendCount.text = COCLocalization.L.OM_INVITED_NUM + " " + fCount.ToString() + "/" + GameSettingAssets.Instance.FriendMax;
        // Cards stack downward from y = 130 in steps of 70, so the first three sit at 130, 60 and
        // -10.
        Vector3 pos = new Vector3(0, 130, 0);
        for (int i = 0; i < fCount; i++)
        {
            CocUIUtility.CreateInstance<FriendCardUI>(m_PfFriendCard, m_CardRoot, pos).Init(fds[i], scrPanel);
            pos.y -= 70;
        }
        // The Capacity of the Requests list, not its Count, serves as the number of pending
        // requests. FriendRequestOp keeps Capacity equal to the list size after each removal, and
        // ShowRequests treats Count 0 with Capacity above 0 as requests not yet loaded.
        var rCount = fd.Requests.Capacity;
        if (rCount > 0)
        {
            m_NewRequestBG.SetActive(true);
            m_NewRequestCount.gameObject.SetActive(true);
            m_NewRequestCount.text = rCount.ToString();
        }
        else
        {
            m_NewRequestBG.SetActive(false);
            m_NewRequestCount.gameObject.SetActive(false);
        }
        if (XCPlayerManager.instance.Player.GetTryOption() == 1)
            chkOption.isChecked = true;
        else
            chkOption.isChecked = false;
        chkOption.gameObject.SetActive(true);
        isInited = true;
    }

    /// <summary>
    /// Writes the checkbox state back to the player only when it differs from the stored option.
    /// ShowFriends sets isChecked to the stored value, so that call causes no write.
    /// </summary>
    void OnChkChange()
    {
        if (!isInited)
            return;
        int val = XCPlayerManager.instance.Player.GetTryOption();
        if (chkOption.isChecked && val != 1)
        {
            PlayerData cachedPlayer = XCPlayerManager.instance.Player;
            cachedPlayer.SetTryOption(1);
        }
        else
        {
            if (!chkOption.isChecked && val == 1)
            {
                PlayerData cachedPlayer = XCPlayerManager.instance.Player;
                cachedPlayer.SetTryOption(0);
            }
        }
    }

    void ShowRequests()
    {
        var scrPanel = CommonRefresh(false);
        var fd = XCPlayerManager.instance.FriendData;
        var requests = fd.Requests;
        var cap = requests.Capacity;
        var count = requests.Count;
        // Requests are known to exist but none are loaded yet, so this asks the server and stops.
        // The reply is expected to call GotRequests, which runs this method again with the list
        // filled; until then the view stays empty because CommonRefresh already cleared it.
        if (count == 0 && cap > 0)
        {
            new EvtFriendGetRequests();
            return;
        }
        Vector3 pos = new Vector3(0, 130, 0);
        // The invitation panel always takes the top slot at y = 130, so request cards start at 60.
        CocUIUtility.CreateInstance<InvitationPanel>(m_PfAddCard, m_CardRoot, pos).Init(scrPanel);
        pos.y -= 70;

        for (int i = 0; i < count; i++)
        {
            CocUIUtility.CreateInstance<FriendCardUI>(m_PfRequestCard, m_CardRoot, pos).Init(requests[i], scrPanel);
            pos.y -= 70;
        }
    }

    internal void HideMenu()
    {
        m_MenuRoot.gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens the popup menu beside a card, or closes it when the same card is tapped while the menu
    /// is open. Mode 0 builds the friend menu and mode 1 the request menu; any other mode closes
    /// it.
    /// </summary>
    internal void ShowMenu(FriendCardUI card, int mode)
    {
        var gMenu = m_MenuRoot.gameObject;
        if (!gMenu.activeSelf)
        {
            gMenu.SetActive(true);
        }
        else
        {
            if (card == _menuTarget)
            {
                HideMenu();
                return;
            }
        }
        //第一步，放置合适的位置上
        float swd = m_CardRoot.localPosition.y + card.transform.localPosition.y;
        // swd is the card's height in panel space: the scroll offset of m_CardRoot plus the card's
        // own offset. With the root at -40 and a card at 60 it is 20, inside the range; a card
        // scrolled below -284 or above 170 closes the menu instead.
        if (swd < -284 || swd > 170)
        {
            HideMenu();
            return;
        }
        _menuTarget = card;
        m_MenuRoot.localPosition = new Vector3(0, swd, -10);
        Transform trMParent = m_MenuGrid.transform;
        int iMenuSize = 0;
        switch (mode)
        {
            case 0:   //好友菜单
                trMParent.Find("TryBattle").gameObject.SetActive(true);
                trMParent.Find("Msg").gameObject.SetActive(true);
                trMParent.Find("Gift").gameObject.SetActive(true);
                iMenuSize = 5;
                break;
            case 1:   //请求菜单
                trMParent.Find("TryBattle").gameObject.SetActive(false);
                trMParent.Find("Msg").gameObject.SetActive(false);
                trMParent.Find("Gift").gameObject.SetActive(false);
                iMenuSize = 2;
                break;
            default:
                HideMenu();
                return;
        }
        var fr = card._data;
        var gView = trMParent.Find("View").gameObject;
        var gInvite = trMParent.Find("Invite").gameObject;
        gInvite.SetActive(false);
        // A card whose player has a union gets the View entry. Otherwise, in the friend menu only,
        // an Invite entry is added when the local player's GuildInfo passes the HasGuild, Job and
        // RequirementId checks.
        if (fr.UnionId != string.Empty)
        {
            gView.SetActive(true);
            iMenuSize++;
        }
        else
        {
            gView.SetActive(false);
            if (mode == 0) //好友菜单且无帝国
            {
                var gi = XCPlayerManager.Me.GuildInfo;
                if (gi.HasGuild && gi.Job >= 2 && gi.RequirementId != -3)
                {
                    gInvite.SetActive(true);
                    iMenuSize++;
                }
            }
        }
        // The background height is 20 plus 50 per entry. A friend menu with View has 6 entries and
        // a height of 320; a request menu with View has 3 and a height of 170.
        m_MenuBG.localScale = new Vector3(160, 20 + iMenuSize * 50, 1);
        m_MenuGrid.Reposition();
        trMParent.Find("Name/lbl").GetComponent<UILabel>().text = card.m_UserName.text;
    }

    void OnCloseClick()
    {
        Close();
    }

    void OnRefreshClick()
    {
        var fd = XCPlayerManager.instance.FriendData;
        if (fd == null)
            return;
        // Refresh is refused within 30 seconds of fd.GetListTime. Setting GetListTime to
        // float.MaxValue makes the elapsed time negative, so further clicks are ignored while that
        // value stands.
        const float _16x2 = 30;    //最少30秒的刷新时间
        if (Time.realtimeSinceStartup - fd.GetListTime < _16x2)
            return;
        fd.GetListTime = float.MaxValue;
        Init();
    }

    void OnAddClick()
    {
        ShowRequests();
    }

    void OnReturnClick()
    {
        ShowFriends(XCPlayerManager.instance.FriendData);
    }

    void OnClick()
    {
        HideMenu();
    }

    /// <summary>
    /// Closing destroys the window, which runs OnDestroy and clears _inst, so the next Display
    /// builds a new instance.
    /// </summary>
    protected override void OnClose()
    {
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        _inst = null;
    }

    FriendRequest GetMenuData()
    {
        FriendCardUI c = _menuTarget;
        if (c == null)
            return null;
        var ret = c._data;
        return ret;
    }

    void OnViewClick()
    {
        var r = GetMenuData();
        if (r == null || r.UnionId == string.Empty)
            return;
        EmpireAndRankUI.instance.Init(new GuildInfoData() { GuildID = r.UnionId, GuildName = r.UnionName, BannerId = r.UnionBanner });
    }

    /// <summary>
    /// Callback run by CloudFadeUI.FadeIn. With no menu target it fades back out; otherwise it goes
    /// to the friend's base by Id and closes the window.
    /// </summary>
    void OnCloudFadeIn()
    {
        var r = GetMenuData();
        if (r == null)
        {
            CloudFadeUI.instance.FadeOut();
            return;
        }
        BrareVioManager.instance.BuildToFriend(r.Id);
        Close(true);
    }

    void OnVisitClick()
    {
        if (GetMenuData() == null)
            return;
        CloudFadeUI.FadeIn(OnCloudFadeIn);
        HideMenu();
    }

    void OnInviteClick()
    {
        var r = GetMenuData();
        if (r == null)
            return;
        XCGuildManager.instance.InvitePlayer(r.Id);
        HideMenu();
    }

    void OnGiftClick()
    {
        var r = GetMenuData();
        if (r == null)
            return;
        if (CocUIUtility.SendGift(r.Id, r.Name))
            Close();
    }

    void OnTryBattleClick()
    {
        var r = GetMenuData();
        if (r == null)
            return;
        // mTime holds a server timestamp before which try battles are refused. With mTime 1000 and
        // ServerTimeStamp 940, the tip shows the 60 remaining seconds formatted by
        // ConvertToString.
        if (mTime > EFGlobal.ServerTimeStamp)
        {
            EFGlobal.instance.popupTips.PushTip(string.Format(COCLocalization.L.MSG_TryBattleErrorCode02, EFUtility.ConvertToString(mTime - (int)EFGlobal.ServerTimeStamp)), Color.red);
            return;
        }
        EFGameManager.instance.TryBattleAttackPlayerWithID(r.Id, OntryBattleClickHandle);

    }

    /// <summary>
    /// A Success code closes the window, and a code of -2 stores the returned time as the cooldown
    /// end that OnTryBattleClick checks. Any other code changes nothing.
    /// </summary>
    void OntryBattleClickHandle(int retCode, int time)
    {
        if (retCode == (int)EGameRetCode.Success)
        {
            Close(true);
        }
        else if (retCode == -2)
        {
            mTime = time;
        }
    }

    bool OnMsgSubmit(bool submit, string text)
    {
        if (submit)
        {
            var r = GetMenuData();
            if (r != null)
                CocUIUtility.FilterAndSendPrivateMessage(r.Id, r.Name, text);
        }
        return true;
    }

    void OnMsgClick()
    {
        CocUIUtility.ShowPrivateMessageDialog(OnMsgSubmit);
    }
    #endregion

    #region 外部调用
    internal static void GotFriends(FriendData fd)
    {
        if (_inst != null)
            _inst.ShowFriends(fd);
    }

    internal static void GotRequests()
    {
        if (_inst != null)
            _inst.ShowRequests();
    }

    /// <summary>
    /// Removes a friend from the cached list by reference and does nothing if it is absent. The
    /// window is redrawn only when it exists and shows the friends view.
    /// </summary>
    internal static void DeleteFriend(FriendRequest f)
    {
        var fd = XCPlayerManager.instance.FriendData;
        if (fd == null)
            return;
        var fds = fd.Friends;
        var idx = fds.IndexOf(f);
        if (idx < 0)
            return;
        fds.RemoveAt(idx);
        if (!_inst)
            return;
        if (_inst.m_BtnAdd.activeSelf)
            _inst.ShowFriends(fd);
    }

    internal static void FriendRequestOp(FriendRequest r, bool accept)
    {
        var fd = XCPlayerManager.instance.FriendData;
        if (fd == null)
            return;
        var frs = fd.Requests;
        var idx = frs.IndexOf(r);
        if (idx < 0)
            return;
        // newCap is read before the removal, so it equals the new Count. With 3 requests, one is
        // removed and Capacity is set to 2, which keeps in step the pending count that ShowFriends
        // displays.
        var newCap = frs.Count - 1;
        frs.RemoveAt(idx);
        frs.Capacity = newCap;
        var fs = fd.Friends;
        if (accept)
            fs.Add(r);
        // Friends are sorted even when the request was declined.
        fs.Sort();
        if (!_inst)
            return;
        if (_inst.m_BtnAdd.activeSelf)
            _inst.ShowFriends(fd);
        else
            _inst.ShowRequests();
    }
    #endregion
}
