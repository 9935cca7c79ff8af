// Stand-in for Unity's scene management: a scene is built by the host (PlayerLoop.SceneBuilder) when loaded.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		internal string m_Name;
		internal int m_Index;

		public string name { get { return m_Name; } }
		public int buildIndex { get { return m_Index; } }
	}

	public static class SceneManager
	{
		static Scene sActive;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		internal static void SetActive(string name, int index)
		{
			sActive.m_Name = name;
			sActive.m_Index = index;
		}

		internal static void RaiseLoaded()
		{
			if (sceneLoaded != null)
				sceneLoaded(sActive, LoadSceneMode.Single);
		}

		public static Scene GetActiveScene()
		{
			return sActive;
		}

		public static void LoadScene(string sceneName)
		{
			PlayerLoop.RequestScene(sceneName, -1);
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			PlayerLoop.RequestScene(null, sceneBuildIndex);
		}

	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
