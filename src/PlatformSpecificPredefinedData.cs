/*
 * Holds arrays of strings, ints and floats as an asset. Instance loads it by resource name through
 * GameDataLoader on first use and caches it.
 */
using UnityEngine;

public class PlatformSpecificPredefinedData : ScriptableObject {

	public string[] m_StringValues;
	public int[] m_IntValues;
	public float[] m_FloatValues;

	//singleton
	static PlatformSpecificPredefinedData _instance = null;
	public static PlatformSpecificPredefinedData Instance {
		get {
			if (null == _instance) {
				_instance = GameDataLoader.Load<PlatformSpecificPredefinedData> ("PlatformSpecificPredefinedData");
			}
			return _instance;
		}
	}
}
