using UnityEngine;

// 游戏重置相关：全局对象跨场景保留，重置回到登录场景后仍然存在
public static class GameResetUtility
{
	public static void MarkAsGlobal(GameObject go)
	{
		if (go.transform.parent != null)
			go.transform.parent = null;
		Object.DontDestroyOnLoad(go);
	}
}
