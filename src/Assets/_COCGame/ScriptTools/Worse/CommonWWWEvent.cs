/*
 * Base for API messages: decode keeps RecvData in mResponseData and hands its "code" to response,
 * which by default requests a reset on any non-success code.
 */
using System;
using System.Collections;

public abstract class CommonWWWEvent : WWWMessage
{
	protected Hashtable mResponseData;

	protected CommonWWWEvent(string name)
	: base(name)
	{}

	protected CommonWWWEvent(string name, int send)
	{
		AddData("api_name", name);

		if (send == 1)
		{
			WorseAgent.PushMessage(this);
		}
	}

	public override void decode()
	{
		mResponseData = RecvData;
		int code = GetInteger("code");
		response(code);
	}

	protected virtual void response(int code)
	{
		if (code != (int)Global.ERRORTYPE.ERROR_SUCCEED)
			EFGlobal.instance.MessageNeedReset(code, "0");
	}

	protected bool IsValidCallback(Delegate cb)
	{
		if (cb == null)
			return false;

		object target = cb.Target;
		UnityEngine.Object origin = target as UnityEngine.Object;

		// A destroyed Unity object compares equal to null while its reference remains, so
		// callbacks on such targets are rejected.
		if (target is UnityEngine.Object && origin == null)
			return false;

		return true;
	}
}
