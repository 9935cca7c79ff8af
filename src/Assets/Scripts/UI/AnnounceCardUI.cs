/*
 * Lists one announcement title in a log; clicking it shows the message on a shared board and hands
 * the ID to the log, which can switch selection sprites through SetActiveStatus.
 */
using UnityEngine;

public class AnnounceCardUI : MonoBehaviour
{

    public UILabel txtTitle;
    public UISlicedSprite backGround;

    public string ID;
    public float Height;

    UILabelEx mAnnBorad;
    Announcement mAnnounce;
    AnnounceLog mLog;

    public void InitAnnounce(Announcement announce, UILabelEx annBoard, AnnounceLog log)
    {
        txtTitle.text = announce.Title;

        Vector3 localScale = backGround.transform.localScale;
        // Card height is the title's rendered height plus 20; e.g. a scale of 20 times a relative
        // height of 2 gives 40, so the card is 60 tall.
        localScale.y = 20 + System.Math.Abs(txtTitle.transform.localScale.y) * txtTitle.relativeSize.y;
        // The box collider is then given the same height and centred at minus half of it, so it
        // spans downward from the card's origin like the background.
        backGround.transform.localScale = localScale;
        (GetComponent<Collider>() as BoxCollider).size = new Vector3((GetComponent<Collider>() as BoxCollider).size.x, localScale.y, (GetComponent<Collider>() as BoxCollider).size.z);
        (GetComponent<Collider>() as BoxCollider).center = new Vector3(0f, -localScale.y / 2f, 0f);

        mAnnBorad = annBoard;
        mAnnounce = announce;
        mLog = log;
        Height = localScale.y;
        ID = announce.ID;
        
    }

    void OnAnnounceClick()
    {
        mAnnBorad.text = mAnnounce.Message;
        mLog.OnClickChoice(ID);
    }

    public void SetActiveStatus(bool isSelect)
    {
        if (isSelect)
        {
            backGround.spriteName = "V2-ProgressYellow";
        }
        else
        {
            backGround.spriteName = "V2-ProgressGray";
        }
    }
}
