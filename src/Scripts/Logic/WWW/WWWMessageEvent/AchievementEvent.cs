/*
 * Builds the "mission.getAchievements" request and reads its reply in two independent parts. The
 * first part updates each known achievement's progress and recounts how many steps can be claimed.
 * The second part rebuilds the player's discount event list from the "sales" section. setData must
 * be called before the request is sent, and getData reads RecvData once the reply has arrived.
 * Achievements are updated only when "ret" is true, but the discount list is cleared every time
 * and refilled whenever "sales" is present.
 */
using System;
using System.Collections;
using CustomPlugins;

public class EvtGetAllMissions : WWWMessage
{
    string api_name = "mission.getAchievements";

    public EvtGetAllMissions() : base()
    {}

    public void setData()
    {
        // The endpoint name goes out as the "api_name" parameter, so this call must come before
        // the message is sent.
        AddData( "api_name", api_name );
    }

    public void getData()
    {
        Hashtable htRecv = RecvData;

        // A reply without "ret", or with ret false, leaves every achievement as it was and leaves
        // sClaimableCount at its old value.
        if ( htRecv.ContainsKey( "ret" ) && (bool)htRecv["ret"] )
        {
            // The count is reset here so that it holds only the total from this reply, not an
            // accumulation over several calls.
            AchievementPreData.sClaimableCount = 0;
            ArrayList array = htRecv["data"] as ArrayList;
            for ( int i=0; i<array.Count; i++ )
            {
                Hashtable htData = array[i] as Hashtable;
                int id = GetInteger( htData["id"] );
                int curValue = GetInteger( htData["value"] );
                int comStep = GetInteger( htData["compelete_lv"] );

                // Ids with no local definition are skipped and add nothing to the claimable count.
                AchievementBasePreData data = AchievementPreData.GetData( id );
                if ( data != null )
                {
                     data.RawCurrentValue = curValue;
                     data.CompletedStep = (WorseInt)comStep;
                     // UpdateTouchedStep runs after RawCurrentValue is set, so TouchedStep
                     // reflects the value that just arrived.
                     data.UpdateTouchedStep();

                     // The number of steps reached minus the steps already completed is what can
                     // be claimed. For example, touched step 5 with completed step 3 adds 2, while
                     // touched 3 with completed 3 adds nothing.
                     int numClaimable = (int)data.TouchedStep - comStep;
                    if (numClaimable > 0)
                    {
                        AchievementPreData.sClaimableCount += numClaimable;
                    }
                }
            }
            // This runs once after every achievement has been applied, using the player's current
            // achieve point total.
            AchievementPreData.UpdateAchievementMax(10, XCPlayerManager.instance.Player.GetAcheivePoint());
        }

        // The list is cleared before the "sales" check, so a reply without that key leaves no
        // discount events at all.
        XCPlayerManager.instance.eventDataList.Clear();
        if (htRecv.ContainsKey("sales"))
        {
            ArrayList arrSales = htRecv["sales"] as ArrayList;
            foreach (Hashtable htSales in arrSales)
            {
                int type = Convert.ToInt32(htSales["type"]);
                EFObjectID target = (EFObjectID)Convert.ToInt32(htSales["tar"]);
                int disType = Convert.ToInt32(htSales["vt"]);
                int disVal = Convert.ToInt32(htSales["val"]);
                int startTime = Convert.ToInt32(htSales["start"]);
                int endTime = Convert.ToInt32(htSales["end"]);
                DiscntEventData disData = new DiscntEventData();
                // The target id is converted with TID_S2C. Converted ids strictly between 800 and
                // 805 (801 to 804) become a magic cost discount, and every other id becomes an
                // army cost discount.
                if (type == 1)  //军队费用
                {
                    disData.targetID = EFUtility.TID_S2C((int)target);
                    if ((int)disData.targetID > 800 && (int)disData.targetID < 805)
                    {
                        disData.eventType = DiscountEventType.MagicCostDiscount;
                    }
                    else
                    {
                        disData.eventType = DiscountEventType.ArmyCostDiscount;
                    }
                }
                else if (type == 2) //英雄恢复
                {
                    disData.eventType = DiscountEventType.HeroRecoverDiscount;
                    // A hut target is stored as ID_None. Any other target is kept as sent.
                    if (target == EFObjectID.BID_Hut)
                    {
                        disData.targetID = EFObjectID.ID_None;
                    }
                    else
                    {
                        disData.targetID = target;
                    }
                }
                else if (type == 3) //挑战费用
                {
                    // Challenge discounts set no targetID, so it keeps the value it was created
                    // with.
                    disData.eventType = DiscountEventType.ChallengeDiscount;
                }
                else if (type == 4) //升级费用
                {
                    // Only barracks and temple targets map to an upgrade discount. For any other
                    // target, continue drops the entry before it is added.
                    if (target == EFObjectID.BID_Barracks)
                    {
                        disData.eventType = DiscountEventType.ArmyUpDiscount;
                    }
                    else if (target == EFObjectID.BID_Temple)
                    {
                        disData.eventType = DiscountEventType.MagicUpDiscount;
                    }
                    else
                    {
                        continue;
                    }
                }
                else if (type == 5) //购买价格
                {
                    // The && tests bind tighter than ||, so each branch means "inside the range,
                    // or this building". For example, 6030 or barracks gives gem, 9010 or treasure
                    // house gives red, and 9505 or laboratory gives medal. Anything else is
                    // dropped.
                    if ((int)target >= 6000 && (int)target <= 6060 || target == EFObjectID.BID_Barracks)
                    {
                        disData.eventType = DiscountEventType.ShopGemDiscount;
                    }
                    else if ((int)target >= 9000 && (int)target <= 9025 || target == EFObjectID.BID_TreasureHouse)
                    {
                        disData.eventType = DiscountEventType.ShopRedDiscount;
                    }
                    else if((int)target >= 9500 && (int)target <= 9513 || target == EFObjectID.BID_Laboratory)
                    {
                        disData.eventType = DiscountEventType.ShopMedalDiscount;
                    }
                    else
                    {
                        continue;
                    }
                    //价格都是百分百折，类型放在target里
                    if (target == EFObjectID.BID_Barracks || target == EFObjectID.BID_TreasureHouse || target == EFObjectID.BID_Laboratory)
                    {
                        if (disType == 1)
                        {
                            disData.targetID = EFObjectID.ID_None;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        disData.targetID = target;
                    }
                }
                else if (type == 6) //产量
                {
                    // Only gold mine and farm targets give a production boost. Any other target is
                    // dropped.
                    if (target == EFObjectID.BID_GoldMine)
                    {
                        disData.eventType = DiscountEventType.GoldProductUp;
                    }
                    else if (target == EFObjectID.BID_Farm)
                    {
                        disData.eventType = DiscountEventType.FoodProductUp;
                    }
                    else
                    {
                        continue;
                    }
                }
                else if (type == 7) //购买帝国礼包
                {
                    // A hut target sets both the gift discount type and the hut as its target.
                    if (target == EFObjectID.BID_Hut)
                    {
                        disData.eventType = DiscountEventType.EmpireGiftDiscount;
                        disData.targetID = EFObjectID.BID_Hut;
                    }
                }
                // The timing and value fields are shared by every entry that was not dropped by a
                // continue above.
                disData.startTime = (WorseInt)startTime;
                disData.endTime = (WorseInt)endTime;
                disData.discountType = disType;
                disData.discountValue = (WorseInt)disVal;
                XCPlayerManager.instance.eventDataList.Add(disData);
            }
        }
    }
}
