/*
 * Shows a scrollable announcement window: one card is built for each entry in
 * XCPlayerManager.instance.announcemnets, the cards are stacked downward, and a shared text board
 * shows the selected entry's message. Display opens the window and rebuilds the cards. Each card
 * gets this instance, so selection can go through OnClickChoice, which highlights the matching
 * card and dims the rest. Closing destroys the cards, may reactivate the fast battle log view, and
 * records a News timestamp.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnnounceLog : CocUIBase
{
    public GameObject AnnouncePrefab;
    public GameObject AnnounceParent;
    public UILabelEx AnnounceBoard;

    [System.NonSerialized]
    public UIDraggablePanel mDragPanel;

    public List<AnnounceCardUI> announceList = new List<AnnounceCardUI>();

    private static AnnounceLog _instance = null;
    /// <summary>
    /// Creates the window on first access, but returns null while TutWidgetReference.sInstance is
    /// null, so callers must handle a null result.
    /// </summary>
    public static AnnounceLog instance
    {
        get
        {
            if (null == _instance)
            {
                if (TutWidgetReference.sInstance == null)
                {
                    return null;
                }

                if (_instance == null)
                {
                    _instance = CocUIUtility.CreateUI<AnnounceLog>(
                            "Announce", null);
                }
            }
            return _instance;
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
        Destroy(gameObject);
    }

    /// <summary>
    /// The cards are separate instantiated objects, so they are destroyed here too and the list is
    /// emptied.
    /// </summary>
    private void OnDestroy()
    {
        GameObject t;
        foreach (AnnounceCardUI ant in announceList)
        {
            t = ant.gameObject;
            t.SetActive(false);
            Destroy(t);
        }
        announceList.Clear();
    }

    /// <param name="id">bulletin表中id字段，决定显示哪条公告</param>
    public void Display(int id = -1)
    {
        Open(true);
        DisplayAnnounce(id);
    }

    /// <param name="id">bulletin表中id字段，决定显示哪条公告</param>
    private void DisplayAnnounce(int id)
    {
        // Clears cards from any earlier call, so repeated Display calls do not stack duplicate
        // cards.
        GameObject t;
        foreach (AnnounceCardUI ant in announceList)
        {
            t = ant.gameObject;
            t.SetActive(false);
            Destroy(t);
        }
        announceList.Clear();

        if (mDragPanel == null)
        {
            mDragPanel = AnnounceBoard.transform.parent.GetComponent<UIDraggablePanel>();
        }
        // Cards are placed from y=190 downward, and each card's height plus a 10 gap is
        // subtracted. For example, heights 80 and 60 give positions 190, 100 and 30.
        float currentY = 190;
        for (int i = 0; i < XCPlayerManager.instance.announcemnets.Count; i++)
        {
            t = Instantiate(AnnouncePrefab) as GameObject;
            t.transform.parent = AnnounceParent.transform;
            t.transform.localScale = Vector3.one;
            AnnounceCardUI ae = t.GetComponent<AnnounceCardUI>();
            ae.InitAnnounce(XCPlayerManager.instance.announcemnets[i], AnnounceBoard, this);
            t.transform.localPosition = new Vector3(0, currentY, -1f);
            currentY -= ae.Height + 10;
            announceList.Add(ae);
        }

        // The first entry is selected by default. A matching id found below overrides this choice.
        if (XCPlayerManager.instance.announcemnets.Count > 0)
        {
            AnnounceBoard.text = XCPlayerManager.instance.announcemnets[0].Message;
            OnClickChoice(XCPlayerManager.instance.announcemnets[0].ID);
        }

        if (id != -1)
        {
            for (int i = 0; i < XCPlayerManager.instance.announcemnets.Count; i++)
            {
                // Entry IDs are strings, so the int id is compared as text. With -1 no search
                // runs, and with no match the first entry stays shown.
                if (XCPlayerManager.instance.announcemnets[i].ID == id.ToString())
                {
                    AnnounceBoard.text = XCPlayerManager.instance.announcemnets[i].Message;
                    // 设置BoxCollider位置和大小
                    Vector2 vec = AnnounceBoard.relativeSize;
                    AnnounceBoard.GetComponent<BoxCollider>().size = new Vector3(vec.x, vec.y, 1f);
                    // A centre of (x/2, -y/2) puts the box to the right of and below the board's
                    // origin, covering the text's measured size.
                    AnnounceBoard.GetComponent<BoxCollider>().center = new Vector3(vec.x * 0.5f, -vec.y * 0.5f, 0f);

                    AnnounceBoard.cachedTransform.localPosition = new Vector3(-232f, 186f, -15f);
                    OnClickChoice(XCPlayerManager.instance.announcemnets[i].ID);
                    break;
                }
            }
        }
    }

    void OnClickClose()
    {
        Close();
        GameObject t;
        foreach (AnnounceCardUI ant in announceList)
        {
            t = ant.gameObject;
            t.SetActive(false);
            Destroy(t);
        }
        announceList.Clear();

        if (EFGameManager.instance.NeedFastBattleLog)
        {
            BrareVioManager.instance.FastLogUI.SetActive(true);
        }

        EFGameManager.instance.NeedNews = false;
        // Stores the current Unix time under the News slot when the window is dismissed.
        XCSaveDataManager.instance.SaveTimeStamp(XCSaveDataManager.SAVETIMESTAMP.News, (int)EFUtility.UnixTimeStamp);
    }

    public void OnClickChoice(string id)
    {
        // Matches by string ID, so cards that share an ID are all highlighted.
        foreach (AnnounceCardUI ae in announceList)
        {
            if (ae.ID == id)
            {
                ae.SetActiveStatus(true);
            }
            else
            {
                ae.SetActiveStatus(false);
            }
        }
    }
}
