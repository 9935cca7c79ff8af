/*
 * Fills a compact card for an upcoming daily discount event. It has a title from the same
 * localized keys as DailyEventSubCard, an icon from that class's shared static SetIcon, and a
 * countdown to the event's start. Init must run before Update, and once the event is no longer the
 * next one, Update calls Init on the owning DailyEventCard.
 */
using UnityEngine;
using COCLocalization;
using ValvaTix;

public class DailyEventSubCardS : MonoBehaviour
{
    public UILabelEx eventTitle;
    public UILabelEx leftTime;
    public UISprite iconTitle;
    public Transform avaterRoot;
    public UILabelEx lblNum;

    private DiscntEventData mEvtData;
    private DailyEventCard mRootCard;

    public DailyEventSubCardS()
    {
    }

    public void Init(DiscntEventData evtData, DailyEventCard rootCard)
    {
        mRootCard = rootCard;
        mEvtData = evtData;

        if(evtData.eventType == DiscountEventType.ArmyCostDiscount || evtData.eventType == DiscountEventType.MagicCostDiscount)
        {
            eventTitle.text = string.Format(L.GetString("DAILY_" + evtData.eventType.ToString() + "Title"), CocUIUtility.ConvertToObjectName(evtData.targetID));
        }
        else
        {
            eventTitle.text = L.GetString("DAILY_" + evtData.eventType.ToString() + "Title");
        }

        DailyEventSubCard.SetIcon(evtData.eventType, evtData.targetID, iconTitle, avaterRoot, lblNum);
    }

    void Update()
    {
        if(mEvtData.isNextEvent())
        {
            leftTime.text = EFUtility.ConvertToStringShort((int)((int)mEvtData.startTime - EFGlobal.ServerTimeStamp));
        }
        else
        {
            mRootCard.Init();
        }
    }
}
