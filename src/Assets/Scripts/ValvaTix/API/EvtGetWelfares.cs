/*
 * Loads the welfare task list into XCPlayerManager's mWelfareDataList. Each entry takes its config
 * from getWelfareConfigData and is kept only when that config exists. The welfare UI is shown
 * afterwards unless setData was called with isPre true.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class EvtGetWelfares : WWWMessage    {
    private string api_name = "event.getWelfares";
    private bool isPreRead;

    public EvtGetWelfares() {
    }

    public void setData(bool isPre) {
        AddData("api_name", api_name);
        isPreRead = isPre;
    }

    public void getData() {
        List<WelfareData> list = XCPlayerManager.instance.mWelfareDataList;
        // Cleared before the code is checked, so a failed reply leaves the list empty.
        list.Clear();
        int code = Convert.ToInt32(RecvData["code"]);
        if (code == (int)XWWWResultValue.SUCCEED) {
            ArrayList data = RecvData["data"] as ArrayList;
            for (int i = 0; i < data.Count; i++) {
                WelfareData welfareData = new WelfareData();
                Hashtable dt = data[i] as Hashtable;
                welfareData.mWelfareID = (EFObjectID)Convert.ToInt32(dt["id"]);
                welfareData.mWelfareEndLeftTime = Convert.ToInt32(dt["end_time"]);
                welfareData.mRewardEndLeftTime = Convert.ToInt32(dt["reward_time"]);
                welfareData.mCurScore = (WorseInt)Convert.ToInt32(dt["score"]);
                welfareData.mReceiveScore = (WorseInt)Convert.ToInt32(dt["get_score"]);
                welfareData.mStatus = (WelFareStatus)Convert.ToInt32(dt["status"]);
                welfareData.mConfigData = XCPlayerManager.instance.getWelfareConfigData(welfareData.mWelfareID);
                // For WEL_Accumulative, "reset" takes priority; every other entry, or one without
                // "reset", uses "pay" when present. With neither key, mJoinRequire is left unset.
                if (welfareData.mWelfareID == EFObjectID.WEL_Accumulative && dt.ContainsKey("reset")) {
                    welfareData.mJoinRequire = (WorseInt)Convert.ToInt32(dt["reset"]);   
                }
                else if(dt.ContainsKey("pay")) {
                    welfareData.mJoinRequire = (WorseInt)Convert.ToInt32(dt["pay"]);   
                }
                
                // Entries without config data are dropped.
                if (welfareData.mConfigData != null) {
                    list.Add(welfareData);
                }
            }
        }
        // A pre-read fills the list but does not open the UI.
        if (isPreRead) {
            return;
        }
        WelfareUI.instance.ShowWelfare(false);
    }
}
