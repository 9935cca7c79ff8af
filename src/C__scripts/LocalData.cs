using UnityEngine;
using System;

/// <summary>
/// 存放在Resources中的配置数据（单例），资源名取ResourceNameAttribute，否则取类名
/// </summary>
public class LocalData<T> : ScriptableObject where T : LocalData<T> {
	protected static T _inst;
	
	public static T Instance {
		get {
			if(_inst == null)
				Load();
			return _inst;
		}
	}
	
	public static T GetInstance() {
		return Instance;
	}
	
	public static void Unload() {
		_inst = null;
	}
	
	protected virtual void Init() {
	}
	
	static void Load() {
		Type type = typeof(T);
		var attrs = (ResourceNameAttribute[])type.GetCustomAttributes(typeof(ResourceNameAttribute), false);
		string name = attrs.Length > 0 ? attrs[0].Name : type.Name;
		T inst = Resources.Load(name, type) as T;
		if(inst == null)
			throw new InvalidOperationException("Missing resource " + name + " (" + type.Name + ")");
		_inst = inst;
		try {
			inst.Init();
		}
		catch {
			_inst = null;
			throw;
		}
	}
}
