/*
 * Buys a shop item as a gift for another player and handles the reply in OnResponse. setData
 * remembers the shop code so the analytics event can name it later. On code 0 the new gem total is
 * applied, the spend is logged, a success tip is shown and the gift UI's gem display is refreshed.
 * Codes -11 and -12 show failure tips formatted with the server's v value; any other code shows a
 * generic failure.
 */
using UnityEngine;
using System;

public class EvtSendGift : WWWMessage
{
    #region local variables
    // private
    private EFObjectID shopCode;

    //public
    public int retGem;
    #endregion

    #region public methods

    //---------------------------------------------------------------------------
    public EvtSendGift()
    {
    }

    //---------------------------------------------------------------------------
    public void setData(string receive_id, EFObjectID shop_code)
    {
        AddData("api_name", "shop.sendGift");
        AddData("receive_id", receive_id);
        AddData("shop_code", (int)shop_code);
        shopCode = shop_code;

        ProcessingMask.Show(null);
    }

    //---------------------------------------------------------------------------
    public override void OnResponse(object o)
    {
        // The base handler runs first, before the code is read below.
        base.OnResponse(o);

        // The mask shown in setData is hidden before any result is handled, so every branch below
        // runs without it.
        ProcessingMask.Hide();

        PopupTips popup = EFGlobal.instance.popupTips;

        var code = GetInteger("code");
        switch (code)
        {
            case 0:
                var oldGem = XCPlayerManager.instance.Player.GetGem();
                retGem = Convert.ToInt32(RecvData["gem"]);
                XCPlayerManager.instance.Player.InitGem(retGem);

                // The label joins "S", the shop code enum's text and the gems spent. With oldGem
                // 120 and retGem 90, the suffix is 30.
                FlurryManager.LogEvent(FlurryManager.EventType.DiamondConsume,
                    "S" + shopCode + (oldGem - retGem),
                    EFCamera.instance.buildSceneManager.townCenter.level.ToString());

                popup.PushTip(COCLocalization.L.CT_SendGiftComplete, Color.green);

                SendGiftUI.instance.RefreshGem();
                break;
            case -11: popup.PushTip(string.Format(COCLocalization.L.CT_SendGiftFailTown, GetInteger("v"))); break;
            case -12: popup.PushTip(string.Format(COCLocalization.L.CT_SendGiftFailAP, GetInteger("v"))); break;
            default: popup.PushTip(COCLocalization.L.CT_SendGiftFail); break;
        }
    }
    #endregion
}
