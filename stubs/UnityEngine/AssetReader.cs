// Stand-in for Unity's serialized assets. src/Resources holds them as text:
//   <path>.txt/.bytes/.json  a TextAsset
//   <path>.asset             a ScriptableObject (or another asset: Material, AnimationClip): {"$type": "ClassName", "field": value, ...}
//   <path>.prefab            a GameObject tree: {"name", "active", "layer", "tag", "position", "rotation", "scale",
//                            "components": [{"$type": "ClassName", "field": value, ...}], "children": [...]}
// Field values are JSON values; enums by name or number; byte[] as base64; Vector2/3/4, Color, Rect as arrays;
// a type with an implicit conversion from a number, string or bool as that plain value;
// {"$asset": "path"} loads another resource; a child {"$prefab": "path"} is a copy of that prefab; {"$ref": "Child/Path"} names an object of the same prefab
// ("" the root; "/Root/Child" a scene object), its component of the field's type when the field is a component.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class AssetReader
	{
		class Fixup
		{
			public object target;
			public MemberInfo member;
			public Type type;
			public string path;
			public int index = -1;
			public GameObject root;
		}

		internal static Object Read(string path, Type type)
		{
			string file = Path.Combine(Resources.Root, path);
			string dir = Path.GetDirectoryName(file);
			if (!Directory.Exists(dir))
				return null;
			foreach (string f in Directory.GetFiles(dir, Path.GetFileName(file) + ".*"))
			{
				Object o = Read(Path.GetFileName(path), Path.GetExtension(f), File.ReadAllBytes(f), type);
				if (o != null)
					return o;
			}
			return null;
		}

		internal static Object Read(string name, string ext, byte[] data, Type type)
		{
			Object o = null;
			if (ext == ".txt" || ext == ".bytes" || ext == ".json" || ext == ".xml" || ext == ".csv")
				o = new TextAsset(data);
			else if (ext == ".asset")
				o = ReadAsset(JsonDocument.Parse(data).RootElement);
			else if (ext == ".prefab")
				o = ReadPrefab(JsonDocument.Parse(data).RootElement);
			if (o is GameObject && type != typeof(Object) && type != typeof(GameObject) && typeof(Component).IsAssignableFrom(type))
				o = ((GameObject)o).GetComponent(type);
			if (o == null || !type.IsInstanceOfType(o))
				return null;
			if (!(o is GameObject) && !(o is Component))
				o.name = name;
			return o;
		}

		static Object ReadAsset(JsonElement e)
		{
			Type t = PlayerLoop.FindType(e.GetProperty("$type").GetString());
			if (t == null)
				throw new InvalidDataException("No asset type " + e.GetProperty("$type").GetString());
			Object so = (Object)Activator.CreateInstance(t, true);
			List<Fixup> fixups = new List<Fixup>();
			Fill(so, e, null, fixups);
			PlayerLoop.Call(so, "Awake");
			PlayerLoop.Call(so, "OnEnable");
			return so;
		}

		static GameObject ReadPrefab(JsonElement e)
		{
			List<Fixup> fixups = new List<Fixup>();
			GameObject go = Build(e, null, null, fixups, false);
			go.m_IsAsset = true;
			GameObject.sAll.Remove(go);
			RemoveFromScene(go);
			Resolve(fixups, null);
			return go;
		}

		static void RemoveFromScene(GameObject go)
		{
			GameObject.sAll.Remove(go);
			go.m_IsAsset = true;
			foreach (Transform t in go.transform.m_Children)
				RemoveFromScene(t.gameObject);
		}

		/// <summary>Builds scene objects from the prefab format: the host's scene files use it.</summary>
		public static List<GameObject> BuildScene(string json)
		{
			List<Fixup> fixups = new List<Fixup>();
			List<GameObject> roots = new List<GameObject>();
			foreach (JsonElement e in JsonDocument.Parse(json).RootElement.EnumerateArray())
				roots.Add(Build(e, null, null, fixups, true));
			Resolve(fixups, roots);
			return roots;
		}

		static GameObject Build(JsonElement e, Transform parent, GameObject root, List<Fixup> fixups, bool scene)
		{
			JsonElement v;
			if (e.TryGetProperty("$prefab", out v))
			{
				string file = Path.Combine(Resources.Root, v.GetString() + ".prefab");
				GameObject inst = Build(JsonDocument.Parse(File.ReadAllBytes(file)).RootElement, parent, null, fixups, scene);
				if (e.TryGetProperty("name", out v))
					inst.name = v.GetString();
				if (e.TryGetProperty("active", out v))
					inst.m_ActiveSelf = v.GetBoolean();
				return inst;
			}
			GameObject go = new GameObject(e.TryGetProperty("name", out v) ? v.GetString() : "GameObject", false);
			if (root == null)
				root = go;
			if (e.TryGetProperty("active", out v))
				go.m_ActiveSelf = v.GetBoolean();
			if (e.TryGetProperty("layer", out v))
				go.layer = v.GetInt32();
			if (e.TryGetProperty("tag", out v))
				go.tag = v.GetString();
			if (e.TryGetProperty("dontDestroy", out v) && v.GetBoolean())
				go.m_DontDestroy = true;
			Transform t = go.transform;
			if (parent != null)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			if (e.TryGetProperty("position", out v))
				t.localPosition = (Vector3)Value(v, typeof(Vector3), null, null, fixups, root);
			if (e.TryGetProperty("rotation", out v))
				t.localEulerAngles = (Vector3)Value(v, typeof(Vector3), null, null, fixups, root);
			if (e.TryGetProperty("scale", out v))
				t.localScale = (Vector3)Value(v, typeof(Vector3), null, null, fixups, root);
			if (e.TryGetProperty("components", out v))
			{
				foreach (JsonElement c in v.EnumerateArray())
				{
					string typeName = c.GetProperty("$type").GetString();
					Type ct = PlayerLoop.FindType(typeName);
					if (ct == null)
						throw new InvalidDataException("No component type " + typeName);
					Component comp = go.GetComponent(ct);
					if (comp == null || !(comp is Transform))
						comp = go.AddComponent(ct);
					Fill(comp, c, root, fixups);
				}
				foreach (Component comp in go.GetComponents<Component>())
					Defaults(comp, 0);
			}
			if (e.TryGetProperty("children", out v))
			{
				foreach (JsonElement c in v.EnumerateArray())
					Build(c, t, root, fixups, scene);
			}
			return go;
		}

		static void Fill(object target, JsonElement e, GameObject root, List<Fixup> fixups)
		{
			Type type = target.GetType();
			foreach (JsonProperty p in e.EnumerateObject())
			{
				if (p.Name.StartsWith("$"))
					continue;
				MemberInfo m = FindMember(type, p.Name);
				if (m == null)
					throw new InvalidDataException(type.Name + " has no field " + p.Name);
				Type mt = m is FieldInfo ? ((FieldInfo)m).FieldType : ((PropertyInfo)m).PropertyType;
				object value = Value(p.Value, mt, target, m, fixups, root);
				if (value != null || !mt.IsValueType)
					Set(target, m, value);
			}
			Defaults(target, 0);
		}

		// Unity's serializer leaves no serialized field null: strings become "", arrays and lists empty,
		// [Serializable] classes an instance (nested up to 7 levels).
		static void Defaults(object target, int depth)
		{
			for (Type t = target.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)))
						continue;
					Type ft = f.FieldType;
					object v = f.GetValue(target);
					if (ft.IsValueType)
					{
						if (IsCustom(ft) && depth < 7)
						{
							Defaults(v, depth + 1);
							f.SetValue(target, v);
						}
						continue;
					}
					if (v == null)
						v = Default(ft, depth);
					else if (v is IList && depth < 7)
					{
						IList list = (IList)v;
						Type et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType ? ft.GetGenericArguments()[0] : null;
						for (int i = 0; et != null && IsCustom(et) && i < list.Count; i++)
						{
							if (list[i] == null)
								list[i] = Default(et, depth + 1);
						}
					}
					if (v != null)
						f.SetValue(target, v);
				}
			}
		}

		static bool IsCustom(Type t)
		{
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsPrimitive && !t.IsEnum && !t.IsAbstract && !t.IsGenericType
				&& !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static object Default(Type t, int depth)
		{
			if (t == typeof(string))
				return "";
			if (t.IsArray && t.GetArrayRank() == 1)
				return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(t);
			if (!IsCustom(t) || depth >= 7 || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
				return null;
			object o = Activator.CreateInstance(t, true);
			Defaults(o, depth + 1);
			return o;
		}

		static MemberInfo FindMember(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null)
					return f;
			}
			PropertyInfo pi = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return pi != null && pi.CanWrite ? pi : null;
		}

		static void Set(object target, MemberInfo m, object value)
		{
			if (m is FieldInfo)
				((FieldInfo)m).SetValue(target, value);
			else
				((PropertyInfo)m).SetValue(target, value);
		}

		static float[] Floats(JsonElement v)
		{
			List<float> list = new List<float>();
			foreach (JsonElement x in v.EnumerateArray())
				list.Add(x.GetSingle());
			return list.ToArray();
		}

		static object Value(JsonElement v, Type t, object owner, MemberInfo member, List<Fixup> fixups, GameObject root)
		{
			if (v.ValueKind == JsonValueKind.Null)
				return null;
			JsonElement r;
			if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("$asset", out r))
				return Resources.Load(r.GetString(), t);
			if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("$ref", out r))
			{
				fixups.Add(new Fixup { target = owner, member = member, type = t, path = r.GetString(), root = root });
				return null;
			}
			if (t == typeof(string))
				return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool))
				return v.ValueKind == JsonValueKind.Number ? v.GetInt32() != 0 : v.GetBoolean();
			if (t.IsEnum)
				return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
			if (t.IsPrimitive || t == typeof(decimal))
				return Convert.ChangeType(v.ValueKind == JsonValueKind.String ? (object)v.GetString() : v.GetDouble(), t, CultureInfo.InvariantCulture);
			if (t == typeof(byte[]))
				return Convert.FromBase64String(v.GetString());
			if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Vector4) || t == typeof(Color) || t == typeof(Rect) || t == typeof(Quaternion))
			{
				float[] f = Floats(v);
				Array.Resize(ref f, 4);
				if (t == typeof(Vector2)) return new Vector2(f[0], f[1]);
				if (t == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
				if (t == typeof(Vector4)) return new Vector4(f[0], f[1], f[2], f[3]);
				if (t == typeof(Rect)) return new Rect(f[0], f[1], f[2], f[3]);
				if (t == typeof(Quaternion)) return new Quaternion(f[0], f[1], f[2], f[3]);
				return new Color(f[0], f[1], f[2], Floats(v).Length > 3 ? f[3] : 1f);
			}
			if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
				int i = 0;
				foreach (JsonElement x in v.EnumerateArray())
				{
					if (x.ValueKind == JsonValueKind.Object && x.TryGetProperty("$ref", out r))
					{
						fixups.Add(new Fixup { target = list, type = et, path = r.GetString(), index = i, root = root });
						list.Add(et.IsValueType ? Activator.CreateInstance(et) : null);
					}
					else
						list.Add(Value(x, et, null, null, fixups, root));
					i++;
				}
				if (!t.IsArray)
					return list;
				Array a = Array.CreateInstance(et, list.Count);
				list.CopyTo(a, 0);
				foreach (Fixup fx in fixups)
				{
					if (ReferenceEquals(fx.target, list))
						fx.target = a;
				}
				return a;
			}
			if (typeof(Object).IsAssignableFrom(t))
				throw new InvalidDataException("An object reference needs $asset or $ref: " + v.GetRawText());
			MethodInfo op = v.ValueKind == JsonValueKind.Object ? null : Implicit(t, v.ValueKind);
			if (op != null)
				return op.Invoke(null, new object[] { Value(v, op.GetParameters()[0].ParameterType, null, null, fixups, root) });
			object o = Activator.CreateInstance(t, true);
			Fill(o, v, root, fixups);
			return o;
		}

		// A serializable type with an implicit conversion from a number, string or bool (a wrapped value) is written as that value.
		static MethodInfo Implicit(Type t, JsonValueKind kind)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Static))
			{
				if (m.Name != "op_Implicit" || m.ReturnType != t)
					continue;
				Type p = m.GetParameters()[0].ParameterType;
				if (kind == JsonValueKind.String ? p == typeof(string)
					: kind == JsonValueKind.Number ? p.IsPrimitive && p != typeof(bool) && p != typeof(char)
					: p == typeof(bool))
					return m;
			}
			return null;
		}

		static void Resolve(List<Fixup> fixups, List<GameObject> sceneRoots)
		{
			foreach (Fixup fx in fixups)
			{
				GameObject go = null;
				if (fx.path.StartsWith("/"))
				{
					string path = fx.path.Substring(1);
					int slash = path.IndexOf('/');
					string rootName = slash < 0 ? path : path.Substring(0, slash);
					IEnumerable<GameObject> roots = sceneRoots ?? GameObject.sAll.FindAll(x => x.transform.parent == null);
					foreach (GameObject r in roots)
					{
						if (r.name != rootName)
							continue;
						Transform tt = slash < 0 ? r.transform : r.transform.Find(path.Substring(slash + 1));
						if (tt != null)
						{
							go = tt.gameObject;
							break;
						}
					}
				}
				else
				{
					Transform tt = fx.path.Length == 0 ? fx.root.transform : fx.root.transform.Find(fx.path);
					go = tt == null ? null : tt.gameObject;
				}
				if (go == null)
					throw new InvalidDataException("No object at " + fx.path);
				object value = go;
				if (fx.type != typeof(GameObject) && fx.type != typeof(Object))
					value = go.GetComponent(fx.type);
				if (fx.index >= 0)
					((IList)fx.target)[fx.index] = value;
				else
					Set(fx.target, fx.member, value);
			}
		}
	}
}
