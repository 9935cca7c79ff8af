// Stand-in for Unity's Resources: loads the assets under src/Resources as copied beside the program.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_Bytes;

		public TextAsset()
		{
			m_Bytes = new byte[0];
		}

		internal TextAsset(byte[] bytes)
		{
			m_Bytes = bytes;
		}

		public byte[] bytes { get { return m_Bytes; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
	}

	public static class Resources
	{
		internal static string Root
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		static readonly Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = path + "|" + systemTypeInstance.FullName;
			Object o;
			if (sLoaded.TryGetValue(key, out o) && o)
				return o;
			o = AssetReader.Read(path, systemTypeInstance);
			if (o != null)
				sLoaded[key] = o;
			return o;
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> list = new List<Object>();
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir))
				return list.ToArray();
			foreach (string f in Directory.GetFiles(dir))
			{
				string rel = Path.Combine(path, Path.GetFileNameWithoutExtension(f)).Replace('\\', '/');
				Object o = Load(rel, systemTypeInstance);
				if (o != null && !list.Contains(o))
					list.Add(o);
			}
			return list.ToArray();
		}

		public static Object[] LoadAll(string path)
		{
			return LoadAll(path, typeof(Object));
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o);
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(sLoaded))
			{
				if (ReferenceEquals(kv.Value, assetToUnload))
					sLoaded.Remove(kv.Key);
			}
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { isDone = true };
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			return Array.ConvertAll(FindObjectsOfTypeAll(typeof(T)), o => (T)o);
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (GameObject go in GameObject.sAll)
			{
				if (type.IsInstanceOfType(go))
					list.Add(go);
				list.AddRange(go.GetComponents(type));
			}
			foreach (Object o in sLoaded.Values)
			{
				if (type.IsInstanceOfType(o) && !list.Contains(o))
					list.Add(o);
			}
			return list.ToArray();
		}
	}
}
