/*
 * Server selection and announcement screen shown during login. Init weighs the server list against
 * the last-played server and then either enters directly, shows the chosen server with its
 * announcements, or opens the full list; ServerCard clicks come back through OnServerSelected.
 * Announcements are fetched through EvtGetAnnouncement and listed as AnnounceTitleCard rows, and
 * each row calls ShowAnnouncement when clicked. Starting records the server on the player data,
 * remembers it in a static field for later visits, and hands control to the login mode.
 */
using UnityEngine;
using System.Collections.Generic;
using ValvaTix;

/// <summary>
/// One announcement title row. It sizes its background to its label and calls back SelectServerUI
/// when clicked.
/// </summary>
public class AnnounceTitleCard : MonoBehaviour
{
    public UILabel m_LblText;
    public UISprite m_SprBackground;

    private Announcement mAnnouncement;
    private SelectServerUI mRoot;

    public void Init(Announcement announcement, Transform parent, SelectServerUI root)
    {
        mAnnouncement = announcement;
        mRoot = root;

        m_LblText.text = announcement.Title;

        Transform tsfBg = m_SprBackground.cachedTransform;
        Vector3 s = tsfBg.localScale;
        // Background height grows with the label's relative height: 30 plus 28 per unit, so a
        // height of 2 gives 86. The collider takes the same size so the whole row is clickable.
        s.y = 30 + m_LblText.relativeSize.y * 28;
        tsfBg.localScale = s;

        BoxCollider col = GetComponent<Collider>() as BoxCollider;
        col.size = s;

        // Dragging a row moves the parent table, so the list scrolls as one.
        UIDragObject dgo = GetComponent<UIDragObject>();
        dgo.target = parent;
    }

    /// <summary>
    /// Highlights this row in yellow when its ID matches the shown announcement, and in gray
    /// otherwise.
    /// </summary>
    public void SetAppearance(Announcement anno)
    {
        if (anno.ID == mAnnouncement.ID)
        {
            m_SprBackground.spriteName = "V2-ProgressYellow";
        }
        else
        {
            m_SprBackground.spriteName = "V2-ProgressGray";
        }
    }

    private void OnClick()
    {
        mRoot.ShowAnnouncement(mAnnouncement);
    }
}

[AutoRecycle]
public class SelectServerUI : MonoBehaviour
{
    public GameObject m_ServerAndAnnounceObjects;
    public GameObject m_AnnouncementObjects;
    public GameObject m_ServerListObjects;

    public ServerCard m_CurrentServerCard;
    public UIGrid m_ServerCardGrid;
    private List<ServerCard> mListServerCard;

    public AnnounceTitleCard m_AnnounceTitleCardPrefab;
    public UITable m_TblAnnouncementTitles;
    private List<AnnounceTitleCard> mListAnnounceTitle = new List<AnnounceTitleCard>();

    public UILabel m_LblAnnouncementContent;
    public UILabel m_lblTitle;

    private LoginMode mLoginMode;

    private ServerData mCurrentServerData;
    private ServerData mLastPlayServerData;
    private List<ServerData> mListServerData;
    /// <summary>
    /// Server entered at the last login this session; -1 until then and after Clear. When it
    /// matches the last-played server, Init skips the screen.
    /// </summary>
    private static int sLastLoginServerId = -1;
    /// <summary>
    /// With no servers, or a last-played id missing from the list, Init shows the list. A found
    /// last-played server is entered directly if it is the only server or was entered earlier this
    /// session, and is preselected otherwise. With no last-played id, a single server is entered
    /// and otherwise the last one in the list is preselected.
    /// </summary>
    public void Init(LoginMode loginMode, EvtGetVirtualServers evtGetVirtualServers)
    {
        mLoginMode = loginMode;
        gameObject.SetActive(true);
        System.Action nextStep = null;

        mListServerData = XCPlayerManager.instance.mServerDataList;
        int serverNum = mListServerData.Count;
        if (serverNum == 0)
        {
            nextStep = ShowServerList;
        }
        else
        {
            int lastPlayServerId = evtGetVirtualServers.lastPlay;
            if (lastPlayServerId != -1)
            {
                foreach (ServerData sd in mListServerData)
                {
                    if (lastPlayServerId == sd.serverID)
                    {
                        mLastPlayServerData = sd;
                        break;
                    }
                }
                if (mLastPlayServerData == null)
                {
                    nextStep = ShowServerList;
                }
                else
                {
                    if(serverNum == 1 || sLastLoginServerId == lastPlayServerId)
                    {
                        mCurrentServerData = mLastPlayServerData;
                        DirectEnter();
                        return;
                    }
                    else
                    {
                        mCurrentServerData = mLastPlayServerData;
                        nextStep = ShowServerAndAnnouncement;
                    }
                }
            }
            else
            {
                if(serverNum==1)
                {
                    mCurrentServerData = mListServerData[0];
                    DirectEnter();
                    return;
                }
                else
                {
                    mCurrentServerData = mListServerData[serverNum - 1];
                    nextStep = ShowServerAndAnnouncement;
                }
            }
        }

        // A card is built from the m_CurrentServerCard template for every server, and the last
        // server in the list is flagged. With more than 8 cards, dragging is enabled so the grid
        // scrolls.
        mListServerCard = new List<ServerCard>(serverNum);

        if (serverNum > 0)
        {
            Transform parent = m_ServerCardGrid.transform;

            foreach (ServerData sdata in mListServerData)
            {
                ServerCard servercard = CocUIUtility.CreateInstance(m_CurrentServerCard, parent);
                servercard.Init(this, sdata, mLastPlayServerData, sdata == mListServerData[serverNum - 1]);
                mListServerCard.Add(servercard);

                if (serverNum > 8)
                {
                    UIDragObject dgo = servercard.GetComponent<UIDragObject>();
                    dgo.target = parent;
                    dgo.enabled = true;
                }
            }

            m_ServerCardGrid.repositionNow = true;
        }

        // Every path that reaches here has set nextStep; the other paths return early.
        nextStep();
    }

    /// <summary>
    /// Hides the screen and goes straight to OnStartClick once the chosen server's announcements
    /// are fetched or cached.
    /// </summary>
    private void DirectEnter()
    {
        gameObject.SetActive(false);
        EvtGetAnnouncement.GetFromCacheOrServer(mCurrentServerData.serverID, OnStartClick);
    }

    private void ShowServerAndAnnouncement()
    {
        // If the list is open it flies out once; the onFinished check keeps a tween already under
        // way from being restarted.
        if (m_ServerListObjects.activeSelf)
        {
            TweenPosition s = m_ServerListObjects.GetComponent(typeof(TweenPosition)) as TweenPosition;

            if (s.onFinished == null)
            {
                s.onFinished = OnServerListFlyOut;
                s.Play(false);
                s.Reset();
            }
        }

        m_ServerAndAnnounceObjects.SetActive(true);
        m_AnnouncementObjects.SetActive(true);

        m_lblTitle.text = COCLocalization.L.FLT_ANNOUNCE;

        m_CurrentServerCard.Init(this, mCurrentServerData, mLastPlayServerData, mCurrentServerData == mListServerData[mListServerData.Count - 1]);
        m_TblAnnouncementTitles.gameObject.SetActive(false);

        // Shows a waiting text until OnAnnouncementReceived fills the content.
        m_LblAnnouncementContent.text = COCLocalization.L.MSG_WAITING;

        EvtGetAnnouncement.GetFromCacheOrServer(mCurrentServerData.serverID, OnAnnouncementReceived);
    }

    /// <summary>
    /// Refreshes every card's highlight against the current server, then plays the fly-in.
    /// OnServerListFlyIn hides the server and announcement panels when it ends.
    /// </summary>
    private void ShowServerList()
    {
        m_ServerListObjects.SetActive(true);

        m_lblTitle.text = COCLocalization.L.FLT_ENTERSERVERLIST;

        foreach (ServerCard servercard in mListServerCard)
        {
            servercard.SetAppearance(mCurrentServerData);
        }

        TweenPosition s = m_ServerListObjects.GetComponent(typeof(TweenPosition)) as TweenPosition;
        s.onFinished = OnServerListFlyIn;

        s.Play(true);
        s.Reset();
    }

    /// <summary>
    /// Highlights the matching row, shows its message, and fits the content collider to the label,
    /// anchored at its top-left. The loop uses the player's announcement count, so there must be at
    /// least that many title cards.
    /// </summary>
    public void ShowAnnouncement(Announcement anno)
    {
        int num = XCPlayerManager.instance.announcemnets.Count;
        for (int i = 0; i < num; ++i)
        {
            mListAnnounceTitle[i].SetAppearance(anno);
        }

        m_LblAnnouncementContent.text = anno.Message;
        m_LblAnnouncementContent.cachedTransform.localPosition = new Vector3(-122, 240, -1);

        Vector2 last = m_LblAnnouncementContent.relativeSize;
        BoxCollider col = m_LblAnnouncementContent.GetComponent<Collider>() as BoxCollider;
        col.center = new Vector3(last.x * 0.5f, -last.y * 0.5f, 0);
        col.size = new Vector3(last.x, last.y, 1);
    }

    private void OnStartClick()
    {
        gameObject.SetActive(false);
        PlayerData pd = XCPlayerManager.instance.Player;

        pd.SERVER_ID = mCurrentServerData.serverID;
        pd.SERVER_NAME = mCurrentServerData.name;


        // Remembered so a later Init this session can enter this server directly. The announcement
        // cache is cleared afterwards.
        sLastLoginServerId = mCurrentServerData.serverID;
        EvtGetAnnouncement.ClearCache();

        mLoginMode.StartLogin ();
    }

    /// <summary>
    /// A click while the list is closed opens it. A click inside the open list selects that server
    /// and returns to the server and announcement view.
    /// </summary>
    public void OnServerSelected(ServerData data)
    {
        if (!m_ServerListObjects.activeSelf)
        {
            ShowServerList();
        }
        else
        {
            mCurrentServerData = data;
            ShowServerAndAnnouncement();
        }
    }

    /// <summary>
    /// Reuses title cards: it creates more when announcements outnumber cards and hides the surplus
    /// otherwise. With 3 cards and 5 announcements two are created; with 5 cards and 3
    /// announcements the last two are hidden. An empty list changes nothing.
    /// </summary>
    private void OnAnnouncementReceived()
    {
        List<Announcement> announcements = XCPlayerManager.instance.announcemnets;
        int announcementNum = announcements.Count;

        if (announcementNum == 0) return;

        int annotitleNum = mListAnnounceTitle.Count;
        Transform parent = m_TblAnnouncementTitles.transform;

        if (annotitleNum < announcementNum)
        {
            for (int i = annotitleNum; i < announcementNum; ++i)
            {
                AnnounceTitleCard card = CocUIUtility.CreateInstance(m_AnnounceTitleCardPrefab, parent);
                mListAnnounceTitle.Add(card);
            }
        }
        else if (announcementNum < annotitleNum)
        {
            for (int i = announcementNum; i < annotitleNum; ++i)
            {
                mListAnnounceTitle[i].gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < announcementNum; ++i)
        {
            mListAnnounceTitle[i].gameObject.SetActive(true);
            mListAnnounceTitle[i].Init(announcements[i], parent, this);
        }

        parent.localPosition = new Vector3(-412, 240, 0);

        m_TblAnnouncementTitles.gameObject.SetActive(true);

        m_TblAnnouncementTitles.repositionNow = true;

        // The first announcement is shown by default, and the current time is saved as the news
        // timestamp.
        ShowAnnouncement(announcements[0]);

        XCSaveDataManager.instance.SaveTimeStamp(XCSaveDataManager.SAVETIMESTAMP.News, (int)EFUtility.UnixTimeStamp);
    }


    /// <summary>
    /// Each tween callback clears itself so it fires only once.
    /// </summary>
    private void OnServerListFlyIn(UITweener tw)
    {
        tw.onFinished = null;
        m_ServerAndAnnounceObjects.SetActive(false);
        m_AnnouncementObjects.SetActive(false);
    }

    private void OnServerListFlyOut(UITweener tw)
    {
        tw.onFinished = null;
        m_ServerListObjects.SetActive(false);
    }


    /// <summary>
    /// Forgets the last login server, so the next Init no longer skips the screen on that basis.
    /// </summary>
    public static void Clear()
    {
        sLastLoginServerId = -1;
    }
}
