using UnityEngine;
using System.Collections.Generic;

public class EmpireGiftData
{
    public int giftID;                        //礼物id
    public int gem;                           //需要的宝石数量
    public int leftNumber;                    //剩余次数
    public EmpireGiftDetailData sender;                 //发送者信息
    public long endTime;                      //截至时间
    public int curStatus;                     //当前状态 -1未接收 1已接收 0截至
    public long requestBenListTime;
    public List<EmpireGiftDetailData> benList;//领取者信息
}
