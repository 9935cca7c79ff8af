using UnityEngine;

// 全局单例组件的宿主：单例组件都挂在这个常驻对象上
public class XCSingletonManager : MonoBehaviour
{
	static XCSingletonManager sInstance;

	public static XCSingletonManager Instance
	{
		get { return sInstance; }
	}

	public static bool IsCreated
	{
		get { return sInstance != null; }
	}

	// 没有宿主时创建一个常驻的宿主对象
	public static void Init()
	{
		if (IsCreated)
			return;
		GameObject go = new GameObject("XCSingletonManager");
		DontDestroyOnLoad(go);
		go.AddComponent<XCSingletonManager>().Register();
	}

	void Awake()
	{
		Register();
	}

	void Register()
	{
		if (sInstance == null)
			sInstance = this;
	}

	void OnDestroy()
	{
		if (sInstance == this)
			sInstance = null;
	}

	// 取得（没有则添加）宿主上的单例组件
	public T Singleton<T>() where T : Component
	{
		T comp = GetComponent<T>();
		if (comp == null)
			comp = gameObject.AddComponent<T>();
		return comp;
	}
}
