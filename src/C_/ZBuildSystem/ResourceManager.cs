using UnityEngine;

// 贴图资源管理：离开某个界面后释放其不再使用的贴图
public class ResourceManager
{
	static ResourceManager sInstance;

	public static ResourceManager instance
	{
		get
		{
			if (sInstance == null)
				sInstance = new ResourceManager();
			return sInstance;
		}
	}

	// 该类界面已关闭，释放其贴图等不再被引用的资源
	public void Unload(TextureType type)
	{
		Resources.UnloadUnusedAssets();
	}
}
