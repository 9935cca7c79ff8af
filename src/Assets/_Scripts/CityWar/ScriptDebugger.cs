using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// 脚本调试记录：Begin/End之间用Log、IsNull记下关键值，出错时Flush把记录作为日志发出
/// </summary>
public static class ScriptDebugger
{
	private static readonly Stack<string> sSections = new Stack<string>();
	private static readonly StringBuilder sRecord = new StringBuilder();

	public static void Begin(string tag)
	{
		if (sSections.Count == 0)
		{
			sRecord.Length = 0;
		}
		sSections.Push(tag);
		sRecord.Append('[').Append(tag).Append(']');
	}

	public static void Log(string key, object value)
	{
		sRecord.Append(' ').Append(key).Append('=').Append(value);
	}

	public static void IsNull(string key, object value)
	{
		Log(key, value == null || value.Equals(null) ? "null" : "ok");
	}

	public static void Flush()
	{
		if (sRecord.Length > 0)
		{
			SendLog(sRecord.ToString());
			sRecord.Length = 0;
		}
	}

	public static void End()
	{
		if (sSections.Count > 0)
		{
			sSections.Pop();
		}
		if (sSections.Count == 0)
		{
			sRecord.Length = 0;
		}
	}

	public static void SendLog(string text)
	{
		Debug.LogError(text);
		EFFileLog fileLogger = EFGlobal.instance != null ? EFGlobal.instance.GetComponent<EFFileLog>() : null;
		if (fileLogger != null)
		{
			fileLogger.LogCallBack(text, string.Empty, LogType.Error);
		}
	}
}
