/*
 * Sends the client type, Config.Version and an md5 string for checking. getData returns false only
 * when "check_res" is "error". A missing value converts to an empty string and so returns true.
 */
using System;

public class EvtGetServerUT : WWWMessage {
    private string api_name = "api.checkClientFile";

    public EvtGetServerUT() {
    }

    public void setData(string md5) {
        AddData("api_name", api_name);
        AddData("client_type", "android");
        AddData("client_version", Config.Version);
        AddData("client_md5", md5);
    }

    public bool getData() {
        string str = Convert.ToString(RecvData["check_res"]);
        if (str == "error") {
            return false;
        }
        else {
            return true;
        }
    }
}
