// Stand-in for the Unity player's frame loop: Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, coroutines,
// Invoke and deferred Destroy, driven one frame at a time by the host program (player/) or a test.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		class Timer
		{
			public MonoBehaviour owner;
			public string method;
			public Action action;
			public float due;
			public float repeat;
		}

		static readonly List<Behaviour> sBehaviours = new List<Behaviour>();
		static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		static readonly List<Timer> sTimers = new List<Timer>();
		static readonly List<Object> sDestroyQueue = new List<Object>();
		static readonly Dictionary<string, MethodInfo> sMethods = new Dictionary<string, MethodInfo>();
		static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();
		static string sPendingScene;
		static float sFixedTime;
		static int sPendingIndex = -1;

		internal static int SceneHandle;
		internal static bool sLoading;

		/// <summary>Builds the root objects of a scene by name; set by the host.</summary>
		public static Action<string> SceneBuilder;

		/// <summary>The scene list of the build, in build order; set by the host.</summary>
		public static string[] Scenes = new string[0];

		public static int FrameCount { get; private set; }

		/// <summary>Set when the game calls Application.Quit.</summary>
		public static bool QuitRequested;

		/// <summary>Quits as the Unity player does: OnApplicationQuit reaches the behaviours of the active objects.</summary>
		public static void Quit()
		{
			QuitRequested = true;
			foreach (Behaviour b in sBehaviours.ToArray())
				if (Live(b))
					Call(b, "OnApplicationQuit");
		}

		internal static void Register(Behaviour b)
		{
			sBehaviours.Add(b);
		}

		internal static Type FindType(string name)
		{
			Type t;
			if (sTypes.TryGetValue(name, out t))
				return t;
			for (int pass = 0; pass < 2 && t == null; pass++)
			{
				foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					t = asm.GetType(name) ?? asm.GetType("UnityEngine." + name);
					if (t != null)
						break;
					if (pass == 0)
						continue;
					foreach (AssemblyName an in asm.GetReferencedAssemblies())
					{
						try
						{
							t = Assembly.Load(an).GetType(name);
						}
						catch (System.IO.IOException)
						{
						}
						if (t != null)
							break;
					}
					if (t != null)
						break;
				}
			}
			if (t != null)
				sTypes[name] = t;
			return t;
		}

		static MethodInfo Method(Type type, string name, int args, Type arg = null)
		{
			string key = type.FullName + ":" + name + ":" + args + ":" + arg;
			MethodInfo mi;
			if (sMethods.TryGetValue(key, out mi))
				return mi;
			for (Type t = type; t != null && mi == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == args && !m.IsGenericMethodDefinition && (arg == null || m.GetParameters()[0].ParameterType.IsAssignableFrom(arg)))
					{
						mi = m;
						break;
					}
				}
			}
			sMethods[key] = mi = mi ?? (arg != null ? Method(type, name, args) : null);
			return mi;
		}

		internal static void Call(object target, string name)
		{
			Invoke(target, name, null, false);
		}

		internal static object Invoke(object target, string name, object value, bool returnEnumerator)
		{
			MethodInfo mi = Method(target.GetType(), name, 0);
			object[] args = null;
			if (value != null || mi == null)
			{
				MethodInfo mi1 = Method(target.GetType(), name, 1);
				if (mi1 != null)
				{
					mi = mi1;
					args = new object[] { value };
				}
			}
			if (mi == null)
				return null;
			object r = Run(target, mi, args);
			if (!returnEnumerator && r is IEnumerator && target is MonoBehaviour)
				((MonoBehaviour)target).StartCoroutine((IEnumerator)r);
			return r;
		}

		internal static bool Deliver(MonoBehaviour target, string name, object value)
		{
			MethodInfo mi = Method(target.GetType(), name, value == null ? 0 : 1, value == null ? null : value.GetType()) ?? Method(target.GetType(), name, value == null ? 1 : 0);
			if (mi == null)
				return false;
			object[] args = mi.GetParameters().Length == 0 ? null : new object[] { value };
			object r = Run(target, mi, args);
			if (r is IEnumerator)
				target.StartCoroutine((IEnumerator)r);
			return true;
		}

		static object Run(object target, MethodInfo mi, object[] args)
		{
			try
			{
				return mi.Invoke(target, args);
			}
			catch (TargetInvocationException ex)
			{
				Debug.LogException(ex.InnerException ?? ex);
				return null;
			}
		}

		internal static void Delay(float seconds, Action action)
		{
			sTimers.Add(new Timer { action = action, due = Time.time + seconds, repeat = -1f });
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			sTimers.Add(new Timer { owner = owner, method = method, due = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			sTimers.RemoveAll(t => ReferenceEquals(t.owner, owner) && (method == null || t.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return sTimers.Exists(t => ReferenceEquals(t.owner, owner) && (method == null || t.method == method));
		}

		internal static void AddCoroutine(Coroutine co)
		{
			sCoroutines.Add(co);
		}

		internal static void MarkDestroyed(Object obj)
		{
			if (!sDestroyQueue.Contains(obj))
				sDestroyQueue.Add(obj);
		}

		/// <summary>Asks for a scene by name or build index; it is built at the start of the next frame.</summary>
		internal static void RequestScene(string name, int index)
		{
			sPendingScene = name;
			sPendingIndex = index;
		}

		internal static void LoadPendingScene()
		{
			if (sPendingScene == null && sPendingIndex < 0)
				return;
			string name = sPendingScene ?? Scenes[sPendingIndex];
			sPendingScene = null;
			sPendingIndex = -1;
			LoadScene(name);
		}

		/// <summary>Unloads the current scene's objects and builds the named scene now.</summary>
		public static void LoadScene(string name)
		{
			foreach (GameObject go in GameObject.sAll.ToArray())
			{
				if (go && go.transform.parent == null && !go.m_DontDestroy)
					go.DestroyNow();
			}
			FlushDestroyed();
			SceneHandle++;
			SceneManagement.SceneManager.SetActive(name, Array.IndexOf(Scenes, name));
			List<GameObject> built = new List<GameObject>();
			sLoading = true;
			try
			{
				if (SceneBuilder != null)
					SceneBuilder(name);
			}
			finally
			{
				sLoading = false;
			}
			foreach (GameObject go in GameObject.sAll.ToArray())
			{
				if (go.m_Scene == SceneHandle && !go.m_Awoken && go.transform.parent == null)
					built.Add(go);
			}
			foreach (GameObject go in built)
				go.MarkAwoken();
			foreach (GameObject go in built)
			{
				if (go && go.activeInHierarchy)
					go.PropagateActive(true);
			}
			SceneManagement.SceneManager.RaiseLoaded();
		}

		static bool Live(Behaviour b)
		{
			return b && b.enabled && b.gameObject.activeInHierarchy;
		}

		/// <summary>Runs one frame of deltaTime seconds.</summary>
		public static void Step(float deltaTime)
		{
			LoadPendingScene();
			Time.Advance(deltaTime);
			FrameCount++;
			sBehaviours.RemoveAll(b => !b);
			Behaviour[] all = sBehaviours.ToArray();
			foreach (Behaviour b in all)
			{
				if (!b.m_Started && Live(b))
				{
					b.m_Started = true;
					Call(b, "Start");
				}
			}
			for (Time.sInFixedStep = true; sFixedTime + Time.fixedDeltaTime <= Time.time; sFixedTime += Time.fixedDeltaTime)
			{
				foreach (Behaviour b in all)
				{
					if (b.m_Started && Live(b))
						Call(b, "FixedUpdate");
				}
			}
			Time.sInFixedStep = false;
			foreach (Behaviour b in all)
			{
				if (b.m_Started && Live(b))
					Call(b, "Update");
			}
			RunCoroutines(false);
			RunTimers();
			foreach (Behaviour b in all)
			{
				if (b.m_Started && Live(b))
					Call(b, "LateUpdate");
			}
			RunCoroutines(true);
			FlushDestroyed();
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in sCoroutines.ToArray())
			{
				if (co.m_Done)
					continue;
				if (co.Ready(endOfFrame))
					co.Step();
			}
			sCoroutines.RemoveAll(co => co.m_Done);
		}

		static void RunTimers()
		{
			foreach (Timer t in sTimers.ToArray())
			{
				if (t.due > Time.time || !sTimers.Contains(t))
					continue;
				if (t.owner != null && !t.owner)
				{
					sTimers.Remove(t);
					continue;
				}
				if (t.repeat > 0f)
					t.due += t.repeat;
				else
					sTimers.Remove(t);
				if (t.action != null)
					t.action();
				else
					Call(t.owner, t.method);
			}
		}

		internal static void FlushDestroyed()
		{
			while (sDestroyQueue.Count > 0)
			{
				Object[] queue = sDestroyQueue.ToArray();
				sDestroyQueue.Clear();
				foreach (Object o in queue)
				{
					if (o)
						o.DestroyNow();
				}
			}
		}
	}
}
