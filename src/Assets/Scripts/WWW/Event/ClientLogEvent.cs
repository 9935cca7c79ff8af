/*
 * Sends a client log record to api.clientLog as soon as it is built. Each constructor sets the log
 * field and then calls Send.
 */
using UnityEngine;
using System.Collections;

public class ClientLogEvent: WWWMessage
{
    public ClientLogEvent(string logString, string stackTrace)
    {        
        // The string form prefixes the local player GUID, then adds the message, the stack trace
        // and Config.Version on separate lines.
        string fullString = "L:" + XCPlayerManager.instance.Player.GUID + "\n";
        fullString += logString + "\n" + stackTrace + "\n" + Config.Version;
        AddData("log", fullString);
        Send();
    }

    public ClientLogEvent(ArrayList logArray)
    {
        AddData("log", logArray);
        Send();
    }

    public ClientLogEvent(string text)
    {
        AddData("log", text);
        Send();
    }

    void Send()
    {
        AddData("api_name", "api.clientLog");
        WorseAgent.SendMessage(this);
    }
}
