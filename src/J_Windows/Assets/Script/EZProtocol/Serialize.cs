using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace EZProtocol
{
	// The socket messages as JSON text: a message is an object naming its class in "$type" followed by its public
	// fields; a List<T> is {"$type": "List<T>", "$items": [...]}; byte[] is base64. The byte form is the UTF-8 text.
	public static class Serialize
	{
		static Dictionary<string, Type> sTypes;

		public static string ToString(object obj)
		{
			return obj == null ? string.Empty : ToNode(obj).ToJsonString();
		}

		public static object FromString(string text)
		{
			return string.IsNullOrEmpty(text) ? null : FromNode(JsonNode.Parse(text), typeof(object));
		}

		public static byte[] ToByteArray(object obj)
		{
			return Encoding.UTF8.GetBytes(ToString(obj));
		}

		public static object FromByteArray(byte[] data)
		{
			return data == null || data.Length == 0 ? null : FromString(Encoding.UTF8.GetString(data));
		}

		static JsonNode ToNode(object value)
		{
			if (value == null)
				return null;
			if (value is string)
				return JsonValue.Create((string)value);
			if (value is bool)
				return JsonValue.Create((bool)value);
			if (value is byte[])
				return JsonValue.Create(Convert.ToBase64String((byte[])value));
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum)
				return JsonValue.Create(Convert.ToInt64(value));
			JsonObject node = new JsonObject();
			if (value is IList)
			{
				JsonArray items = new JsonArray();
				foreach (object item in (IList)value)
					items.Add(ToNode(item));
				node["$type"] = "List<" + type.GetGenericArguments()[0].Name + ">";
				node["$items"] = items;
				return node;
			}
			node["$type"] = type.Name;
			foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
				node[field.Name] = ToNode(field.GetValue(value));
			return node;
		}

		static object FromNode(JsonNode node, Type type)
		{
			if (node == null)
				return null;
			JsonObject obj = node as JsonObject;
			if (obj == null)
			{
				JsonValue value = (JsonValue)node;
				if (value.GetValueKind() == JsonValueKind.String)
				{
					string text = value.GetValue<string>();
					return type == typeof(byte[]) ? Convert.FromBase64String(text) : text;
				}
				if (type == typeof(bool))
					return value.GetValue<bool>();
				long number = value.GetValue<long>();
				return type.IsEnum ? Enum.ToObject(type, number) : Convert.ChangeType(number, type == typeof(object) ? typeof(long) : type);
			}
			string name = obj["$type"] == null ? null : obj["$type"].GetValue<string>();
			if (name != null && name.StartsWith("List<"))
			{
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(Find(name.Substring(5, name.Length - 6))));
				Type itemType = list.GetType().GetGenericArguments()[0];
				foreach (JsonNode item in obj["$items"].AsArray())
					list.Add(FromNode(item, itemType));
				return list;
			}
			Type t = name == null ? type : Find(name);
			object result = Activator.CreateInstance(t);
			foreach (KeyValuePair<string, JsonNode> kv in obj)
			{
				FieldInfo field = t.GetField(kv.Key, BindingFlags.Public | BindingFlags.Instance);
				if (field != null)
					field.SetValue(result, FromNode(kv.Value, field.FieldType));
			}
			return result;
		}

		static Type Find(string name)
		{
			if (sTypes == null)
			{
				Dictionary<string, Type> types = new Dictionary<string, Type>();
				foreach (Type t in typeof(Serialize).Assembly.GetTypes())
					if (t.Namespace == "EZProtocol")
						types[t.Name] = t;
				sTypes = types;
			}
			Type found;
			if (!sTypes.TryGetValue(name, out found))
				throw new ArgumentException("EZProtocol has no message " + name);
			return found;
		}
	}
}
