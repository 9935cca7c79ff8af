/*
 * Provides one hidden GameObject that survives scene loads, carries global components and relays
 * Unity's Update, LateUpdate and OnApplicationPause callbacks to delegate fields. Handlers are
 * added and removed through static methods that read Instance, so the first use creates the
 * object. ClearAll tears down the object's children and components but leaves the object itself.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GlobalMonoBehaviour : MonoBehaviour
{
	public enum EventType
	{
		Update,
		LateUpdate,
		OnApplicationPause
	}

	System.Action UpdateEvent;
	System.Action LateUpdateEvent;
	System.Action<bool> OnApplicationPauseEvent;

	static GlobalMonoBehaviour sInstance;
	public static GlobalMonoBehaviour Instance
	{
		get
		{
			if (sInstance == null)
				sInstance = GetInstance<GlobalMonoBehaviour>();
			return sInstance;
		}
	}

	/// <summary>
	/// Looks the object up by its root path and, when it is absent, creates it with
	/// DontDestroyOnLoad and DontSave. It then returns the existing T component or adds one.
	/// </summary>
	public static T GetInstance<T>() where T : Component
	{
		GameObject globalMonoBehaviourObject = GameObject.Find("/__GlobalMonoBehaviour");
		if (globalMonoBehaviourObject == null)
		{
			globalMonoBehaviourObject = new GameObject("__GlobalMonoBehaviour");
			DontDestroyOnLoad(globalMonoBehaviourObject);
			globalMonoBehaviourObject.hideFlags = HideFlags.DontSave;
		}

		T instance = globalMonoBehaviourObject.GetComponent<T>();
		if (instance == null)
			instance = globalMonoBehaviourObject.AddComponent<T>();
		
		return instance;
	}

	void Update()
	{
		if (UpdateEvent != null)
			UpdateEvent();
	}

	void LateUpdate()
	{
		if (LateUpdateEvent != null)
			LateUpdateEvent();
	}

	void OnApplicationPause(bool isPause)
	{
		if (OnApplicationPauseEvent != null)
			OnApplicationPauseEvent(isPause);
	}

	/// <summary>
	/// Adding the same delegate twice is ignored because the invocation list is checked first. This
	/// overload handles only Update and LateUpdate; any other type does nothing.
	/// </summary>
	public static void RegisterEvent(EventType type, System.Action dg)
	{
		System.Action e = null;
		switch (type)
		{
		case EventType.Update: e = Instance.UpdateEvent; break;
		case EventType.LateUpdate: e = Instance.LateUpdateEvent; break;
		}
		if (e != null)
		{
			var list = e.GetInvocationList();
			for (int i = 0; i != list.Length; ++i)
				if (list[i].Equals(dg))
					return;
		}
		switch (type)
		{
		case EventType.Update: Instance.UpdateEvent += dg; break;
		case EventType.LateUpdate: Instance.LateUpdateEvent += dg; break;
		}
	}

	/// <summary>
	/// This overload handles only OnApplicationPause, with the same duplicate check.
	/// </summary>
	public static void RegisterEvent(EventType type, System.Action<bool> dg)
	{
		System.Action<bool> e = null;
		switch (type)
		{
		case EventType.OnApplicationPause: e = Instance.OnApplicationPauseEvent; break;
		}
		if (e != null)
		{
			var list = e.GetInvocationList();
			for (int i = 0; i != list.Length; ++i)
				if (list[i].Equals(dg))
					return;
		}
		switch (type)
		{
		case EventType.OnApplicationPause: Instance.OnApplicationPauseEvent += dg; break;
		}
	}

	public static void UnregisterEvent(EventType type, System.Action dg)
	{
		switch (type)
		{
		case EventType.Update: Instance.UpdateEvent -= dg; break;
		case EventType.LateUpdate: Instance.LateUpdateEvent -= dg; break;
		}
	}

	public static void UnregisterEvent(EventType type, System.Action<bool> dg)
	{
		switch (type)
		{
		case EventType.OnApplicationPause: Instance.OnApplicationPauseEvent -= dg; break;
		}
	}
	
	/// <summary>
	/// Does nothing if Instance was never read. Transforms are skipped because Unity does not allow
	/// destroying them. The component list includes this behaviour itself, and Destroy takes effect
	/// at the end of the frame.
	/// </summary>
	public static void ClearAll()
	{
		if (sInstance == null)
			return;
		
		foreach (Transform t in sInstance.transform)
			Destroy(t.gameObject);
		
		foreach (Component c in sInstance.GetComponents(typeof(Component)))
		{
			if (c is Transform)
				continue;

			Destroy(c);
		}
		
		sInstance.StopAllCoroutines();
	}
}
