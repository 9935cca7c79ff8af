/*
 * Logs in by device id. The setData overloads fill site and server ids from the player when they
 * are not given, add the version and a device description, and pass the request to
 * WorseAgent.LoginMethod. getData registers the returned t and u with WorseAgent, then maps the
 * login result to a DT_RET value, storing uid and nickname only on success. Each response also
 * registers the heartbeat.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using ValvaTix;

[AutoRecycle]
public class EvtDTLogin : WWWMessage
{
    public static bool IsLogined = false;

    public string u;
    public int t;
    public float OnAttackLeftTime;

    public EvtDTLogin()
    {
    }
    public void setData()
    {
        setData(XCPlayerManager.instance.Player.DT_ID);
    }

	public void setData(string dtId)
	{
		setData(dtId, XCPlayerManager.instance.Player.SITE_ID);
	}

	public void setData(string dtId, int st_id)
    {
		setData(dtId, st_id, XCPlayerManager.instance.Player.SERVER_ID);
	}

	public void setData(string dtId, int st_id, int server_id)
	{
		AddData("api_name", WorseAgent.ApiConstant.kLoginDevice);
		string version = Config.Version;
		AddData("site_id", st_id);
		AddData("device_id", dtId);
		AddData("server_id", server_id);
		// The version is sent converted by Record.ToIntVersion, while phone_type carries the raw
		// version string.
		AddData("version", ValvaTix.Replay.Record.ToIntVersion(version));
        AddData("phone_id", SystemInfo.deviceUniqueIdentifier);
		// Joins nine device fields with '#' in a fixed order: model, GPU name, version, GPU
		// version, GPU memory, shader level, OS, CPU type and system memory.
		AddData("phone_type",
			new StringBuilder(SystemInfo.deviceModel)
			.Append('#').Append(SystemInfo.graphicsDeviceName)
			.Append('#').Append(version)
			.Append('#').Append(SystemInfo.graphicsDeviceVersion)
			.Append('#').Append(SystemInfo.graphicsMemorySize)
			.Append('#').Append(SystemInfo.graphicsShaderLevel)
			.Append('#').Append(SystemInfo.operatingSystem)
			.Append('#').Append(SystemInfo.processorType)
			.Append('#').Append(SystemInfo.systemMemorySize)
			.ToString());

		WorseAgent.LoginMethod(SendData);
	}

    public Hashtable Data
    {
        get { return RecvData; }
    }

    public DT_RET getData()
    {
        int Login = Convert.ToInt32(RecvData["login"]);
        int code = this.GetInteger("code");
        t = Convert.ToInt32(RecvData["t"]);
        u = Convert.ToString(RecvData["u"]);
        // t and u are registered before any status check, so every outcome registers them, errors
        // included.
        WorseAgent.Register(t, u);
        if (Login == (int)NetCodeHandler.definite.use_b)
        {
            // left_time must arrive boxed as a double; unboxing any other numeric type straight to
            // double throws.
            OnAttackLeftTime = (float)((double)RecvData["left_time"]);
            return DT_RET.UNDER_ATTACK;
        }
        else if (Login == (int)NetCodeHandler.definite.version_e)
        {
            return DT_RET.VERSION_ERROR;
        }
        else if (Login == (int)NetCodeHandler.definite.digest_e)
        {
            return DT_RET.MD5_ERROR;
        }
        else if (code == 9007)
        {
            return DT_RET.SERVER_ERROR;
        }

        XCPlayerManager.instance.Player.GUID = (string)RecvData["uid"];
        ValvaTix.Replay.Manager.ResetResultGot();
        XCPlayerManager.instance.Player.InitNickName((string)RecvData["nickname"]);
        return DT_RET.LOGION_SUCCESS;
    }

    public override bool IsSequenced
    {
        get { return false; }
    }
    public static void Clear()
    {
        IsLogined = false;
    }

    /// <summary>
    /// Base handling runs first, then the heartbeat is registered with true.
    /// </summary>
    public override void OnResponse(object o)
    {
        base.OnResponse(o);
        WorseAgent.RegisterHeartBeat(true);
    }

    public enum DT_RET
    {
        UNDER_ATTACK,
        VERSION_ERROR,
        MD5_ERROR,
        SERVER_ERROR,
        LOGION_SUCCESS,
    }
}
