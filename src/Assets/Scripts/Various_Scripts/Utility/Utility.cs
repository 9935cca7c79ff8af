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

	static AndroidJavaClass sJavaClass;

	// 游戏的Android插件类（统计等平台功能）
	public static AndroidJavaClass JavaClass
	{
		get
		{
			if (sJavaClass == null)
				sJavaClass = new AndroidJavaClass("com.lanvenor.sdkproxy3.BaseProxy");
			return sJavaClass;
		}
	}

	// 只换图，不改变大小
	public static void SetSpriteName(UISprite sprite, string name)
	{
		if (sprite.spriteName != name)
			sprite.spriteName = name;
	}

	// 0.15f -> "15%"，digits为小数位数
	public static string ToPercentString(float value, int digits)
	{
		return (value * 100f).ToString("F" + digits) + "%";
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

	public static bool IsNullOrEmpty<T>(ICollection<T> list)
	{
		return list == null || list.Count == 0;
	}

	public static void ClearChildren(Transform parent)
	{
		for (int i = parent.childCount - 1; i >= 0; i--)
		{
			GameObject child = parent.GetChild(i).gameObject;
			child.transform.parent = null;
			UnityEngine.Object.Destroy(child);
		}
	}

	// 返回true表示组件是新建的
	public static bool GetOrCreateComponent<T>(Component owner, out T comp) where T : Component
	{
		comp = owner.GetComponent<T>();
		if (comp != null)
			return false;
		comp = owner.gameObject.AddComponent<T>();
		return true;
	}

	// 换图并按图片原始比例缩放，最长边为maxSize(<=0时取当前最长边)；enlarge为false时小图不放大
	public static void SetSpriteNameMaxSize(UISprite sprite, string name, float maxSize = 0f, bool enlarge = true)
	{
		Transform t = sprite.transform;
		if (maxSize <= 0f)
			maxSize = Mathf.Max(t.localScale.x, t.localScale.y);
		sprite.spriteName = name;
		sprite.MakePixelPerfect();
		Vector3 size = t.localScale;
		float longest = Mathf.Max(size.x, size.y);
		if (longest <= 0f || (!enlarge && longest <= maxSize))
			return;
		float k = maxSize / longest;
		t.localScale = new Vector3(size.x * k, size.y * k, 1f);
	}

	// 按图片原始像素大小再缩放scale倍
	public static void MakePixelPerfectAndScale(UIWidget widget, float scale)
	{
		widget.MakePixelPerfect();
		Transform t = widget.cachedTransform;
		Vector3 size = t.localScale;
		t.localScale = new Vector3(size.x * scale, size.y * scale, size.z);
	}

	// 调用系统分享：文字及可选的图片文件
	public static void Share(string text, string imagePath)
	{
		JavaClass.CallStatic("Share", text, imagePath);
	}
}
