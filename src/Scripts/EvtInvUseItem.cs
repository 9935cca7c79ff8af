using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ValvaTix;

/// <summary>
/// 使用道具：对英雄、建筑、资源、聊天、改名等目标使用一个道具
/// </summary>
public class EvtInvUseItem : WWWMessage
{
    private const string api_name = "item.useItem";

    /// <summary>
    /// 使用的目标类型，取值与EvtInvUseGift.ToWhat一致
    /// </summary>
    public enum ToWhat
    {
        Hero = 1,
        Building = 2,
        Gift = 3,
        Rseource = 4,
        Chat = 5,
        FreeChat = 6,
        ChangeName = 7,
        Iron = 8,
        HeroRecover = 9,
        WarRecover = 10,
        Skill = 11,
        SoldierReturn = 12,
        Lantern = 13,
    }

    private ToWhat mToWhat;
    private int mTarget;
    private UIItemRef mSelectItem;
    private object[] mArgs;

    public override void encode()
    {
        base.encode();
        AddData("api_name", api_name);
    }

    public void setTargetAndGuid(ToWhat to, string item_guid, UIItemRef selectItem = null)
    {
        setTargetAndGuid(to, 0, item_guid, selectItem);
    }

    /// <summary>
    /// target: 英雄ID、建筑ID等；selectItem: 背包里被使用的道具，成功后数量减一；args: 附加参数（如新昵称）
    /// </summary>
    public void setTargetAndGuid(ToWhat to, int target, string item_guid, UIItemRef selectItem = null, params object[] args)
    {
        mToWhat = to;
        mTarget = target;
        mSelectItem = selectItem;
        mArgs = args;

        AddData("type", (int)to);
        AddData("target_id", target);
        AddData("item_guid", item_guid);
        if (args != null && args.Length > 0)
        {
            AddData("args", new ArrayList(args));
        }
    }

    public int Code
    {
        get
        {
            if (!RecvData.ContainsKey("code"))
                return 0;
            return Convert.ToInt32(RecvData["code"]);
        }
    }

    public override void decode()
    {
        base.decode();
        ProcessingMask.Hide();

        int code = Code;
        if (code == 0)
        {
            reinitItems();
        }
        else if (code == -4)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_BoxGetItemConfigNotExit, Color.red);
        }
        else if (code == -5)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IET_LanternOpenFail, Color.red);
        }
        else if (code == -6)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_BoxGetBagFull, Color.red);
        }
        else if (code < 0)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_ActionFailure, Color.red);
        }
    }

    /// <summary>
    /// 扣除用掉的道具，收下返还的资源和道具
    /// </summary>
    private void reinitItems()
    {
        PlayerData player = XCPlayerManager.instance.Player;
        UIHerosAndBags bag = UIHerosAndBags.sInstance;

        if (mSelectItem != null && bag != null)
        {
            bag.itemUsed(mSelectItem);
        }
        else if (RecvData["item"] is Hashtable)
        {
            XCItemDataManager.Instance.removeItemWithCheck(ItemReflector.getCustomObjectFromJsonData<Item>(RecvData["item"] as Hashtable));
            if (bag != null)
            {
                bag.reload(-1);
            }
        }

        if (RecvData.ContainsKey("gem"))
            player.InitGem(GetInteger("gem"));
        if (RecvData.ContainsKey("gold"))
            player.InitGold(GetInteger("gold"));
        if (RecvData.ContainsKey("oil"))
            player.InitFood(GetInteger("oil"));

        List<Item> items = XCItemDataManager.CollectLoots(this);
        if (items != null && items.Count > 0)
        {
            EFGlobal.instance.popupItems.pushItems(items, COCLocalization.L.ITEM_ObtainItems);
        }

        switch (mToWhat)
        {
            case ToWhat.Hero:
                if (mSelectItem != null && !HeroUI.isNull())
                    HeroUI.instance.AddExp(((ConsumableConfig)mSelectItem.itRef.ItCf).effects);
                break;
            case ToWhat.ChangeName:
                player.SetNickName(Convert.ToString(mArgs[0]));
                break;
            case ToWhat.FreeChat:
                if (mArgs.Length > 0 && mArgs[0] is EZProtocol.CSBattleLogWorld)
                    XCSocketMessageCenter.instance.SendBattleLogWorld((EZProtocol.CSBattleLogWorld)mArgs[0]);
                break;
            case ToWhat.WarRecover:
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_WarBloodSuccess, Color.green);
                break;
            case ToWhat.HeroRecover:
                HeroData hero = null;
                if (player.heroDict.TryGetValue((EFObjectID)mTarget, out hero))
                    hero.recoverStartTime = (WorseInt)GetInteger("recover_start_time");
                break;
            case ToWhat.Building:
                EFBuilding building = EFCamera.instance.buildSceneManager.GetObjectFromID(mTarget) as EFBuilding;
                if (building != null)
                    building.SetUpgradeEndTime(GetInteger("update_end_time"));
                break;
            case ToWhat.Lantern:
                ArrayList answers = RecvData["answers"] as ArrayList;
                LanternUI lantern = BrareVioManager.instance.buildUI.lanternPart;
                if (answers != null)
                    lantern.Init(GetInteger("id"), GetString("question"), (string[])answers.ToArray(typeof(string)));
                else
                    lantern.Init(GetInteger("id"), GetString("question"), GetString("answers"));
                break;
        }
    }
}
