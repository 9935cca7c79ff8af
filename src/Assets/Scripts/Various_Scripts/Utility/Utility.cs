using System;
using System.Collections.Generic;
using UnityEngine;

public static class Utility
{
	// 本地通知：同一类型只保留最新的一条
	class LocalNotification
	{
		public string title;
		public string body;
		public DateTime fireDate;
	}

	static readonly Dictionary<int, LocalNotification> sLocalNotifications = new Dictionary<int, LocalNotification>();

	public static bool DetectNetwork()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public static string[] Split(string text, string separator)
	{
		return text.Split(new string[] { separator }, StringSplitOptions.None);
	}

	public static void UpdateLocalNotification(int type, string title, string body, int seconds)
	{
		if (seconds <= 0)
		{
			sLocalNotifications.Remove(type);
			return;
		}
		sLocalNotifications[type] = new LocalNotification { title = title, body = body, fireDate = DateTime.Now.AddSeconds(seconds) };
	}

	public static void ClearLocalNotifications()
	{
		sLocalNotifications.Clear();
	}
}
