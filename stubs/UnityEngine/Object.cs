// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Transform):
// objects, components and the transform tree live in memory and follow Unity's rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int sNextId = 1;
		int m_InstanceID = sNextId++;
		internal bool m_Destroyed;
		string m_Name = "";

		// a component's name is its game object's
		public string name
		{
			get { Component c = this as Component; return c != null && c.m_GameObject != null ? c.m_GameObject.name : m_Name; }
			set { Component c = this as Component; if (c != null && c.m_GameObject != null) c.m_GameObject.name = value; else m_Name = value; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID()
		{
			return m_InstanceID;
		}

		public override int GetHashCode()
		{
			return m_InstanceID;
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (other != null && ReferenceEquals(o, null))
				return false;
			return this == o;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		static bool IsAlive(Object o)
		{
			return !ReferenceEquals(o, null) && !o.m_Destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool la = IsAlive(a), lb = IsAlive(b);
			if (!la || !lb)
				return !la && !lb;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return IsAlive(o);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj))
				return;
			if (t > 0f)
			{
				PlayerLoop.Delay(t, delegate { Destroy(obj); });
				return;
			}
			PlayerLoop.MarkDestroyed(obj);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void DestroyImmediate(Object obj)
		{
			// as Unity, a loaded prefab (an asset) is not destroyed
			GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).m_GameObject : null);
			if (!IsAlive(obj) || go != null && go.m_IsAsset)
				return;
			obj.DestroyNow();
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj, 0f);
		}

		internal virtual void DestroyNow()
		{
			m_Destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			Component c = target as Component;
			if (c != null)
				go = c.gameObject;
			if (go != null)
				go.transform.root.gameObject.m_DontDestroy = true;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			T o = Instantiate(original);
			Transform t = TransformOf(o);
			if (t != null)
				t.SetParent(parent, false);
			return o;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Instantiate(original);
			Transform t = TransformOf(o);
			if (t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return o;
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			T o = Instantiate(original, parent);
			Transform t = TransformOf(o);
			if (t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return o;
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static Object Instantiate(Object original)
		{
			if (!IsAlive(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component c = original as Component;
			if (c != null)
				go = c.gameObject;
			if (go != null)
			{
				GameObject copy = go.Clone(null);
				copy.name = go.name + "(Clone)";
				copy.AwakeTree();
				if (c == null)
					return copy;
				int index = go.m_Components.IndexOf(c);
				return copy.m_Components[index];
			}
			// a ScriptableObject copy is a fresh instance with the serialized fields, as a component's
			Object clone = original is ScriptableObject ? (Object)Activator.CreateInstance(original.GetType(), true) : (Object)original.MemberwiseClone();
			if (original is ScriptableObject)
				GameObject.CopyFields(original, clone);
			clone.m_InstanceID = sNextId++;
			clone.name = original.name + "(Clone)";
			return clone;
		}

		static Transform TransformOf(Object o)
		{
			GameObject go = o as GameObject;
			if (go != null)
				return go.transform;
			Component c = o as Component;
			return c != null ? c.transform : null;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (GameObject go in GameObject.sAll.ToArray())
			{
				if (!go || !go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					list.Add(go);
				foreach (Component c in go.m_Components)
				{
					if (type.IsInstanceOfType(c))
						list.Add(c);
				}
			}
			Object[] result = (Object[])Array.CreateInstance(type, list.Count);
			list.CopyTo(result);
			return result;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		}
	}

	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> sAll = new List<GameObject>();
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroy;
		internal bool m_IsAsset;
		internal bool m_Awoken;
		internal int m_Scene;
		Transform m_Transform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		internal GameObject(string name, bool awake)
		{
			this.name = name;
			m_Scene = PlayerLoop.SceneHandle;
			m_Transform = new Transform();
			Attach(m_Transform);
			m_Awoken = awake && !PlayerLoop.sLoading;
			sAll.Add(this);
		}

		void Attach(Component c)
		{
			c.m_GameObject = this;
			c.name = name;
			m_Components.Add(c);
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public int layer { get; set; }

		public string tag { get; set; } = "Untagged";

		public bool CompareTag(string t)
		{
			return tag == t;
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!m_ActiveSelf)
					return false;
				Transform p = m_Transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public bool isStatic { get; set; }

		public void SetActiveRecursively(bool state)
		{
			foreach (Transform t in m_Transform.m_Children.ToArray())
				t.gameObject.SetActiveRecursively(state);
			SetActive(state);
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
				return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			bool now = activeInHierarchy;
			if (was != now)
				PropagateActive(now);
		}

		internal void PropagateActive(bool now)
		{
			if (now)
			{
				foreach (Behaviour b in BehavioursOf(this))
				{
					if (!b.m_Awoken)
						b.DoAwake();
					if (b.enabled && !b.m_Destroyed)
						b.DoEnable();
				}
				foreach (Transform t in m_Transform.m_Children.ToArray())
					if (t.gameObject.m_ActiveSelf)
						t.gameObject.PropagateActive(true);
			}
			else
			{
				foreach (Transform t in m_Transform.m_Children.ToArray())
					if (t.gameObject.m_ActiveSelf)
						t.gameObject.PropagateActive(false);
				foreach (Behaviour b in BehavioursOf(this))
				{
					if (b.enabled && b.m_Awoken)
						b.DoDisable();
					MonoBehaviour mb = b as MonoBehaviour;
					if (mb != null)
						mb.StopAllCoroutines();
				}
			}
		}

		static List<Behaviour> BehavioursOf(GameObject go)
		{
			List<Behaviour> list = new List<Behaviour>();
			foreach (Component c in go.m_Components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b != null && !b.m_Destroyed)
					list.Add(b);
			}
			return list;
		}

		internal void AwakeTree()
		{
			MarkAwoken();
			if (activeInHierarchy)
				PropagateActive(true);
		}

		internal void MarkAwoken()
		{
			m_Awoken = true;
			foreach (Transform t in m_Transform.m_Children)
				t.gameObject.MarkAwoken();
		}

		internal GameObject Clone(Transform parent)
		{
			GameObject copy = new GameObject(name, false);
			copy.layer = layer;
			copy.tag = tag;
			copy.m_ActiveSelf = m_ActiveSelf;
			Transform ct = copy.transform;
			ct.m_Parent = parent;
			if (parent != null)
				parent.m_Children.Add(ct);
			ct.localPosition = m_Transform.localPosition;
			ct.localRotation = m_Transform.localRotation;
			ct.localScale = m_Transform.localScale;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			CloneInto(copy, map);
			foreach (KeyValuePair<Object, Object> kv in map)
			{
				if (kv.Value is Component)
					RemapFields((Component)kv.Value, map);
			}
			return copy;
		}

		void CloneInto(GameObject copy, Dictionary<Object, Object> map)
		{
			map[this] = copy;
			map[m_Transform] = copy.m_Transform;
			foreach (Component c in m_Components)
			{
				if (c is Transform)
					continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				CopyFields(c, cc);
				if (c is Behaviour)
					((Behaviour)cc).enabled = ((Behaviour)c).enabled;
				copy.Attach(cc);
				map[c] = cc;
			}
			foreach (Transform t in m_Transform.m_Children)
			{
				GameObject child = new GameObject(t.gameObject.name, false);
				GameObject src = t.gameObject;
				child.layer = src.layer;
				child.tag = src.tag;
				child.m_ActiveSelf = src.m_ActiveSelf;
				child.transform.m_Parent = copy.m_Transform;
				copy.m_Transform.m_Children.Add(child.transform);
				child.transform.localPosition = t.localPosition;
				child.transform.localRotation = t.localRotation;
				child.transform.localScale = t.localScale;
				src.CloneInto(child, map);
			}
		}

		static IEnumerable<FieldInfo> FieldsOf(Type t)
		{
			for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
			}
		}

		// as Unity's Instantiate: the copy (a fresh instance, its field initializers run) takes only the serialized fields
		internal static void CopyFields(object from, object to)
		{
			foreach (FieldInfo f in FieldsOf(from.GetType()))
				if (Serialized(f))
					f.SetValue(to, CopyValue(f.GetValue(from), 0));
		}

		// Unity's rule: a public or [SerializeField] field, neither [NonSerialized] nor readonly, of a type Unity serializes
		static bool Serialized(FieldInfo f)
		{
			return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly && SerializedType(f.FieldType, false);
		}

		// primitives, enums, strings, Unity objects and structs, [Serializable] classes of the game, and one-level arrays and lists of them
		static bool SerializedType(Type t, bool element)
		{
			if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return !element && (!t.IsArray || t.GetArrayRank() == 1) && SerializedType(t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0], true);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType && t.Namespace == "UnityEngine"
				|| t.IsSerializable && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
		}

		// a [Serializable] class of the game held by value, as Unity serializes it
		static bool Nested(object v)
		{
			Type t = v == null ? null : v.GetType();
			return t != null && t.IsClass && t.IsSerializable && !(v is Object) && t.Assembly != typeof(object).Assembly;
		}

		// the copy Unity's Instantiate makes of a serialized value: arrays, lists and nested [Serializable] classes are new
		static object CopyValue(object v, int depth)
		{
			if (depth > 7)
				return v;
			IList list = v as IList;
			if (list != null && (v is Array || v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)))
			{
				IList copy = v is Array ? (IList)((Array)v).Clone() : (IList)Activator.CreateInstance(v.GetType(), v);
				for (int i = 0; i < copy.Count; i++)
					copy[i] = CopyValue(copy[i], depth + 1);
				return copy;
			}
			if (!Nested(v))
				return v;
			Type t = v.GetType();
			object c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (Serialized(f))
					f.SetValue(c, CopyValue(f.GetValue(v), depth + 1));
			return c;
		}

		// v with the references to objects of the original replaced by their copies
		static object RemapValue(object v, Dictionary<Object, Object> map, int depth)
		{
			Object o = v as Object;
			Object mapped;
			if (o != null)
				return map.TryGetValue(o, out mapped) ? mapped : v;
			IList list = v as IList;
			if (depth <= 7 && list != null && !list.IsReadOnly)
			{
				for (int i = 0; i < list.Count; i++)
					if (list[i] is Object || Nested(list[i]) || list[i] is IList)
						list[i] = RemapValue(list[i], map, depth + 1);
			}
			else if (depth <= 7 && Nested(v))
			{
				foreach (FieldInfo f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (Serialized(f))
						f.SetValue(v, RemapValue(f.GetValue(v), map, depth + 1));
			}
			return v;
		}

		static void RemapFields(Component c, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in FieldsOf(c.GetType()))
			{
				object v = f.GetValue(c);
				Object o = v as Object;
				Object mapped;
				if (o != null && map.TryGetValue(o, out mapped))
					f.SetValue(c, mapped);
				else if (Serialized(f) && (Nested(v) || v is IList))
					f.SetValue(c, RemapValue(v, map, 0));
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
				{
					if (t != null && GetComponent(t) == null)
						AddComponent(t);
				}
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			Behaviour b = c as Behaviour;
			if (b != null && m_Awoken && activeInHierarchy)
			{
				b.DoAwake();
				if (b.enabled && !b.m_Destroyed)
					b.DoEnable();
			}
			return c;
		}

		public Component AddComponent(string className)
		{
			return AddComponent(PlayerLoop.FindType(className));
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			Type t = PlayerLoop.FindType(type);
			return t == null ? null : GetComponent(t);
		}

		public T[] GetComponents<T>()
		{
			return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c);
		}

		public Component[] GetComponents(Type type)
		{
			return m_Components.FindAll(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T));
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				return null;
			Component c = GetComponent(type);
			if (c != null)
				return c;
			foreach (Transform t in m_Transform.m_Children)
			{
				c = t.gameObject.GetComponentInChildren(type, includeInactive);
				if (c != null)
					return c;
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; t != null; t = t.parent)
			{
				Component c = t.gameObject.GetComponent(type);
				if (c != null)
					return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			list.AddRange(GetComponents(type));
			foreach (Transform t in m_Transform.m_Children)
				t.gameObject.CollectInChildren(type, includeInactive, list);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			for (Transform t = m_Transform; t != null; t = t.parent)
				list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed)
					continue;
				if (PlayerLoop.Deliver(mb, methodName, value))
					received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			for (Transform t = m_Transform; t != null; t = t.parent)
				t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			SendMessageUpwards(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy)
				return;
			SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			foreach (Transform t in m_Transform.m_Children.ToArray())
				t.gameObject.BroadcastMessage(methodName, parameter, options);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in sAll.ToArray())
				{
					if (go && go.transform.parent == null && go.name == rootName && go.activeInHierarchy)
					{
						if (slash < 0)
							return go;
						Transform t = go.transform.Find(path.Substring(slash + 1));
						if (t != null && t.gameObject.activeInHierarchy)
							return t.gameObject;
					}
				}
				return null;
			}
			foreach (GameObject go in sAll.ToArray())
			{
				if (go && go.name == name && go.activeInHierarchy)
					return go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return sAll.FindAll(go => go && go.activeInHierarchy && go.tag == tag).ToArray();
		}

		internal override void DestroyNow()
		{
			if (m_Destroyed)
				return;
			if (activeInHierarchy && m_Awoken)
				PropagateActive(false);
			foreach (Transform t in m_Transform.m_Children.ToArray())
				t.gameObject.DestroyNow();
			foreach (Component c in m_Components.ToArray())
			{
				if (!(c is Transform))
					c.DestroyNow();
			}
			Transform p = m_Transform.m_Parent;
			if (p != null)
				p.m_Children.Remove(m_Transform);
			m_Transform.m_Parent = null;
			m_Transform.m_Destroyed = true;
			base.DestroyNow();
			sAll.Remove(this);
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return m_GameObject == null ? null : m_GameObject.transform; }
		}

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

		public bool CompareTag(string t)
		{
			return m_GameObject.CompareTag(t);
		}

		public T GetComponent<T>()
		{
			return m_GameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return m_GameObject.GetComponent(type);
		}

		public Component GetComponent(string type)
		{
			return m_GameObject.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return m_GameObject.GetComponents<T>();
		}

		public Component[] GetComponents(Type type)
		{
			return m_GameObject.GetComponents(type);
		}

		public T GetComponentInChildren<T>()
		{
			return m_GameObject.GetComponentInChildren<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return m_GameObject.GetComponentInChildren<T>(includeInactive);
		}

		public Component GetComponentInChildren(Type type)
		{
			return m_GameObject.GetComponentInChildren(type);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_GameObject.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_GameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return m_GameObject.GetComponentsInChildren(type, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return m_GameObject.GetComponentInParent<T>();
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			return m_GameObject.GetComponentsInParent<T>(includeInactive);
		}

		public void SendMessage(string methodName)
		{
			m_GameObject.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			m_GameObject.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			m_GameObject.SendMessage(methodName, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			m_GameObject.SendMessage(methodName, value, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			m_GameObject.SendMessageUpwards(methodName, value, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			m_GameObject.BroadcastMessage(methodName, parameter, options);
		}

		internal override void DestroyNow()
		{
			if (m_Destroyed)
				return;
			if (this is Transform)
			{
				m_GameObject.DestroyNow();
				return;
			}
			Behaviour b = this as Behaviour;
			if (b != null && b.m_Awoken)
			{
				if (b.enabled && m_GameObject.activeInHierarchy)
					b.DoDisable();
				MonoBehaviour mb = b as MonoBehaviour;
				if (mb != null)
				{
					mb.StopAllCoroutines();
					mb.CancelInvoke();
				}
				PlayerLoop.Call(b, "OnDestroy");
			}
			base.DestroyNow();
			m_GameObject.m_Components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;
		internal bool m_Awoken;
		internal bool m_Started;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				if (m_Awoken && !m_Destroyed && gameObject != null && gameObject.activeInHierarchy)
				{
					if (value)
						DoEnable();
					else
						DoDisable();
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; }
		}

		internal void DoAwake()
		{
			m_Awoken = true;
			PlayerLoop.Register(this);
			PlayerLoop.Call(this, "Awake");
		}

		internal void DoEnable()
		{
			PlayerLoop.Call(this, "OnEnable");
		}

		internal void DoDisable()
		{
			PlayerLoop.Call(this, "OnDisable");
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

		public bool useGUILayout { get; set; }

		public static void print(object message)
		{
			Debug.Log(message);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			Coroutine co = new Coroutine(this, routine);
			m_Coroutines.Add(co);
			co.Step();
			return co;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			object r = PlayerLoop.Invoke(this, methodName, value, true);
			IEnumerator e = r as IEnumerator;
			if (e == null)
				return null;
			Coroutine co = StartCoroutine(e);
			co.m_MethodName = methodName;
			return co;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in m_Coroutines.ToArray())
			{
				if (co.m_MethodName == methodName)
					co.Stop();
			}
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in m_Coroutines.ToArray())
			{
				if (co.m_Routine == routine)
					co.Stop();
			}
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
				routine.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in m_Coroutines.ToArray())
				co.Stop();
		}

		public void Invoke(string methodName, float time)
		{
			PlayerLoop.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			PlayerLoop.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			PlayerLoop.CancelInvoke(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			PlayerLoop.CancelInvoke(this, methodName);
		}

		public bool IsInvoking(string methodName)
		{
			return PlayerLoop.IsInvoking(this, methodName);
		}

		public bool IsInvoking()
		{
			return PlayerLoop.IsInvoking(this, null);
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			PlayerLoop.Call(so, "Awake");
			PlayerLoop.Call(so, "OnEnable");
			return so;
		}
	}
}
